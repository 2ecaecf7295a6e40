/*
 * A multiplayer test screen. The user enters an IP, port and hero list and connects through the
 * client controller, then sends the hero choice with a ready progression. Go then calls Ready, and
 * the match start event loads match data and switches to the play scene. OnEnter adds button
 * listeners and three controller event handlers that OnInvisible removes, so the two must stay
 * paired. SetScreenState sets which step controls are visible for each SceneState, and the IP,
 * port and hero fields are restored from and saved to user cache keys.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI ;
using MOBA;
public class CTestMP : CUGUIBase {

    private CUGUIButtonBasic back; 
    private CUGUIButtonBasic connect;
    private CUGUIButtonBasic go;
    private CUGUIButtonBasic updateHero;
    private CUGUIButtonBasic choiceHero;
    private InputField ip;
    private InputField port;
    private InputField heroInfo;
    private Text debugText; 

    public CTestMP(int id, string name, CUGUIManager.UGUIState state, string prefabName)
        : base(id, name, state, prefabName)
    {

    }

    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);
        // The back button lives on the HUD panel, while every other control is a child of this
        // panel's root.
        back = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButtonBasic>();
        connect = CGameUtility.FindObject(ParentPanel, "Connect").GetComponent<CUGUIButtonBasic>();
        go = CGameUtility.FindObject(ParentPanel, "Go").GetComponent<CUGUIButtonBasic>();
        updateHero = CGameUtility.FindObject(ParentPanel, "Update").GetComponent<CUGUIButtonBasic>();
        choiceHero = CGameUtility.FindObject(ParentPanel, "Matching").GetComponent<CUGUIButtonBasic>();
        ip = CGameUtility.FindObject(ParentPanel, "IP").GetComponent<InputField>();
        port = CGameUtility.FindObject(ParentPanel, "Port").GetComponent<InputField>();
        heroInfo = CGameUtility.FindObject(ParentPanel, "HeroInfo").GetComponent<InputField>();
        debugText = CGameUtility.FindObject(ParentPanel, "Debug").GetComponent<Text>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        // These are hidden again by SetScreenState(Waiting) below. Because the Connected case
        // never touches go, it stays hidden until the hero update.
        go.gameObject.SetActive(false);
        heroInfo.gameObject.SetActive(false);
        updateHero.gameObject.SetActive(false);

        back.OnButtonClick.AddListener(OnClickBack);
        connect.OnButtonClick.AddListener(OnClickConnect);

        go.OnButtonClick.AddListener(OnClickGo);

        updateHero.OnButtonClick.AddListener(OnClickUpdateHero);
        choiceHero.OnButtonClick.AddListener(OnChoiceHeroClick);
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, true, true, false, false, false, false, false, false);
        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

        // Handlers added here are removed in OnInvisible. Entering twice without OnInvisible would
        // run each handler twice per event.
        CClientController.Instance.OnGameRoomStart += Instance_OnGameRoomStart;
        CClientController.Instance.OnUserListChange += Instance_OnUserListChange;
        CClientController.Instance.OnStatusChange += Instance_OnStatusChange;

        debugText.text = string.Empty;
        // A cached value is used when present, and otherwise the default shown.
        ip.text = CUserCache.GetCustomData("TestMPIP", "127.0.0.1");
        port.text = CUserCache.GetCustomData("TestMPPORT", "7000");
        heroInfo.text = CUserCache.GetCustomData("TestMPHERO", "h1,h13,h6");

        SetScreenState(SceneState.Waiting);
        CUGUIManager.Instance.PushFlow(this);
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
    }

    public override bool OnVisible()
    {
        return true;
    }

    public override bool OnInvisible()
    {
        this.back.OnButtonClick.RemoveListener(OnClickBack);
        this.connect.OnButtonClick.RemoveListener(OnClickConnect);
        this.go.OnButtonClick.RemoveListener(OnClickGo);
        this.updateHero.OnButtonClick.RemoveListener(OnClickUpdateHero);
        choiceHero.OnButtonClick.RemoveListener(OnChoiceHeroClick);
        CClientController.Instance.OnGameRoomStart -= Instance_OnGameRoomStart;
        CClientController.Instance.OnUserListChange -= Instance_OnUserListChange;
        CClientController.Instance.OnStatusChange -= Instance_OnStatusChange;
        return true;
    }

    private void PVPMatchingCallback(JPVPMatching.RoomInfo roomInfo)
    {
        CUGUIManager.Instance.HideLoading();
        // When a room is found, its IP and port are written into the fields and the connect path
        // runs as if Connect had been clicked; null shows a message popup instead.
        if (roomInfo != null)
        {
            this.ip.text = roomInfo.IP;
            this.port.text = roomInfo.Port.ToString();
            OnClickConnect(null);
        }
        else
        {
            ((CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup")).SetContent("Room Not Found");
        }
    }

    public void OnChoiceHeroClick(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // The popup result is cast with as and then subscribed, and its string replaces the hero
        // field text.
        CMPPickHeroPopup popup = CUGUIManager.Instance.ShowPopup("MPPickHeroPopup", string.Empty) as CMPPickHeroPopup;
        popup.OnComplete += popup_OnComplete;
    }

    private void popup_OnComplete(string obj)
    {
        this.heroInfo.text = obj ;
    }

    public void OnClickConnect(UnityEngine.EventSystems.PointerEventData arg0)
    {
        string ip = this.ip.text;
        string portString = this.port.text;
        int port;
        // Connecting needs a non-empty IP and a port that parses as an int, so a port like "70a0"
        // fails TryParse. On failure a message popup opens and nothing is sent.
        if (ip == string.Empty || portString == string.Empty || !int.TryParse(portString, out port))
        {
            ((CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup")).SetContent("OoO");
            return;
        }
        // A client is started only when not already connected. The loading popup stays until
        // OnStatusChange handles Connected or Disconnect. The IP and port are saved when an
        // attempt starts, not when it succeeds.
        if (CClientController.Instance.GetStatus() != CClientController.ClientStatus.Connected)
        {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
            CClientController.Instance.StartClient(ip, port, JAccount.Instance._Username);

            CUserCache.SetCustomData("TestMPIP", ip);
            CUserCache.SetCustomData("TestMPPORT", portString);
        }
    }

    public void OnClickGo(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // Sends Ready and shows loading while waiting for the controller's match start event.
        CClientController.Instance.Ready();
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
    }

    public void OnClickUpdateHero(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // The hero text is sent as typed (for example "h1,h13,h6"), the progression as an int and
        // the account id under "_jid". The screen then moves to SelectHeroComplete, where Go is
        // the only step control shown.
        Dictionary<string, object> userdata = new Dictionary<string, object>();
        userdata[ENetworkUserDataKey.CLIENT_HERO_CHOICE] = this.heroInfo.text;
        userdata[ENetworkUserDataKey.GAME_PROGRESSION] = (int)ENetworkGameProgression.CLICKED_READY;
        userdata["_jid"] = JAccount.Instance.AccountID;
        CClientController.Instance.UpdateUserInfo(userdata);

        go.gameObject.SetActive(true);
        updateHero.gameObject.SetActive(false);
        heroInfo.gameObject.SetActive(false);
        SetScreenState(SceneState.SelectHeroComplete);
    }

    public void OnClickBack(UnityEngine.EventSystems.PointerEventData arg0)
    {
        CUGUIManager.Instance.ShowPanelOfScene("MainMenuPanel", true);
        CClientController.Instance.Reset();
    }

    private void Instance_OnGameRoomStart()
    {
        var myUserInfo = CClientController.Instance.GetCurrentUser();
        // The team arrives as a string, is parsed to int and is narrowed to byte before the enum
        // cast. "1" gives team value 1, while 257 would wrap to 1 under C#'s default unchecked
        // cast.
        MOBA.ETeam myTeam = (MOBA.ETeam)(byte)int.Parse(CClientController.Instance.GetCurrentTeam());

        // MATCHDATA holds a JSON string whose dictionary supplies the turn settings, seed and
        // match id. Values go through ToString before parsing, so numbers stored as long or string
        // both work, but a missing key throws from the indexer.
        string matchData = myUserInfo.GetUserData(ENetworkUserDataKey.MATCHDATA).ToString();
        var matchDeserialize = JCore.MiniJSON.Json.Deserialize(matchData) as Dictionary<string, object>;
        // These assign static fields on CMultiMode, so they apply to whatever runs the match next.
        CMultiMode.MAX_TURN_BUFFER = int.Parse(matchDeserialize[ENetworkUserDataKey.CLIENT_TURN_AHEAD].ToString());
        CMultiMode.MIN_TURN_CONFIRM = int.Parse(matchDeserialize[ENetworkUserDataKey.CLIENT_TURN_AHEAD_CONFIRM].ToString());

        Debug.LogError("Match Start: " + matchData);
        int seed = int.Parse(matchDeserialize[ENetworkUserDataKey.SEED].ToString());
        string matchID = matchDeserialize[ENetworkUserDataKey.MATCH_ID].ToString();
        var matchInfo = new JMultiMatchInfo(matchDeserialize);
        matchInfo.MyTeam = myTeam;
        // Loading must come before SwitchPlayScene because the scene id is read from the loaded
        // match info.
        CDataManager.Instance.LoadMultiMatchInfo(matchID, seed, 10001, matchInfo);
        CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.MultiMatchInfo.NodeInfo.SceneID, string.Empty);
        CAudioManager.Instance.StopMusic2D(true, 1.0f);
    }

    private void Instance_OnUserListChange(List<JNetworkLayer.JUserInfo> obj)
    {
        // The log is rebuilt on each list change with one block per user, and the hero and match
        // lines appear only when that data is set.
        ClearLog();

        SceneLog("User Count: " + obj.Count);

        int count = obj.Count;
        for (int i = 0; i < count; ++i)
        {
            JNetworkLayer.JUserInfo info = obj[i];
            SceneLog("\tID: " + info.GetPlayerName());
            SceneLog("\tSTATE: " + info.GetUserData(ENetworkUserDataKey.GAME_PROGRESSION));
            SceneLog("\tTeam: " + info.GetUserData(ENetworkUserDataKey.TEAM));

            object hero = info.GetUserData(ENetworkUserDataKey.CLIENT_HERO_CHOICE);
            if (hero != null) SceneLog("\tHeros: " + info.GetUserData(ENetworkUserDataKey.CLIENT_HERO_CHOICE));


            object m = info.GetUserData(ENetworkUserDataKey.MATCHDATA);
            if (m != null) SceneLog("\tM: " + m);

            SceneLog("\n");
        }
    }

    private void Instance_OnStatusChange(CClientController.ClientStatus obj)
    {
        // Only Connected and Disconnect are handled, and any other status leaves the screen
        // unchanged. On Disconnect the popup shows the controller's reason and the controller is
        // reset.
        if (obj == CClientController.ClientStatus.Connected)
        {
            SceneLog("Connected");
            CUGUIManager.Instance.HideLoading();
            SetScreenState(SceneState.Connected);
        }
        else if (obj == CClientController.ClientStatus.Disconnect)
        {
            CUGUIManager.Instance.HideLoading();
            SetScreenState(SceneState.Disconnected);
            var popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
            popup.SetContent("Error", "Can't connect!\n" + CClientController.DisconnectReason, CLanguageManager.LoadKey("Close"));
            CClientController.Instance.Reset();
        }
    }

    public string[] GetHeroList(Dictionary<string, object> match, string myID)
    {
        // Reads match[myID]["Arena"]["ListDefenseCharacterID"] and splits it on underscores, so
        // "h1_h13" gives {"h1","h13"}. A missing key throws, and a non-dictionary entry becomes
        // null through as and then fails on indexing.
        var userMatch = match[myID] as Dictionary<string, object>;
        var arena = userMatch["Arena"] as Dictionary<string, object>;
        string chars = arena["ListDefenseCharacterID"].ToString();

        Debug.LogError("Me: " + chars);
        return chars.Split('_');
    }

    public Dictionary<string, object> GetEnemyDefendAsDic(Dictionary<string, object> match, string myID)
    {
        // Returns the dictionary stored under myID, and throws if myID is absent or that entry has
        // no Arena key.
        var userMatch = match[myID] as Dictionary<string, object>;
        var arena = userMatch["Arena"] as Dictionary<string, object>;
        return userMatch;
    }

    /// <summary>
    /// Disconnected hides every step control, Connect included. Connect returns only when Waiting
    /// is set again, which here happens in OnEnter.
    /// </summary>
    private void SetScreenState(SceneState state)
    {
        switch (state)
        {
            case SceneState.Waiting:
                connect.gameObject.SetActive(true);
                choiceHero.gameObject.SetActive(false);
                go.gameObject.SetActive(false);
                updateHero.gameObject.SetActive(false);
                heroInfo.gameObject.SetActive(false);
                break;
            case SceneState.Connected:
                connect.gameObject.SetActive(false);
                choiceHero.gameObject.SetActive(true);
                updateHero.gameObject.SetActive(true);
                heroInfo.gameObject.SetActive(true);
                break;
            case SceneState.SelectHeroComplete:
                connect.gameObject.SetActive(false);
                choiceHero.gameObject.SetActive(false);
                go.gameObject.SetActive(true);
                updateHero.gameObject.SetActive(false);
                heroInfo.gameObject.SetActive(false);
                break;
            case SceneState.Disconnected:
                connect.gameObject.SetActive(false);
                choiceHero.gameObject.SetActive(false);
                go.gameObject.SetActive(false);
                updateHero.gameObject.SetActive(false);
                heroInfo.gameObject.SetActive(false);
                break;
        }
    }

    private void SceneLog(string data)
    {
        // Every entry is prefixed with a newline, so after ClearLog the text begins with an empty
        // line.
        debugText.text += "\n" + data;
    }

    private void ClearLog()
    {
        debugText.text = string.Empty;
    }

    private enum SceneState
    {
        Waiting,
        Connected,
        SelectHeroComplete,
        Disconnected,
    }
}
