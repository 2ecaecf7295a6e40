/*
 * Shows a single fixed starter hero, "h18", and submits it as the player's choice. OnInit finds
 * the panel under "Canvas", and OnEnter fills the name and description and binds Start. The Start
 * click sends a ChooseStartedHero online action, and the completion switches to MainMenuPanel on
 * success. OnExit removes the click listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CStartingHeroPanel : CUGUIBase
{
    private GameObject mSpawnPoint;
    private Text mName;
    private Text mDescription;
    private CUGUIButton mStart;

    public CStartingHeroPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
    {

    }

    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObjectChild(GameObject.Find("Canvas"), "StartingHeroPanel");

        mSpawnPoint = CGameUtility.FindObject(ParentPanel, "Model");
        mName = CGameUtility.FindObject(ParentPanel, "Name").GetComponent<Text>();
        mDescription = CGameUtility.FindObject(ParentPanel, "Description").GetComponent<Text>();
        mStart = CGameUtility.FindObject(ParentPanel, "Start").GetComponent<CUGUIButton>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mStart.OnButtonClick.AddListener(OnClickStart);

        JCharacterInfo character = CDataManager.Instance.GetCharacterInfo("h18");

        // If no character info exists, the text fields keep their previous content.
        if (character != null)
        {
            mName.text = CLanguageManager.LoadKey(character.Name);
            mDescription.text = CLanguageManager.LoadKey(character.Description);
        }
    }

    public override void OnExit()
    {
        mStart.OnButtonClick.RemoveAllListeners();
    }

    private void OnClickStart(PointerEventData arg0)
    {
        _OnChooseStarterHero("h18");
    }

    private void _OnChooseStarterHero(string id = "h18")
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup");

        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.ChooseStartedHero;
        action.Data["choice"] = id;
        JAccount.Instance.AddOnlineAction(action);
        JAccount.Instance.FlushAction(_OnChooseStarterHeroComplete);
    }

    private void _OnChooseStarterHeroComplete(bool isSuccessful)
    {
        CUGUIManager.Instance.HideLoading();

        // Success is judged from the last flush response rather than isSuccessful. On failure the
        // loading popup closes and the panel stays open without a message.
        JClientV2.JResponse res = JAccount.Instance.LastFlushActionResponse;

        if (res != null && res.Error == 0)
        {
            CUGUIManager.Instance.ShowPanelOfScene("MainMenuPanel", true);
        }
    }
}
