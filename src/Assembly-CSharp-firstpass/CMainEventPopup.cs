/*
 * Shows a popup that lists the active game events in a scroll view and shows the selected event's
 * details beside the list. OnInit finds or builds the panel and caches its widgets, including five
 * task sliders and five reward slots. OnEnter wires the buttons, reads the active events from the
 * server's event manager, takes one pooled CEventName entry per event and shows the first event.
 * Clicking an entry highlights it by its sibling index and passes it to SetContent, which fills
 * the texts, progress and rewards and keeps the panel name used by Go. OnExit removes the
 * listeners it added and empties the event list.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CMainEventPopup : CUGUIBase
{
	private Text title;

	private Text time;

	private Text description;

	private CUGUIButton go;

	private CUGUIButton exit;

	private CUGUIButton dim;

	private CUGUIScrollView scrollView;

	private CUGUIScrollView scrollViewReward;

	/// <summary>
	/// Buttons of the event entries in list order. _UpdateActiveIcon compares their indices with
	/// the clicked entry's sibling index, and OnExit clears their listeners.
	/// </summary>
	private List<CUGUIButton> ListButtons = new List<CUGUIButton>();

	/// <summary>
	/// Sliders named Slider (1) to Slider (5), paired by index with ListTaskReward.
	/// </summary>
	private List<Slider> ListTask = new List<Slider>();

	private List<CRewardAchievementEvent> ListTaskReward = new List<CRewardAchievementEvent>();

	/// <summary>
	/// Name of the panel that Go opens, copied from the shown entry's Button. When it is null or
	/// empty, Go is hidden.
	/// </summary>
	private string goPanel;

	private Text progress;

	/// <summary>
	/// Parent of the progress text and fill. It is shown only for events that have task
	/// percentages.
	/// </summary>
	private UnityEngine.GameObject point;

	private Image fill;

	public CMainEventPopup(int id, string name, CUGUIManager.UGUIState state, string msg = "") : base(id, name, state, string.Empty)
	{

	}

	public override void OnInit()
	{
		base.OnInit();
		// Reuses the panel if it already sits under PopupPanel. Otherwise OnCreate builds it and
		// the lookup runs again.
		this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupMainEvent");
		if (this.ParentPanel == null)
		{
			this.OnCreate("PopupMainEvent");
			this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupMainEvent");
		}
		UnityEngine.GameObject gameObject = CGameUtility.FindObject(this.ParentPanel, "Right");
		gameObject = CGameUtility.FindObject(gameObject, "Title");
		this.title = CGameUtility.FindObject(gameObject, "Text").GetComponent<Text>();
		gameObject = CGameUtility.FindObject(this.ParentPanel, "Right");
		gameObject = CGameUtility.FindObject(this.ParentPanel, "Time");
		this.time = CGameUtility.FindObject(gameObject, "Text").GetComponent<Text>();
		gameObject = CGameUtility.FindObject(this.ParentPanel, "Right");
		gameObject = CGameUtility.FindObject(this.ParentPanel, "Description");
		this.description = CGameUtility.FindObject(gameObject, "Text").GetComponent<Text>();
		this.go = CGameUtility.FindObject(this.ParentPanel, "Go").GetComponent<CUGUIButton>();
		this.dim = CGameUtility.FindObject(this.ParentPanel, "Dim").GetComponent<CUGUIButton>();
		this.exit = CGameUtility.FindObject(this.ParentPanel, "Exit").GetComponent<CUGUIButton>();
		this.scrollView = CGameUtility.FindObject(this.ParentPanel, "ScrollView").GetComponent<CUGUIScrollView>();
		this.scrollViewReward = CGameUtility.FindObject(this.ParentPanel, "ScrollViewReward").GetComponent<CUGUIScrollView>();
		this.point = CGameUtility.FindObject(this.ParentPanel, "Point");
		this.progress = CGameUtility.FindObject(this.ParentPanel, "Progress").GetComponent<Text>();
		this.fill = CGameUtility.FindObject(this.ParentPanel, "Fill").GetComponent<Image>();
		// Counts from 1 to 5 to match the numbered child names. SetContent indexes ListTask and
		// ListTaskReward with the same index, so both lists must keep the same count.
		for (int i = 1; i < 6; i++)
		{
			this.ListTask.Add(CGameUtility.FindObject(this.ParentPanel, "Slider (" + i + ")").GetComponent<Slider>());
		}
		for (int j = 1; j < 6; j++)
		{
			this.ListTaskReward.Add(CGameUtility.FindObject(this.ParentPanel, "RewardEvent (" + j + ")").GetComponent<CRewardAchievementEvent>());
		}
	}

	public override void OnEnter()
	{
		this.ParentPanel.SetActive(true);
		this.dim.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.HidePopup));
		this.exit.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.HidePopup));
		this.go.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.OnClickButtonGo));
		// Empties both lists so that entries from an earlier opening are not shown twice.
		this.scrollView.RemoveAllItem();
		this.scrollViewReward.RemoveAllItem();
		List<JEventManager.JGameEvent> list = new List<JEventManager.JGameEvent>();
        JServerManager.Instance.EventManager.GetActiveEvent(list);
        if (list.Count > 0)
		{
			// The list is refilled only when at least one event is active. With none, SetContent
			// is not called and the details panel is left as it was.
			this.ListButtons.Clear();
			for (int i = 0; i < list.Count; i++)
			{
				JEventManager.JGameEvent jGameEvent = list[i];
				if (jGameEvent != null)
				{
					// Each entry comes from the pool. All popup fields are copied onto it so that
					// a later click can fill the details from the entry alone.
					CEventName component = CPoolerManager.Instance.UseUGUI("EventName").GetComponent<CEventName>();
					component.eventName.text = jGameEvent.popupEvent.Tab;
					component.Tab = jGameEvent.popupEvent.Tab;
					component.Title = jGameEvent.popupEvent.Title;
					component.Time = jGameEvent.popupEvent.Time;
					component.Content = jGameEvent.popupEvent.Content;
					component.Button = jGameEvent.popupEvent.Button;
					component.button.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.OnClickEventName));
					if (jGameEvent.popupEvent.TaskRelated != null)
					{
                        component.TaskRelated = jGameEvent.popupEvent.TaskRelated;
					}
					else
					{
						component.TaskRelated = null;
					}
					if (jGameEvent.popupEvent.TaskRelatedPercent != null)
					{
                        component.TaskRelatedPercent = jGameEvent.popupEvent.TaskRelatedPercent;
					}
					else
					{
						component.TaskRelatedPercent = null;
					}
					this.scrollView.AddItem(component.gameObject);
					// The event at index 0 fills the details on open, to match
					// _UpdateActiveIcon(0) below.
					if (i == 0)
					{
						this.SetContent(component);
					}
					this.ListButtons.Add(component.button);
				}
			}
			// Highlights button 0, which this code treats as the first sibling in the scroll view.
			this._UpdateActiveIcon(0);
			this.scrollView.Reposition(true);
		}
	}

	public override void OnExit()
	{
		this.dim.OnButtonClick.RemoveAllListeners();
		this.exit.OnButtonClick.RemoveAllListeners();
		this.go.OnButtonClick.RemoveAllListeners();
		// The entry listeners are cleared here because OnEnter adds a new OnClickEventName
		// listener each time it takes an entry from the pool.
		for (int i = 0; i < this.ListButtons.Count; i++)
		{
			this.ListButtons[i].OnButtonClick.RemoveAllListeners();
		}
		this.scrollView.RemoveAllItem();
	}

	/// <summary>
	/// Returning true lets hiding finish at once. CNotificationPopup instead returns false until
	/// its closing animation ends.
	/// </summary>
	public override bool OnInvisible()
	{
		return true;
	}

	/// <summary>
	/// Closes this popup first. If goPanel is locked at the player's level, it shows a one-button
	/// dialog with the unlock level num in the _main_contentUnlockat text; otherwise it opens
	/// goPanel.
	/// </summary>
	private void OnClickButtonGo(PointerEventData arg0)
	{
		this.HidePopup(null);
		int num;
		if (CDataManager.Instance.IsPanelLockAtLevel(this.goPanel, JUserProfile.Instance.Level, out num))
		{
			CDialog0ButtonPopup cDialog0ButtonPopup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
			cDialog0ButtonPopup.SetContent(string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), num), false);
		}
		else
		{
			CUGUIManager.Instance.ShowPanelOfScene(this.goPanel, true);
		}
	}

	/// <summary>
	/// pointerPress is the pressed entry. Its sibling index in the scroll content is used as the
	/// ListButtons index for the highlight.
	/// </summary>
	private void OnClickEventName(PointerEventData arg0)
	{
		CEventName component = arg0.pointerPress.GetComponent<CEventName>();
		this._UpdateActiveIcon(arg0.pointerPress.transform.GetSiblingIndex());
		this.SetContent(component);
    }

    /// <summary>
    /// A null entry clears the three texts and hides Go, the progress point and the rewards.
    /// </summary>
    public void SetContent(CEventName tmpEventName)
	{
		if (tmpEventName != null)
		{
			this.title.text = tmpEventName.Title;
			this.time.text = tmpEventName.Time;
			this.description.text = tmpEventName.Content;
			this.goPanel = tmpEventName.Button;
            // An event with TaskRelatedPercent gets one slider per percentage and one reward slot
            // for each task that is found. TaskRelated is read at the same indices.
            if (tmpEventName.TaskRelatedPercent != null)
			{
				this.point.SetActive(true);
				this.scrollViewReward.gameObject.SetActive(true);
				// Hides all five sliders and reward slots first, so only the ones this event uses
				// are shown.
				for (int i = 0; i < this.ListTask.Count; i++)
				{
					this.ListTask[i].gameObject.SetActive(false);
					this.ListTaskReward[i].gameObject.SetActive(false);
					this.scrollViewReward.AddItem(this.ListTaskReward[i].gameObject);
				}
				// num and num2 end as the highest Count and the highest TargetCount among the
				// event's found tasks. They are maxima, not sums.
				int num = 0;
				int num2 = 0;
                for (int j = 0; j < tmpEventName.TaskRelatedPercent.Length; j++)
				{
					this.ListTask[j].gameObject.SetActive(true);
                    // The percent runs from 0 to 100, so a value of 40 sets the slider to 0.4.
                    this.ListTask[j].value = (float)tmpEventName.TaskRelatedPercent[j] / 100f;
                    JTask task = JUserProfile.Instance.GetTask(tmpEventName.TaskRelated[j]);
					// On is shown when the task is done or its reward is taken. Off is shown
					// otherwise, including when the task is not found.
					if (task != null && (task.IsQuestDone() || task.isQuestReward()))
					{
						CGameUtility.FindObject(this.ListTask[j].gameObject, "On").SetActive(true);
						CGameUtility.FindObject(this.ListTask[j].gameObject, "Off").SetActive(false);
					}
					else
					{
						CGameUtility.FindObject(this.ListTask[j].gameObject, "On").SetActive(false);
						CGameUtility.FindObject(this.ListTask[j].gameObject, "Off").SetActive(true);
					}
					if (task != null)
					{
						if (task.Count > num)
						{
							num = task.Count;
						}
						if (task.TargetCount > num2)
						{
							num2 = task.TargetCount;
						}
						this.ListTaskReward[j].gameObject.SetActive(true);
						this.ListTaskReward[j].RewardRankLabel.text = task.Info.RewardRankLabel;
						int num3 = 0;
						// Each slot has three text and image pairs. All three are hidden first,
						// then num3 counts the pairs filled, up to three across all reward keys.
						for (int k = 0; k < 3; k++)
						{
							this.ListTaskReward[j].RewardText[k].gameObject.SetActive(false);
							this.ListTaskReward[j].RewardImage[k].gameObject.SetActive(false);
						}
						foreach (KeyValuePair<string, object> current in task.Info.RawReward)
						{
							// ListItem holds items as name@amount joined by '|', and at most the
							// first three are read. For example, 'a@5|b@2' fills two pairs: the a
							// and b avatars, with texts 5 and 2.
							if (current.Key.Equals("ListItem"))
							{
								string text = current.Value.ToString();
								string[] array = text.Split(new char[]
								{
									'|'
								});
								int num4 = (array.Length <= 3) ? array.Length : 3;
								for (int l = 0; l < num4; l++)
								{
									string[] array2 = array[l].Split(new char[]
									{
										'@'
									});
									string text2 = array2[0];
									string text3 = array2[1];
									if (num3 <= 2)
									{
										this.ListTaskReward[j].RewardText[num3].gameObject.SetActive(true);
										this.ListTaskReward[j].RewardImage[num3].gameObject.SetActive(true);
										this.ListTaskReward[j].RewardText[num3].text = text3;
										this.ListTaskReward[j].RewardImage[num3].sprite = CUGUIAssetManager.LoadAvatar(text2);
										num3++;
									}
								}
							}
							else
							{
								// For any other key, the key is mapped to an avatar name through
								// GeneralInfo.Avatar.Map, and its value is shown as the text.
								string text4 = current.Key;
								string text5 = current.Value.ToString();
								if (num3 <= 2)
								{
									string text6 = CDataManager.Instance.GeneralInfo.Avatar.Map(text4);
									this.ListTaskReward[j].RewardText[num3].gameObject.SetActive(true);
									this.ListTaskReward[j].RewardImage[num3].gameObject.SetActive(true);
									this.ListTaskReward[j].RewardText[num3].text = text5;
									this.ListTaskReward[j].RewardImage[num3].sprite = CUGUIAssetManager.LoadAvatar(text6);
									num3++;
								}
							}
						}
					}
				}
				// The fill and the label use the maxima from above. For example, num 3 and num2 10
				// give a fill of 0.3 and the text 3/10.
				this.fill.fillAmount = (float)num / (float)num2;
				this.progress.text = string.Format("{0}/{1}", num, num2);
				this.scrollViewReward.Reposition(false);
			}
			else
			{
				this.point.SetActive(false);
				this.scrollViewReward.gameObject.SetActive(false);
			}
			// Go is shown only when the event names a target panel.
			if (this.goPanel == null || this.goPanel.Equals(string.Empty))
			{
				this.go.gameObject.SetActive(false);
			}
			else
			{
				this.go.gameObject.SetActive(true);
			}
		}
		else
		{
			this.title.text = string.Empty;
			this.time.text = string.Empty;
			this.description.text = string.Empty;
			this.goPanel = string.Empty;
			this.go.gameObject.SetActive(false);
			this.point.SetActive(false);
			this.scrollViewReward.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Closes the popup by setting State to OnExit. The dim and exit buttons close through here,
	/// and Go calls it too.
	/// </summary>
	private void HidePopup(PointerEventData arg0)
	{
		this.State = CUGUIManager.UGUIState.OnExit;
	}

	/// <summary>
	/// Turns on the sprite state of the button at index and turns it off for all others. Buttons
	/// without CUGUIButtonSpriteActive are skipped.
	/// </summary>
	private void _UpdateActiveIcon(int index)
	{
		int num = index;
		for (int i = 0; i < this.ListButtons.Count; i++)
		{
			CUGUIButtonSpriteActive component = this.ListButtons[i].GetComponent<CUGUIButtonSpriteActive>();
			if (component != null)
			{
				if (num == i)
				{
					component.SetActive(true);
				}
				else
				{
					component.SetActive(false);
				}
			}
		}
	}
}
