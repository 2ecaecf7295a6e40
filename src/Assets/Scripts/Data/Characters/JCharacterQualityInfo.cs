/*
 * One row of the quality table: the quality number, the highest star allowed at that quality, and
 * the soul stone and diamond counts that JCharacter.CheckCanEvolveQuality requires to move past
 * it. A field missing from the dictionary stays 0.
 */
using System.Collections.Generic;

public class JCharacterQualityInfo {
    private int mQuality;
    private int mMaxStar;
    private int mSoulQuantity;
    private int mDiamondQuantity;
    
    // Property
    public int _Quality {
        get {
            return this.mQuality;
        }
    }

    /// <summary>
    /// Star cap read by CheckMaxStar, CheckCanEvolveStar and the CanStarUp test.
    /// </summary>
    public int MaxStar {
        get {
            return this.mMaxStar;
        }
    }

    public int SoulQuantity {
        get {
            return this.mSoulQuantity;
        }
    }

    public int DiamondQuantity {
        get {
            return this.mDiamondQuantity;
        }
    }

    public void LoadJSON(Dictionary<string, object> data) {
        if (data.ContainsKey("_Quality")) {
            mQuality = int.Parse(data["_Quality"].ToString());
        }
        if (data.ContainsKey("MaxStar")) {
            mMaxStar = int.Parse(data["MaxStar"].ToString());
        }
        if (data.ContainsKey("SoulQuantity")) {
            mSoulQuantity = int.Parse(data["SoulQuantity"].ToString());
        }
        if (data.ContainsKey("DiamondQuantity")) {
            mDiamondQuantity = int.Parse(data["DiamondQuantity"].ToString());
        }
    }
}
