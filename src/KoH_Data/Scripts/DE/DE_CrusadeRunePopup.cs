/*
 * Popup that shows the description of the crusade rune effect currently selected in the user's
 * profile, and closes from its dim layer, the Exit button or Escape outside the tutorial.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CCrusadeRunePopup : CUGUIBase
{
	private CUGUIButtonBasic dim;
	private CUGUIButton exit;

	private Text runeDes;
	public CCrusadeRunePopup(int id, string name, CUGUIManager.UGUIState state)
		: base(id, name, state, string.Empty)
	{
	}

	public override void OnInit()
	{
		base.OnInit();

		// Reuses an existing popup object under PopupPanel, and creates it by name only when none
		// is found.
		ParentPanel = PopupPanel.FindObject("PopupCrusadeRune");
		if (ParentPanel == null)
		{
			OnCreate("PopupCrusadeRune");
			ParentPanel = PopupPanel.FindObject("PopupCrusadeRune");
		}

		dim = ParentPanel.FindObject("Dim").GetComponent<CUGUIButtonBasic>();
		exit = ParentPanel.FindObject("Exit").GetComponent<CUGUIButton>();
		runeDes = ParentPanel.FindObject("txtRune").GetComponent<Text>();
	}

	public override void OnEnter()
	{
		ParentPanel.SetActive(true);

		dim.OnButtonClick.AddListener(OnClickClose);
		exit.OnButtonClick.AddListener(OnClickClose);

		// Clearing first leaves the text empty when the selected slot holds no rune effect.
		runeDes.text = string.Empty;

		// The entry is picked by CurrentRuneEffectIndex from the current package's list, and its
		// Description is a language key resolved through CLanguageManager.
		JCrusadePackageInfo.RuneEffect runeEffect = JUserProfile.Instance.Crusade.PackageInfo.ListRuneEffect[JUserProfile.Instance.Crusade.CurrentRuneEffectIndex];
		if (runeEffect != null)
		{
			runeDes.text = CLanguageManager.LoadKey(runeEffect.Description);
		}
	}

	public override bool OnVisible()
	{
		return true;
	}

	public override void OnUpdateUGUI(float deltaTime)
	{
		if (Input.GetKeyDown(KeyCode.Escape) && JUserProfile.Instance.IsTutorial() == false)
		{
			OnClickClose(null);
		}
	}

	public override void OnExit()
	{

	}

	public override bool OnInvisible()
	{
		// Listeners added in OnEnter are removed when the popup becomes invisible, not in OnExit.
		dim.OnButtonClick.RemoveAllListeners();
		exit.OnButtonClick.RemoveAllListeners();
		return true;
	}

	private void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}
}
