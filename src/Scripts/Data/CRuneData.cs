/*
 * Holds two settable rune values, a collection range and a channel time, with no logic.
 */
using UnityEngine;



/// <summary>
/// 符文的屬性檔
/// </summary>
    public class CRuneData
    {
        #region Properties
        public float CollectedRange
        {
            get;
            set;
        }

        public float ChannelMillisecond
        {
            get;
            set;
        }

        #endregion

}
