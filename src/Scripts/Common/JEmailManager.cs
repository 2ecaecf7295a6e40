/*
 * Tracks the player's mailbox. Refresh posts to "/message" and, on success, rebuilds MessageList
 * and counts the gifts in it. UpdateNewsEmail rebuilds NewsMessageList from the "News" and "Gifts"
 * arrays of a data block. HasNewEmail is true when either gift count is positive. MarkedNewMail
 * forces the personal count to 1 until the next successful refresh recounts it.
 */
using System;
using System.Collections.Generic;

using JClientV2;

using JCore.MiniJSON;

public class JEmailManager
{
    public List<JEmailMessage> NewsMessageList { get; private set; }
    public List<JEmailMessage> MessageList { get; private set; }

    public int NumberGiftCount { get; private set; }
    public int NumberGlobalGiftCount { get; private set; }

    /// <summary>
    /// Holds only the latest Refresh caller's callback, because each Refresh overwrites it. It
    /// receives null on any failure.
    /// </summary>
    private Action<JResponse> mCurrentlyCallback;
    private Dictionary<string, string> mPayload = new Dictionary<string, string>();

    public JEmailManager()
    {
        MessageList = new List<JEmailMessage>();
        NewsMessageList = new List<JEmailMessage>();
        NumberGiftCount = 0;
        NumberGlobalGiftCount = 0;
    }

    public void MarkedNewMail()
    {
        // Makes HasNewEmail true right away after a new-mail notice, before the mailbox has been
        // fetched.
        NumberGiftCount = 1;
    }

    public bool HasNewEmail()
    {
        return NumberGiftCount + NumberGlobalGiftCount > 0;
    }

    internal void Refresh(Action<JResponse> callback = null)
    {
        mPayload["service"] = "jmessage";
        mPayload["method"] = "me";
        mPayload["token"] = JServerConnector.GetInstance().AccessToken;

        JServerConnector.GetInstance().Request("/message", mPayload, _OnServerRequestComplete);

        mCurrentlyCallback = callback;
    }

    internal void UpdateNewsEmail(Dictionary<string, object> data)
    {
        // When "d" is present, its JSON string is decoded and used instead. Otherwise the given
        // dictionary is read as is.
        if (data.ContainsKey("d"))
        {
            data = JCore.MiniJSON.Json.Deserialize(data["d"].ToString()) as Dictionary<string, object>;
        }

        NewsMessageList.Clear();
        if (data.ContainsKey("News"))
        {
            var newsList = data["News"] as List<object>;
            for (int i = 0; i < newsList.Count; ++i)
            {
                JEmailMessage msg = new JEmailMessage();
                if (msg.Parse(newsList[i] as Dictionary<string, object>))
                {
                    msg.IsGlobalMessage = true;
                    NewsMessageList.Add(msg);
                }
            }
        }

        // News and valid gifts share NewsMessageList and are both flagged global. Gifts rejected
        // by IsGlobalGiftValid are neither listed nor counted.
        NumberGlobalGiftCount = 0;
        if (data.ContainsKey("Gifts"))
        {
            var newsList = data["Gifts"] as List<object>;
            for (int i = 0; i < newsList.Count; ++i)
            {
                JEmailMessage msg = new JEmailMessage();
                if (msg.Parse(newsList[i] as Dictionary<string, object>))
                {
                    msg.IsGlobalMessage = true;
                    if (JUserProfile.Instance.IsGlobalGiftValid(msg.ID) == false)
                        continue;

                    NewsMessageList.Add(msg);
                    NumberGlobalGiftCount += 1;
                }
            }
        }
    }

