/*
 * Represents one chat event of a kind listed in EType, built from a raw JSON dictionary in two
 * steps. SetData stores the dictionary with its room and event type and marks the entry as
 * unparsed and not valid. ParseJSON then copies the sender, names, text, number and time into
 * fields once and sets IsValid. GetRoom can be called on the raw dictionary beforehand to work out
 * the room kind from its room string.
 */
using System;
using System.Collections.Generic;

public class JChatInfo
{
    /******************* Member variables *******************/
    public enum ERoom { Unidentify = 0, Global, Guild, Private, };
    public enum EType { Connected = 0, Disconnected = 1, Chat = 2, SummonRareChar = 3, GWMatchBegin = 4, GWMatchEnd = 5 };

    private ERoom mRoom = ERoom.Global;
    private EType mType = EType.Chat;
    private string mRoomID = string.Empty;
    private string mFromID = string.Empty;
    private string mMyName = string.Empty;
    private string mTargetName = string.Empty;
    private string mStrValue = string.Empty;
    private int mIntValue;
    /// <summary>
    /// Set from the t key, or from the server clock when no data was given.
    /// </summary>
    private long mTime;

    private Dictionary<string, object> mJSONData;
    /// <summary>
    /// Stops ParseJSON from reading the same dictionary twice; SetData clears it so new data is
    /// parsed again.
    /// </summary>
    private bool mIsParse = false;
    private bool mIsValid = true;

    /******************* Constructor *******************/
    public JChatInfo()
    {
    }

    /******************* Properties *******************/
    public bool IsValid
    {
        get
        {
            return this.mIsValid;
        }
    }

    public ERoom Room
    {
        get
        {
            return this.mRoom;
        }
    }

    public EType Type
    {
        get
        {
            return this.mType;
        }
    }

    public string RoomID
    {
        get
        {
            return this.mRoomID;
        }
    }

    public string FromID
    {
        get
        {
            return this.mFromID;
        }
    }

    public string Name
    {
        get
        {
            return this.mMyName;
        }
    }

    public string TargetName
    {
        get
        {
            return this.mTargetName;
        }
    }

    public string StringContent
    {
        get
        {
            return this.mStrValue;
        }
    }

    public int IntContent
    {
        get
        {
            return this.mIntValue;
        }
    }

    public long Time
    {
        get
        {
            return this.mTime;
        }
    }

    /******************* Member methods *******************/
    public ERoom GetRoom(Dictionary<string, object> data)
    {
        // Falls back to Global when data is null, has no r key, or its r value contains neither
        // marker. guild_ is tested first, so a value holding both markers counts as Guild:
        // "guild_12" gives Guild and "world" gives Global. The result is also stored as this
        // entry's Room.
        this.mRoom = ERoom.Global;
        if (data != null && data.ContainsKey("r"))
        {
            string room_id = data["r"].ToString();
            if (room_id.Contains("guild_"))
                this.mRoom = ERoom.Guild;
            else if (room_id.Contains("private_"))
                this.mRoom = ERoom.Private;
        }

        return this.mRoom;
    }

    public void SetData(Dictionary<string, object> data, ERoom room, EType type)
    {
        this.mJSONData = data;
        this.mRoom = room;
        this.mType = type;
        this.mIsParse = false;
        this.mIsValid = false;
    }

    public void ParseJSON()
    {
        // IsValid becomes true on every call, even when no data is set.
        this.mIsValid = true;

        // With no data, the entry is stamped with the current server time. mIsParse stays false on
        // this path, so each later call stamps the time again.
        if (this.mJSONData == null)
        {
            this.mTime = JTimeManager.GetServerTimeNow();
            return;
        }

        if (this.mIsParse)
            return;

        this.mIsParse = true;

        // Only private rooms keep the raw r value as RoomID; other rooms leave it empty.
        if (this.mRoom == ERoom.Private && this.mJSONData.ContainsKey("r"))
            this.mRoomID = this.mJSONData["r"].ToString();

        // Parse content
        if (this.mJSONData.ContainsKey("c"))
        {
            // The c value must be a nested dictionary, or the cast throws.
            Dictionary<string, object> content = (Dictionary<string, object>)this.mJSONData["c"];
            if (content.ContainsKey("n"))
                this.mMyName = CGameUtility.ConvertName(content["n"].ToString());
            // mname is read after n, so when both are present mname becomes the sender name.
            if (content.ContainsKey("mname"))
                this.mMyName = CGameUtility.ConvertName(content["mname"].ToString());
            if (content.ContainsKey("tname"))
                this.mTargetName = CGameUtility.ConvertName(content["tname"].ToString());
            if (content.ContainsKey("c"))
                this.mStrValue = content["c"].ToString();
            // star is the only number read from the content. It becomes IntContent and throws if
            // it is not an integer.
            if (content.ContainsKey("star"))
                this.mIntValue = int.Parse(content["star"].ToString());
        }

        // Parse sender id
        if (this.mJSONData.ContainsKey("f"))
            this.mFromID = this.mJSONData["f"].ToString();

        // Parse time
        if (this.mJSONData.ContainsKey("t"))
            this.mTime = long.Parse(this.mJSONData["t"].ToString());
    }
}
