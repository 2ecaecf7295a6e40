/*
 * Holds settings sent by the server: the pack numbers listed under MOBAPacks, time-windowed
 * Crusade packs, and community email notices. LoadJSON fills all three from one dictionary.
 * CreateInstance then publishes the object through the static Instance, which stays null until
 * some instance calls it. Crusade packs inherit their scheduling from JTimeConfig: each one is
 * built with time ranges in a single mode, and availability queries defer to its IsAvailable.
 * HasNewCommunityEmail compares the loaded emails against per-user state kept by CUserCache.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class JServerConfig
{
    /// <summary>
    /// The pack number comes from the dictionary key under "Crusade", so a non-numeric key makes
    /// int.Parse throw.
    /// </summary>
    public class CrusadePackage : JTimeConfig
    {
        public CrusadePackage(string pack, Dictionary<string, object> data)
        {
            this.Pack = int.Parse(pack);
            // The mode falls back to Normal when "mode" is absent or holds any text other than
            // "daily" or "weekly"; matching is case-sensitive. One mode applies to every range of
            // this pack.
            JTimeConfig.TimeMode mode = JTimeConfig.TimeMode.Normal;
            if (data.ContainsKey("mode"))
            {
                string a = data["mode"].ToString();
                if (a == "daily")
                {
                    mode = JTimeConfig.TimeMode.Daily;
                }
                else if (a == "weekly")
                {
                    mode = JTimeConfig.TimeMode.Weekly;
                }
            }
            if (data.ContainsKey("time"))
            {
                // Each entry is split on '-', so "A-B" becomes AddTimeRange(mode, "A", "B").
                // Entries with no '-' or with more than one are dropped without error.
                List<object> list = (List<object>)data["time"];
                for (int i = 0; i < list.Count; i++)
                {
                    string[] array = list[i].ToString().Split(new char[]
                    {
                        '-'
                    });
                    if (array.Length == 2)
                    {
                        base.AddTimeRange(mode, array[0], array[1]);
                    }
                }
            }
        }
        public int Pack { get; private set; }
    }

    public class CommunityEmail
    {
        public string id;
        public string title;
        public string body;
        public string link;
        public int version;
    }

    private static JServerConfig mInstance = null;

    private List<int> mListCrusadePackAvailable = new List<int>();
    private List<JServerConfig.CrusadePackage> mListCrusadePackage = new List<JServerConfig.CrusadePackage>();

    private List<JServerConfig.CommunityEmail> mListCommunityEmail = new List<JServerConfig.CommunityEmail>();

    /// <summary>
    /// Returns the list filled from MOBAPacks itself, which is cleared and refilled on each load
    /// that carries that key.
    /// </summary>
    public List<int> ListMOBAPackAvailable
    {
        get
        {
            return this.mListCrusadePackAvailable;
        }
    }

    public List<JServerConfig.CommunityEmail> ListCommunityEmail
    {
        get
        {
            return this.mListCommunityEmail;
        }
    }

    /// <summary>
    /// Returns true as soon as one loaded email is not yet marked done in CUserCache, and false for
    /// an empty list.
    /// </summary>
    public bool HasNewCommunityEmail()
    {
        for (int i = 0; i < this.mListCommunityEmail.Count; i++)
        {
            if (!CUserCache.CheckCommunityEmailDone(this.mListCommunityEmail[i]))
            {
                return true;
            }
        }
        return false;
    }

    public static JServerConfig Instance
    {
        get
        {
            return JServerConfig.mInstance;
        }
    }

    /// <summary>
    /// Replaces any earlier instance, so the last caller wins.
    /// </summary>
    public void CreateInstance()
    {
        JServerConfig.mInstance = this;
    }

    /// <summary>
    /// Checks only the first pack with this number; a number with no matching pack counts as
    /// unavailable.
    /// </summary>
    public bool CheckCrusadePackAvailble(int packID)
    {
        int count = this.mListCrusadePackage.Count;
        for (int i = 0; i < count; i++)
        {
            if (this.mListCrusadePackage[i].Pack == packID)
            {
                return this.mListCrusadePackage[i].IsAvailable();
            }
        }
        return false;
    }

    public JServerConfig.CrusadePackage GetCrusadePackage(int packID)
    {
        int count = this.mListCrusadePackage.Count;
        for (int i = 0; i < count; i++)
        {
            if (this.mListCrusadePackage[i].Pack == packID)
            {
                return this.mListCrusadePackage[i];
            }
        }
        return null;
    }

    /// <summary>
    /// MOBAPacks and Crusade are replaced only when their keys are present, so otherwise the
    /// previous lists stay. The email list is cleared on every call, so a load without
    /// CommunityEmail leaves no emails.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("MOBAPacks"))
        {
            int[] collection = CGameUtility.ConvertStringToArrayInt(data["MOBAPacks"].ToString(), '|');
            this.mListCrusadePackAvailable.Clear();
            this.mListCrusadePackAvailable.AddRange(collection);
        }
        if (data.ContainsKey("Crusade"))
        {
            this.mListCrusadePackage.Clear();
            Dictionary<string, object> dictionary = (Dictionary<string, object>)data["Crusade"];
            foreach (KeyValuePair<string, object> current in dictionary)
            {
                this.mListCrusadePackage.Add(new JServerConfig.CrusadePackage(current.Key, (Dictionary<string, object>)current.Value));
            }
        }
        this.mListCommunityEmail.Clear();
        if (data.ContainsKey("CommunityEmail"))
        {
            // Every email object must carry id, title, body, link and version. A missing key
            // throws KeyNotFoundException, and version must be an integer string.
            List<object> list = (List<object>)data["CommunityEmail"];
            for (int i = 0; i < list.Count; i++)
            {
                Dictionary<string, object> dictionary2 = (Dictionary<string, object>)list[i];
                JServerConfig.CommunityEmail communityEmail = new JServerConfig.CommunityEmail();
                communityEmail.id = dictionary2["id"].ToString();
                communityEmail.title = dictionary2["title"].ToString();
                communityEmail.body = dictionary2["body"].ToString();
                communityEmail.link = dictionary2["link"].ToString();
                communityEmail.version = int.Parse(dictionary2["version"].ToString());
                this.mListCommunityEmail.Add(communityEmail);
            }
        }
    }
}