    void _OnServerRequestComplete(JServerRequestTypeEnum type, int status, string data)
    {
        JResponse res = JResponse.Parse(data);
        // On a failed response or a payload that is not a list, the callback gets null, and the
        // message list and count stay as they were.
        if (res.IsSuccess() == false)
        {
            if (mCurrentlyCallback != null)
            {
                mCurrentlyCallback(null);
            }

            return;
        }

        List<object> msgList = res.DecodeDataAsList();
        if (msgList == null)
        {
            if (mCurrentlyCallback != null)
            {
                mCurrentlyCallback(null);
            }

            return;
        }
        
        // These are reset only after a valid list has arrived. Entries that fail Parse are left
        // out, and every parsed message whose extra data is non-empty adds one to the gift count.
        NumberGiftCount = 0;
        MessageList.Clear();

        // Parse the whole data payload.
        // There can be multiple messages

        for (int i = 0; i < msgList.Count; ++i)
        {
            JEmailMessage msg = new JEmailMessage();
            if (msg.Parse(msgList[i] as Dictionary<string, object>))
            {
                if (msg.IsGift())
                    NumberGiftCount += 1;
            
                MessageList.Add(msg);
            }
        }

        if (mCurrentlyCallback != null)
        {
            mCurrentlyCallback(res);
        }
    }

    #region Message List Sub-Class

    public class JEmailMessage
    {
        public string ID { get; private set; }

        public string Title { get; private set; }
        public string Content { get; private set; }
        public string SenderName { get; private set; }

        public Dictionary<string, object> ExtraData { get; private set; }

        public string Status { get; private set; }

        public string[] Tag { get; private set; }

        public DateTime CreateTime { get; private set; }
        public DateTime ExpiredTime { get; private set; }

        public bool IsGlobalMessage { get; set; }

        private Dictionary<string, object> mRawData;

        public JEmailMessage()
        {
            IsGlobalMessage = false;
        }

        /// <summary>
        /// A message counts as a gift only when its extra data has at least one entry.
        /// </summary>
        public bool IsGift()
        {
            if (ExtraData != null && ExtraData.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Requires "_id", "m_Title" and "m_CreateTime". If "m_Body" is present, it must be an
        /// object with "content". A false return can leave some properties already set.
        /// </summary>
        public bool Parse(Dictionary<string, object> data)
        {
            if (data == null)
                return false;

            if (data.ContainsKey("_id"))
            {
                ID = data["_id"].ToString();
            }
            else
            {
                return false;
            }

            if (data.ContainsKey("m_Title"))
            {
                Title = data["m_Title"].ToString();
            }
            else
            {
                return false;
            }

            if (data.ContainsKey("m_Body"))
            {
                Dictionary<string, object> body = data["m_Body"] as Dictionary<string, object>;
                if (body == null)
                {
                    return false;
                }

                if (body.ContainsKey("content"))
                {
                    Content = body["content"].ToString();
                }
                else
                {
                    return false;
                }

                // A missing "extra" gives an empty dictionary, so the message is not a gift. An
                // empty "extra" string leaves ExtraData null, and text that is not a JSON object
                // also gives null.
                if (body.ContainsKey("extra"))
                {
                    string extra_text = body["extra"].ToString();
                    if (extra_text != string.Empty)
                    {
                        ExtraData = Json.Deserialize(extra_text) as Dictionary<string, object>;
                    }
                }
                else
                {
                    ExtraData = new Dictionary<string, object>();
                }
            }

            if (data.ContainsKey("m_Meta"))
            {
                Dictionary<string, object> meta = data["m_Meta"] as Dictionary<string, object>;
                if (meta.ContainsKey("vcard"))
                {
                    Dictionary<string, object> vCard = meta["vcard"] as Dictionary<string, object>;
                    if (vCard.ContainsKey("m_Name"))
                    {
                        SenderName = vCard["m_Name"].ToString();
                    }
                }
            }

            if (data.ContainsKey("m_CreateTime"))
            {
                string timeStr = data["m_CreateTime"].ToString();
                // DateTime.Parse throws on text it cannot read. That exception leaves Parse and is
                // not turned into a false return.
                CreateTime = DateTime.Parse(timeStr);
            }
            else
            {
                return false;
            }

            if (data.ContainsKey("m_ExpireTime"))
            {
                string timeStr = data["m_ExpireTime"].ToString();
                ExpiredTime = DateTime.Parse(timeStr);
            }

            mRawData = data;

            return true;
        }
    }

    #endregion
}
