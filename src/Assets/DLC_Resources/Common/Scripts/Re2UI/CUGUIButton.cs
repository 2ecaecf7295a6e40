/*
 * Extends the UGUI Button with separate press, release, click, enter, exit and hold events, each
 * passing the pointer data to its listeners, and drives the button's visual state itself on
 * pointer down, up, enter and exit. A press starts a countdown of delayHold seconds and records
 * the pointer data. Update advances that countdown each frame while the press lasts and fires the
 * hold event with the recorded data once it is done; release ends the hold. Every handler does
 * nothing while the button is not interactable. The button also caches its Image to toggle
 * raycasts, gray material and sprite, and carries an arbitrary data object.
 */
using JCore;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

public class CUGUIButton : Button, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Seconds a press must last before the hold event fires; it is read on each pointer down, so a
	/// change takes effect on the next press.
	/// </summary>
	public float delayHold = 0.5f;

    #region UIButtonEvent

    private UIButtonEvent onButtonClick;
    private UIButtonEvent onButtonPress;
    private UIButtonEvent onButtonRelease;
    private UIButtonEvent onButtonEnter;
    private UIButtonEvent onButtonExit;
    private UIButtonEvent onButtonHold;
    #endregion

    public class UIButtonEvent : UnityEvent<PointerEventData>
    {
    }

    #region MonoBehaviour

    private bool isHolding;
    private PointerEventData holdingEventData;

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
    	if (interactable)
    	{
			// False requests an animated transition to the pressed look instead of an instant one.
			DoStateTransition(SelectionState.Pressed , false );

	        // OnButtonPress creates its event on first access, so this block runs on every
	        // interactable press and arms the hold countdown.
	        if (OnButtonPress != null)
	        {
	            // This is the only place the timer is created, and Update reads it only after
	            // isHolding is set just below, so it is never used before creation.
	            if (timer == null)
					timer = new JTimer();
				timer.SetCountDown(delayHold);
	            isHolding = true;
	            holdingEventData = eventData;
	            OnButtonPress.Invoke(eventData);
	        }
        }
    }

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		if (interactable)
		{
			DoStateTransition(SelectionState.Normal , false );

			if (OnButtonRelease != null)
			{
				// Clearing the flag stops Update from advancing the countdown, so releasing before
				// delayHold seconds means the hold event does not fire for that press.
				isHolding = false;
				OnButtonRelease.Invoke(eventData);
			}
		}
	}

	/// <summary>
	/// Creates the event on first access so callers can add listeners without a null check; the
	/// five properties below follow the same pattern.
	/// </summary>
	public UIButtonEvent OnButtonClick
    {
        get
        {
            if (onButtonClick == null)
            {
                onButtonClick = new UIButtonEvent();
                return onButtonClick;
            }
            return onButtonClick;
        }
    }

	public UIButtonEvent OnButtonPress
    {
        get
        {
            if (onButtonPress == null)
            {
                onButtonPress = new UIButtonEvent();
                return onButtonPress;
            }
            return onButtonPress;
        }
    }

	public UIButtonEvent OnButtonRelease
    {
        get
        {
            if (onButtonRelease == null)
            {
                onButtonRelease = new UIButtonEvent();
                return onButtonRelease;
            }
            return onButtonRelease;
        }
    }

	public UIButtonEvent OnButtonEnter
    {
        get
        {
            if (onButtonEnter == null)
            {
                onButtonEnter = new UIButtonEvent();
                return onButtonEnter;
            }
            return onButtonEnter;
        }
    }

	public UIButtonEvent OnButtonExit
    {
        get
        {
            if (onButtonExit == null)
            {
                onButtonExit = new UIButtonEvent();
                return onButtonExit;
            }
            return onButtonExit;
        }
    }

	public UIButtonEvent OnButtonHold
    {
        get
        {
            if (onButtonHold == null)
            {
                onButtonHold = new UIButtonEvent();
                return onButtonHold;
            }
            return onButtonHold;
        }
    }

    private void Update()
    {
        // Invokes with the pointer data captured at press time, since Update has no event data of
        // its own.
        if (interactable && OnButtonHold != null && isHolding)
        {
			timer.Update(Time.deltaTime);
            if (timer.IsDone())
            {
                OnButtonHold.Invoke(holdingEventData);
            }
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (interactable)
        {
			// Goes through Button's submit path, so listeners on the inherited onClick still fire
			// before OnButtonClick.
			OnSubmit (eventData);
            if (OnButtonClick != null)
            {
                OnButtonClick.Invoke(eventData);
            }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
    	if (interactable)
    	{
			DoStateTransition(SelectionState.Highlighted , false );

	        if (OnButtonEnter != null)
	        {
	            OnButtonEnter.Invoke(eventData);
	        }
        }
    }

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (interactable)
		{
			DoStateTransition(SelectionState.Normal , false );

			if (OnButtonExit != null)
			{
				OnButtonExit.Invoke(eventData);
			}
		}
	}

    public void SetInteractable(bool enable)
    {
        this.interactable = enable;
    }

	public void SetActive(bool active)
	{
		this.gameObject.SetActive (active);
	}

	public void SetEnable(bool enable)
	{
		// Turning raycast reception off on this Image stops pointer hits on it from reaching the
		// button, while interactable and the visual state stay as they are.
		if (mImage == null)
			mImage = this.gameObject.GetComponent<Image>();
		if (mImage != null) 
		{
			mImage.raycastTarget = enable;
		}
	}

	public bool IsEnable()
	{
		if (mImage == null)
			mImage = this.gameObject.GetComponent<Image>();
		if (mImage != null) 
		{
			return mImage.raycastTarget;
		}
		// Without an Image the button reports itself as not enabled.
		return false;
	}

	public void SetGray(bool gray)
	{
		if (mImage == null)
			mImage = this.gameObject.GetComponent<Image>();
		if (mImage != null) 
		{
			// The gray material is shared and loaded once by the asset manager; null puts back the
			// Image's default UI material.
			mImage.material = (gray == true) ? CUGUIAssetManager.Get2DGray() : null;
		}
	}

	public void SetImage(Sprite sprite)
	{
		if (mImage == null)
			mImage = this.gameObject.GetComponent<Image>();
		if (mImage != null) 
		{
			mImage.sprite = sprite;
		}
	}
	#endregion

	#region custom data

	public void SetCustomData( object data )
	{
		// Holds any object for callers to read back with GetCustomData; the button itself never
		// uses it.
		mCustomData = data;
	}

	public object GetCustomData()
	{
		return mCustomData;
	}

	#endregion

	#region relevant instances

	object					mCustomData;
	Image					mImage;
	JTimer					timer;

	#endregion
}
