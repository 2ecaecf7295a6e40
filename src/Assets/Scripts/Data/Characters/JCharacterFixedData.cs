/*
 * Wraps a JCharacter with a position index and an assistant flag, and serializes the three
 * together. Loading into a wrapper that already has a character merges the nested dictionary
 * through JCharacter.LoadJSON; otherwise a new character is built from it.
 */
using System;
using System.Collections.Generic;

public class JCharacterFixedData {
    private int mIndex;
    private bool mIsAssistant;
    private JCharacter mData;
    
    private Dictionary<string, object> mJsonData;

    public JCharacterFixedData(Dictionary<string, object> data) {
        LoadJSON(data);
    }
    
    public JCharacterFixedData(int index, JCharacter data, bool isAssistant = false) {
        mIndex = index;
        mIsAssistant = isAssistant;
        mData = data;
    }

    public int Index {
        get {
            return this.mIndex;
        }
    }

    public bool IsAssistant {
        get {
            return this.mIsAssistant;
        }
    }

    public JCharacter Data {
        get { 
            return this.mData;
        }
    }

    /// <summary>
    /// The dictionary is reused and cleared on every call, and the Data key is left out when there
    /// is no character.
    /// </summary>
    public Dictionary<string, object> SaveJSON() {
        if (mJsonData == null) {
            mJsonData = new Dictionary<string, object>();
        }
        mJsonData.Clear();

        mJsonData["Index"] = mIndex;
        mJsonData["IsAssistant"] = mIsAssistant;

        if (mData != null) {
            mJsonData["Data"] = mData.SaveJSON();
        }

        return mJsonData;
    }

    public void LoadJSON(Dictionary<string, object> data) {
        if (data.ContainsKey("Index")) {
            mIndex = int.Parse(data["Index"].ToString());
        }
        if (data.ContainsKey("IsAssistant")) {
            // The flag is parsed from its string form, and bool.Parse accepts any letter case.
            mIsAssistant = bool.Parse(data["IsAssistant"].ToString());
        }
        if (data.ContainsKey("Data")) {
            if (mData == null) {
                mData = new JCharacter((Dictionary<string, object>)data["Data"]);
            }
            else {
                mData.LoadJSON((Dictionary<string, object>)data["Data"]);
            }
        }
    }

}
