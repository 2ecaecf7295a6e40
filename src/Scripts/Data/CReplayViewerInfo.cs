/*
 * Loads a recorded replay from a compressed JSON file into a time-ordered queue of keyframes and
 * hands them out one by one. LoadData turns each record into an SReplayKeyframe, taking the time
 * off the front of its argument list. It then calls _LoadMatchData, which consumes a leading
 * MatchInfo frame to fill GameType, Extra, SceneID and NodeInfo. During playback PopKeyFrame hands
 * out frames whose time has been reached, and IsOver reports when the queue is empty. LoadData
 * must run before the other methods, since KeyFrames is null until then.
 */
using JCore;
using JCore.MiniJSON;
using MOBA;
using System.Collections.Generic;


    /// <summary>
    /// 回放檔資訊
    /// </summary>
    public class CReplayViewerInfo
    {

        /// <summary>
        /// 回放檔路徑
        /// </summary>
        public string LocalFilePath { get; set; }

        /// <summary>
        /// Scene
        /// </summary>
        public string SceneID { get; set; }

        /// <summary>
        /// 遊戲類型(演武堂,副本)
        /// </summary>
        public CReplayManager.EReplayGameType GameType { get; set; }

        /// <summary>
        /// 回放成功時將關卡資料填此變數務必確保是最新的資料。
        /// </summary>
        public JNodeInfo NodeInfo { get; set; }

        

        /// <summary>
        /// 額外的資訊
        /// </summary>
        public Dictionary<string, object> Extra { get; set; }

        /// <summary>
        /// 紀錄的關鍵影格
        /// </summary>
        public List<SReplayKeyframe> KeyFrames { get; set; }


        /// <summary>
        /// One recorded command: its time, header and arguments. The helpers parse an argument by
        /// index from its ToString form, so a boxed number and a numeric string read the same.
        /// Indexes count from after the time value, which LoadData removes.
        /// </summary>
        public struct SReplayKeyframe
        {
            public float Time;
            public CReplayManager.EReplayCommandHeader Header;
            public List<object> Args;

            #region Utility Members

            public bool isOutOfRange(int index)
            {
                // Same test as IsOutOfParams: true when index is past the last argument.
                return index >= Args.Count;
            }

            public byte GetAsByte(int index)
            {
                return byte.Parse(Args[index].ToString());
            }

            public int GetAsInt(int index)
            {
                return int.Parse(Args[index].ToString());
            }

            public uint GetAsUInt(int index)
            {
                return uint.Parse(Args[index].ToString());
            }
            public ushort GetAsUShort(int index)
            {
                return ushort.Parse(Args[index].ToString());
            }

            public float GetAsFloat(int index)
            {
                return float.Parse(Args[index].ToString());
            }

            public string GetAsString(int index)
            {
                return Args[index].ToString();
            }

            public EEntityType GetAsEntityType(int index)
            {
                return (EEntityType)byte.Parse(Args[index].ToString());
            }

            #endregion

            public bool IsOutOfParams(int index)
            {
                return index >= Args.Count;
            }
        }

        public bool LoadData()
        {

            // Default scene, kept when the match frame is absent or its node is not found.
            SceneID = "ArenaScene01";
            try
            {
                //讀取原始json檔
                var content = JFileHelper.ReadCompressTextFromFile(LocalFilePath);
                //init keyframes container.
                KeyFrames = new List<SReplayKeyframe>();

                //反解json並日後再處理其他動物
                var dirlist = Json.Deserialize(content) as List<object>;

                for (int i = 0; i < dirlist.Count; i++)
                {
                    var keyframeDic = dirlist[i] as Dictionary<string, object>;
                    SReplayKeyframe sReplayKeyframe = new SReplayKeyframe();
                    // MiniJSON yields integers as boxed long, so the value is unboxed to long
                    // before narrowing to int and then to the enum.
                    sReplayKeyframe.Header = (CReplayManager.EReplayCommandHeader)(int)(long)keyframeDic["h"];
                     sReplayKeyframe.Args = keyframeDic["d"] as List<object>;
                    //時間永遠都是第一筆
                    sReplayKeyframe.Time = float.Parse(sReplayKeyframe.Args[0].ToString());
                    sReplayKeyframe.Args.RemoveAt(0);
                    KeyFrames.Add(sReplayKeyframe);
                }
                _LoadMatchData();
            }
            catch (System.Exception)
            {
                // Any failure while reading or parsing, including an empty record list reaching
                // _LoadMatchData, makes LoadData return false; KeyFrames may then hold a partial
                // list.
                return false;
            }
            return true;
        }


        /// <summary>
        /// 載入比賽(關卡資料)
        /// </summary>
        private void _LoadMatchData()
        {
            // Reads the first frame without removing it, so a replay without a leading MatchInfo
            // frame keeps all its frames and leaves GameType, Extra and NodeInfo unset.
            var keyframe = KeyFrames[0];
            if(keyframe.Header !=  CReplayManager.EReplayCommandHeader.MatchInfo)
            {
                return;
            }
            KeyFrames.RemoveAt(0);
            // Arguments are read in fixed order: game type byte, node ID string, then a JSON
            // string that becomes Extra.
            int index = 0;
            //比賽類型(演武堂,副本)
            GameType = (CReplayManager.EReplayGameType)keyframe.GetAsByte(index++);
            //關卡ID
            var nodeID = keyframe.GetAsString(index++);
            //關卡Info
            var nodeInfoString = keyframe.GetAsString(index++);
            //額外資料
            Extra = Json.Deserialize(nodeInfoString) as Dictionary<string, object>;
            //搜尋關卡資料
            var nodeinfo = CDataManager.Instance.GetNodeInfo(int.Parse(nodeID));
            if (nodeinfo != null)
            {
                SceneID = nodeinfo.SceneID;
                NodeInfo = nodeinfo;
            }
        }

        /// <summary>
        /// 是否使用完了
        /// </summary>
        /// <returns></returns>
        public bool IsOver()
        {
            return KeyFrames.Count <= 0;
        }

        /// <summary>
        /// 取出指定時間(包含)以前的影格
        /// </summary>
        /// <param name="time"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        public bool PopKeyFrame(float time, out SReplayKeyframe output)
        {
            // Frames are consumed strictly in stored order, one per call, and only once their time
            // is at or before the given time. With frames at 0.5 and 1.2, PopKeyFrame(1.0) returns
            // the 0.5 frame, then returns false on later calls until time reaches 1.2.
            output = new SReplayKeyframe();
            if (KeyFrames == null || KeyFrames.Count <= 0)
                return false;
            
            var keyframe = KeyFrames[0];

            if (keyframe.Time > time)
                return false;

            output = keyframe;
            KeyFrames.RemoveAt(0);
            return true;
        }
    
}
