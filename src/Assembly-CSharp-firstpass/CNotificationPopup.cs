/*
 * Shows a short animated notification with an icon and a text, then hides it after a countdown.
 * Callers queue the text and icon through SetNotificationContent and SetNotificationIcon, and each
 * OnEnter plays the appear animation and takes one item from each queue. OnVisible reports ready
 * once NotificationAppear has played through and then starts the timer. OnUpdateUGUI moves to
 * OnExit when the timer is done, and OnInvisible waits for NotificationDisappear to finish.
 */
using JCore;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CNotificationPopup : CUGUIBase
{
	private Image mIcon;

	private Text mContent;

	private JTimer mTimer;

	private Animator mAnimator;

	/// <summary>
	/// Seconds to stay up after the appear animation ends. OnExit resets it to 1, so a value from
	/// SetNotificationTime lasts for one showing only.
	/// </summary>
	private float mCountdown = 1f;

    private string defaultSprite = "task";

	/// <summary>
	/// The queues keep texts and icons in call order. If a queue is empty on enter, the previous
	/// text or sprite stays on screen.
	/// </summary>
	private Queue<string> cacheContent = new Queue<string>();

    private Queue<Sprite> cacheIcon = new Queue<Sprite>();

    public CNotificationPopup(int id, string name, CUGUIManager.UGUIState state, string msg = "") : base(id, name, state, string.Empty)
	{

	}

	public override void OnInit()
	{
		base.OnInit();
		this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "NotificationPopup");
		if (this.ParentPanel == null)
		{
			this.OnCreate("NotificationPopup");
			this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "NotificationPopup");
		}
		this.mIcon = CGameUtility.FindObject(this.ParentPanel, "Icon").GetComponent<Image>();
		this.mContent = CGameUtility.FindObject(this.ParentPanel, "Content").GetComponent<Text>();
		this.mAnimator = this.ParentPanel.GetComponent<Animator>();
        this.mTimer = new JTimer();
    }

	public override void OnEnter()
	{
		this.ParentPanel.SetActive(true);
		this.SetActiveNotification(true);
		if (this.cacheContent.Count > 0)
		{
            mContent.text = this.cacheContent.Dequeue();
        }
        if (this.cacheIcon.Count > 0)
        {
            this.mIcon.sprite = this.cacheIcon.Dequeue();
        }

    }

    public override bool OnVisible()
	{
		if (this.mAnimator == null)
		{
			return true;
		}
		// The countdown starts only after the layer 0 appear animation has played through once.
		if (this.mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f && this.mAnimator.GetCurrentAnimatorStateInfo(0).IsName("NotificationAppear"))
		{
			this.mTimer.SetCountDown(mCountdown);
			return true;
		}
		return false;
	}

	public override void OnUpdateUGUI(float deltaTime)
	{
		this.mTimer.Update(deltaTime);
		if (this.mTimer.IsJustDone())
		{
			this.State = CUGUIManager.UGUIState.OnExit;
		}
	}

	public override void OnExit()
	{
		this.mCountdown = 1f;
		this.SetActiveNotification(false);
	}

	public override bool OnInvisible()
	{
		if (this.mAnimator == null)
		{
			return true;
		}
		if (this.mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f && this.mAnimator.GetCurrentAnimatorStateInfo(0).IsName("NotificationDisappear"))
		{
			return true;
		}
		return false;
	}

	public void SetNotificationIcon(string sprite)
	{
		// An empty name falls back to the task sprite.
		if (sprite.Equals(string.Empty))
		{
            this.cacheIcon.Enqueue(CUGUIAssetManager.LoadAtlas_General(this.defaultSprite));
            return;
		}
        this.cacheIcon.Enqueue(CUGUIAssetManager.LoadAtlas_General(sprite));
    }

	public void SetNotificationContent(string content)
	{
		this.cacheContent.Enqueue(content);
    }

	public void SetNotificationTime(float time)
	{
		this.mCountdown = time;
	}

	private void HidePopup()
	{
		this.State = CUGUIManager.UGUIState.OnExit;
	}

	/// <summary>
	/// Plays NotificationAppear only from NotificationDefault or NotificationDisappear, and
	/// NotificationDisappear only from NotificationAppear. A repeated call therefore does not
	/// restart an animation that is already running.
	/// </summary>
	public void SetActiveNotification(bool value)
	{
		if (this.ParentPanel == null)
		{
			return;
		}
		if (this.mAnimator == null)
		{
			this.mAnimator = this.ParentPanel.GetComponent<Animator>();
		}
		if (value)
		{
			if (this.mAnimator.GetCurrentAnimatorStateInfo(0).IsName("NotificationDefault") || this.mAnimator.GetCurrentAnimatorStateInfo(0).IsName("NotificationDisappear"))
			{
				this.mAnimator.Play("NotificationAppear");
			}
		}
		else if (this.mAnimator.GetCurrentAnimatorStateInfo(0).IsName("NotificationAppear"))
		{
			this.mAnimator.Play("NotificationDisappear");
		}
	}
}
