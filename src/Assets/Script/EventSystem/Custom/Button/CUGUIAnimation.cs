using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Press / release / click feedback of a UGUI item (SampleHeroV2, SampleItemV2...).
/// Plays the named state on the Animator of the object; without an Animator it scales the object down
/// while it is pressed. Disable the component to keep the item still (CNodeInfoPanel, CCrusadeNodePopup).
/// </summary>
public class CUGUIAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	public string OnPressAnimation = "Pressed";
	public string OnReleaseAnimation = "Normal";
	public string OnClickAnimation = "Click";

	private const float PRESS_SCALE = 0.9f;

	private Animator mAnimator;
	private Vector3 mDefaultScale = Vector3.one;

	void Awake()
	{
		mDefaultScale = transform.localScale;
	}

	void OnDisable()
	{
		transform.localScale = mDefaultScale;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!_Play(OnPressAnimation))
		{
			transform.localScale = mDefaultScale * PRESS_SCALE;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!_Play(OnReleaseAnimation))
		{
			transform.localScale = mDefaultScale;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!_Play(OnClickAnimation))
		{
			transform.localScale = mDefaultScale;
		}
	}

	private bool _Play(string state)
	{
		if (mAnimator == null)
		{
			mAnimator = GetComponent<Animator>();
		}
		if (mAnimator == null || !mAnimator.enabled || string.IsNullOrEmpty(state))
		{
			return false;
		}

		mAnimator.Play(state);
		return true;
	}
}
