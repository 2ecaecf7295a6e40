/*
 * Runs a scripted series of campaign matches for testing. Prepare reads a JSON resource for the
 * time scale, hero and pet lists and campaign node IDs, opens an output file, and starts a state
 * machine that Update advances each frame. The machine shows the main menu. Once the main menu
 * scene is active, it pops the next node ID, loads that campaign match and switches to its play
 * scene. While a test match is playing, Update applies the configured time scale, and Report
 * writes elapsed time and each owner character's health to the file. Setting Exit quits the match
 * and closes the file.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using JCore;

public class CTestCampaignMode : MonoBehaviour
{
    public bool Exit = false;
    public int roundNumber = 10;
    public int timeScale = 1;

    string[] lsHero;
    string[] lsPet;
    /// <summary>
    /// Node IDs are pushed in config order and popped last-first, so "3,5,7" runs node 7 first.
    /// </summary>
    Stack<int> lsNodeInt = new Stack<int>();
	StreamWriter fileOuput;

    enum eState
    {
        LoadMainMenu,
        LoadPlayScene,
        LoadComplete
    }
    /// <summary>
    /// Starting at LoadComplete means that, before Prepare runs, Update acts only if the game mode
    /// is already TestCampaign.
    /// </summary>
    eState m_eState = eState.LoadComplete;

    /// <summary>
    /// Collects a header line per node in LoadPlayScene; Report writes it out and clears it.
    /// </summary>
    string strOutput = string.Empty;

    public CTestCampaignMode()
    {
    }

    // init singleton instance
    private static GameObject s_SingletonGameObject = null;
    private static object s_SingletonLock = new object();
    private static CTestCampaignMode s_Instance = null;
    /// <summary>
    /// The first access creates a GameObject carrying this component, and Awake keeps it alive
    /// across scene loads. DestroyInstance only drops the reference, so the next access creates
    /// another GameObject.
    /// </summary>
    public static CTestCampaignMode Instance
    {
        get
        {
            lock (s_SingletonLock)
            {
                if (s_Instance == null)
                {
                    s_SingletonGameObject = new GameObject();
                    s_SingletonGameObject.name = "CTestCampaignMode";
                    s_Instance = s_SingletonGameObject.AddComponent<CTestCampaignMode>();
                }
                return s_Instance;
            }
        }
    }

    public static void DestroyInstance()
    {
        s_Instance = null;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

    }

    void Update()
    {
        // Each loading state is retried every frame until its loader returns true.
        switch (m_eState)
        {
            case eState.LoadMainMenu:
                {
                    if (LoadMainMenu())
                    {
                        m_eState = eState.LoadPlayScene;
                    }
                    break;
                }
            case eState.LoadPlayScene:
                {
                    if (LoadPlayScene())
                    {
                        m_eState = eState.LoadComplete;
                    }
                    break;
                }
            case eState.LoadComplete:
                {
                    if (CUserCache.GetGameMode() != MOBA.EGameMode.TestCampaign)
                    {
                        return;
                    }

                    // The time scale applies only once the play scene is loaded and the match is
                    // playing, because both loaders reset it to 1.
                    if(Application.loadedLevelName.Contains("PlayScene") && CCampaignMode.Instance.PlayingState == MOBA.EMatchPlaying.Playing)
                    {
                        Time.timeScale = timeScale;
                    }

                    if(Exit)
                    {
                        ExitMode();
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    public void Prepare()
    {
        LoadConfig();
        // The writer overwrites TestCampaign.txt. Prepare must run before Report, ExitMode or
        // LoadPlayScene, since they use this writer.
        fileOuput = new StreamWriter(Path.Combine(Application.persistentDataPath, "TestCampaign.txt"));
        m_eState = eState.LoadMainMenu;
    }

    public void NextTest()
    {
    }

    void ExitMode()
    {
        Time.timeScale = 1;
        timeScale = 1;
        CMatchManager.Instance.Quit();
        Exit = false;
        fileOuput.Close();
    }

    bool LoadMainMenu()
    {
        Time.timeScale = 1;
        CAudioManager.Instance.OnActionpharseEnd();
        CUGUIManager.Instance.ShowPanelOfScene("MainMenuPanel", true);
        return true;
    }
    bool LoadPlayScene()
    {
        Time.timeScale = 1;

        // Returns false until MainMenuScene is active, so Update retries on the next frame.
        if (!Application.loadedLevelName.Equals("MainMenuScene"))
        {
            return false;
        }

        // With no nodes left, the file is closed and the machine finishes without loading a match.
        if (lsNodeInt.Count <= 0)
        {
            fileOuput.Close();
            return true;
        }

        CUserCache.SetGameMode(MOBA.EGameMode.TestCampaign);
        // The modulo keeps the seed below 1000; for example, 4321 gives 321.
        int seed = CGameUtility.RandomInRange(1, 9999) % 1000;
        string matchID = "test_campaign";
        int nodeID = this.GetCampaignNodeID();
        CDataManager.Instance.LoadCampaignMatchInfo(matchID, seed, nodeID, this.GetSelectedHeroIDs(), this.GetSelectedPetIDs(), null);
        CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.CampaignMatchInfo.NodeInfo.SceneID, string.Empty);

        strOutput += "*** " + nodeID.ToString() + System.Environment.NewLine;
        // Records how many nodes remain after this one was popped.
        roundNumber = lsNodeInt.Count;
        return true;
    }

    void LoadConfig()
    {
        string temp = string.Empty;
        string stepName = string.Empty;
        string path = "Configs/Campaign/TestCampaign";
        TextAsset asset = Resources.Load(path) as TextAsset;
        // If the asset is missing, the previous lists and nodes are kept, and the state machine
        // still proceeds.
        if (asset == null)
        {
            JLog.Log(JCore.eLogType.WARNING, this.name + " is not found");
            return;
        }

        try
        {
            // stepName marks the stage that failed for the error log. Values parsed before a
            // failure keep their new contents.
            stepName = "0";
            Dictionary<string, object> dataConfig = (Dictionary<string, object>)JCore.MiniJSON.Json.Deserialize(asset.text);
            stepName = "1";
            timeScale = int.Parse(dataConfig["TimeScale"].ToString());
            stepName = "2";
            temp = dataConfig["ListHero"].ToString();
            // An empty string gives null rather than an array holding one empty entry. The result
            // is passed unchanged to LoadCampaignMatchInfo.
            if (temp.Length > 0)
            {
                lsHero = dataConfig["ListHero"].ToString().Split(',');
            }
            else
            {
                lsHero = null;
            }
            stepName = "3";
            temp = dataConfig["ListPet"].ToString();
            if (temp.Length > 0)
            {
                lsPet = dataConfig["ListPet"].ToString().Split(',');
            }
            else
            {
                lsPet = null;
            }
            stepName = "4";
            // There is no empty check here, so an empty or non-numeric entry makes int.Parse
            // throw, which is logged as step 4. Only the nodes pushed before that entry are kept.
            string[] chars = dataConfig["ListNode"].ToString().Split(',');
            if (lsNodeInt == null)
            {
                lsNodeInt = new Stack<int>();
            }
            else
            {
                lsNodeInt.Clear();
            }

            for (int i = 0; i < chars.Length; i++)
            {
                lsNodeInt.Push(int.Parse(chars[i]));
            }
        }
        catch (System.Exception)
        {
            Debug.LogError("[CTestCampaignMode] Parsing error with exception value = " + stepName + ".");
        }
    }

    public void Report(float currentTime)
    {
        // Outside TestCampaign mode nothing is written, and strOutput keeps any pending header.
        if (CUserCache.GetGameMode() != MOBA.EGameMode.TestCampaign)
        {
            return;
        }

        strOutput += "Current time: " + currentTime.ToString() + System.Environment.NewLine;
        List<CCharacter> lsCharacter = CEntityManager.Instance.OwnerCharacters;
        for (int i = 0; i < lsCharacter.Count; i++)
        {
            strOutput += "Character " + lsCharacter[i].Name + " " + lsCharacter[i].GetHealth() + System.Environment.NewLine;
        }
        fileOuput.WriteLine(strOutput);
        strOutput = string.Empty;
    }

    int GetCampaignNodeID()
    {
        // Returns 0 when empty, although LoadPlayScene checks the count before calling this.
        if (lsNodeInt.Count <= 0)
        {
            return 0;
        }
        return lsNodeInt.Pop();
    }

    string[] GetSelectedHeroIDs()
    {
        return lsHero;
    }

    string[] GetSelectedPetIDs()
    {
        return lsPet;
    }
}
