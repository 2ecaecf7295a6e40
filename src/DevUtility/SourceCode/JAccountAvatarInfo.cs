/*
 * Holds one avatar entry read from a JSON-style dictionary. Reading Image loads the sprite by
 * avatar name on first access and caches it, so LoadJSON has to run first to set that name.
 */
using System.Collections.Generic;
using JCore;
using UnityEngine;

public class JAccountAvatarInfo
{
    private int mIndex;
    private string mAvatar;

    private Sprite mImage;

    public int _Index
    {
        get
        {
            return mIndex;
        }
    }
    public Sprite Image
    {
        get
        {
            // A null cache triggers the one load; later reads reuse the stored sprite.
            if (mImage == null)
            {
                mImage = CUGUIAssetManager.LoadAvatar(mAvatar);
            }
            return mImage;
        }
    }



    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("_Index"))
        {
            this.mIndex = int.Parse(data["_Index"].ToString());
        }
        if (data.ContainsKey("Avatar"))
        {
            this.mAvatar = data["Avatar"].ToString();
        }
    }
}
