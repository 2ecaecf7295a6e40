/*
 * Wraps a pointer-driven button that has three visual children, "Disable", "Enable" and
 * "Selected", plus a state that decides which one shows. Press always raises OnFocus; release
 * raises OnSelect only when the button isn't disabled and the pointer wasn't dragging. Call
 * AddListener before use and RemoveListener when done.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CButton
{
	public enum EButtonState
	{
		Disable,
		Enable,
		Selected
	}

    public event Action<CButton> OnFocus;
    public event Action<CButton> OnSelect;

    private string m_strID = string.Empty;
    private EButtonState m_eState = EButtonState.Enable;
	private GameObject m_goButton;
    private GameObject m_goDisable;
    private GameObject m_goEnable;
    private GameObject m_goSelected;

	private CUGUIButton m_btn;
  
	public CButton(GameObject goButton, string strID)
	{
		m_strID = strID;
		m_goButton = goButton;
		m_goDisable = CGameUtility.FindObject(m_goButton, "Disable");
		m_goEnable = CGameUtility.FindObject(m_goButton, "Enable");
		m_goSelected = CGameUtility.FindObject(m_goButton, "Selected");
		m_btn = m_goButton.GetComponent<CUGUIButton>();
		// Only the field is set here; child visibility stays as authored until SetState is first
		// called.
		m_eState = EButtonState.Enable;
	}

    public string ID
    {
        get { return m_strID; }
    }

    public EButtonState eState
    {
        get { return m_eState; }
    }

    /// <summary>
    /// Clearing first means repeated calls leave a single subscription each, but it also removes
    /// any other listener on those two events of the underlying button.
    /// </summary>
    public void AddListener()
    {
        m_btn.OnButtonPress.RemoveAllListeners();
        m_btn.OnButtonRelease.RemoveAllListeners();
        m_btn.OnButtonPress.AddListener(OnButtonPress);
        m_btn.OnButtonRelease.AddListener(OnButtonRelease);
    }

    public void RemoveListener()
    {
        m_btn.OnButtonPress.RemoveAllListeners();
        m_btn.OnButtonRelease.RemoveAllListeners();
    }

    public void SetActive(bool value)
    {
        m_goButton.SetActive(value);
    }

    /// <summary>
    /// Exactly one child is shown for each state. A child not found in the constructor is skipped,
    /// so a button lacking "Selected" shows nothing when selected.
    /// </summary>
    public void SetState( EButtonState state)
    {
        m_eState = state;
        switch (m_eState)
        {
            case EButtonState.Disable:
                if (m_goDisable != null)
                {
                    m_goDisable.SetActive(true);
                }

                if (m_goEnable != null)
                {
                    m_goEnable.SetActive(false);
                } 
                if (m_goSelected != null)
                {
                    m_goSelected.SetActive(false);
                }
                break;
            case EButtonState.Enable:
                if (m_goDisable != null)
                {
                    m_goDisable.SetActive(false);
                }

                if (m_goEnable != null)
                {
                    m_goEnable.SetActive(true);
                } 
                if (m_goSelected != null)
                {
                    m_goSelected.SetActive(false);
                }
                break;
            case EButtonState.Selected:
                if (m_goDisable != null)
                {
                    m_goDisable.SetActive(false);
                }
                if (m_goEnable != null)
                {
                    m_goEnable.SetActive(false);
                }
                if (m_goSelected != null)
                {
                    m_goSelected.SetActive(true);
                }
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Fires whatever the state, so focus feedback also reaches disabled buttons.
    /// </summary>
    private void OnButtonPress(PointerEventData arg)
    {
        if (OnFocus != null)
        {
            OnFocus(this);
        }
    }

    private void OnButtonRelease(PointerEventData arg)
    {
        if (m_eState == EButtonState.Disable)
        {
            return;
        }
        // A release that ends a drag, for instance while scrolling, is not treated as a selection.
        if (arg.dragging)
        {
            return;
        }
       
        if (OnSelect != null)
        {
            OnSelect(this);
        }
    }

}
