/*
 * Stores one node of a crusade map: its ID, its available and passed flags, and the HP and fury of
 * the characters on it, matched by integer index through the NPC methods. The node's static data
 * is fetched from CDataManager the first time Info is read. SaveJSON and LoadJSON convert the node
 * and its character statuses to and from a dictionary, using the JSON methods of JCharacterStatus.
 */
using System.Collections.Generic;

public class JCrusadeNode
{
    /******************* Member variables *******************/
    private int mID;
    private JNodeInfo mNodeInfo;
    private bool mIsAvailable;
    private bool mIsPassed;

    private List<JCharacterStatus> mListCharacterStatus = new List<JCharacterStatus>();

    /******************* Constructor *******************/
    public JCrusadeNode(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    public JCrusadeNode(int nodeID, bool isAvailable, bool isPassed)
    {
        this.mID = nodeID;
        this.mIsAvailable = isAvailable;
        this.mIsPassed = isPassed;
    }

    /******************* Properties *******************/
    public JNodeInfo Info
    {
        get
        {
            // Looked up from the node ID and then kept. A null result is looked up again on the
            // next read.
            if (mNodeInfo == null)
                this.mNodeInfo = CDataManager.Instance.GetNodeInfo(this.mID);

            return this.mNodeInfo;
        }
    }

    public int _ID
    {
        get
        {
            return this.mID;
        }
    }

    public bool Available
    {
        get
        {
            return this.mIsAvailable;
        }
    }

    public bool Passed
    {
        get
        {
            return this.mIsPassed;
        }
    }

    public List<JCharacterStatus> ListCharacterStatus
    {
        get
        {
            return this.mListCharacterStatus;
        }
    }

    /******************* Member methods *******************/
    public void SetAvailable(bool isAvailable)
    {
        this.mIsAvailable = isAvailable;
    }

    public void SetPassed(bool isPassed)
    {
        this.mIsPassed = isPassed;
    }

    /******************* Member methods - List Character Status *******************/
    public void SetNPCCharacterStatus(int index, float hp, float fury)
    {
        // Updates the first status with this index through SetValues, which caps both values at 1.
        // Otherwise it appends a new index-keyed status, and the constructor stores its values
        // uncapped.
        for (int i = 0; i < this.mListCharacterStatus.Count; ++i)
        {
            if (this.mListCharacterStatus[i].Index == index)
            {
                this.mListCharacterStatus[i].SetValues(hp, fury);
                return;
            }
        }

        this.mListCharacterStatus.Add(new JCharacterStatus(index, hp, fury));
    }
    
    /// <summary>
    /// Returns null when no status has this index.
    /// </summary>
    public JCharacterStatus GetNPCCharacterStatus(int index)
    {
        for (int i = 0; i < this.mListCharacterStatus.Count; ++i)
        {
            if (this.mListCharacterStatus[i].Index == index)
                return this.mListCharacterStatus[i];
        }

        return null;
    }

    /******************* Member methods - JSON *******************/
    public Dictionary<string, object> SaveJSON(Dictionary<string, object> data)
    {
        // Fills the caller's dictionary and returns it, so any other keys already in it are kept.
        // JCrusade passes a fresh dictionary for each node.
        data["_ID"] = this.mID;
        data["Available"] = this.mIsAvailable;
        data["Passed"] = this.mIsPassed;

        List<object> listCharacter = new List<object>();
        for (int i = 0; i < this.mListCharacterStatus.Count; ++i)
            listCharacter.Add(this.mListCharacterStatus[i].SaveJSON());

        data["Characters"] = listCharacter;

        return data;
    }

    public void LoadJSON(Dictionary<string, object> data)
    {
        // Missing keys keep the current values, which for a node built from data are 0 and false.
        if (data.ContainsKey("_ID"))
            this.mID = int.Parse(data["_ID"].ToString());

        if (data.ContainsKey("Available"))
            this.mIsAvailable = bool.Parse(data["Available"].ToString());

        if (data.ContainsKey("Passed"))
            this.mIsPassed = bool.Parse(data["Passed"].ToString());

        // The status list is replaced only when Characters is present, and each element must be a
        // dictionary for the cast. Statuses saved with only an Index come back index-keyed, so the
        // NPC lookups still find them.
        if (data.ContainsKey("Characters"))
        {
            this.mListCharacterStatus.Clear();
            List<object> listCharacter = (List<object>)data["Characters"];
            for (int i = 0; i < listCharacter.Count; ++i)
                this.mListCharacterStatus.Add(new JCharacterStatus((Dictionary<string, object>)listCharacter[i]));
        }
    }
}
