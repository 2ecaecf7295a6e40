/*
 * Records a match as a flat list of timestamped replay commands, and on stop writes them to a
 * compressed JSON file that can then be uploaded. Init allocates the command list, the snapshot
 * list and the command pool. Event hooks such as OnCreateEntity and OnPlayAnimation then append
 * commands through AddCmd, which prefixes each with the running time. Every entity created through
 * OnCreateEntity also gets a snapshot object, which UpdateReplayRecorder polls at a fixed interval
 * to record only the properties that changed. Stop passes SerialzieJson and ClearData to
 * JThread.DoJob. Once ClearData has nulled the lists, every hook does nothing, and the next
 * UpdateReplayRecorder call uploads the file or fires the completion callback.
 */
using System;
using System.IO;
using System.Collections.Generic;
using JCore;
using JCore.MiniJSON;
using JNetworkLayer;
using Lidgren.Network;
using MOBA;
using UnityEngine;

    public class CReplayManager : MonoBehaviour {

        /// <summary>
        /// Identifies each command's kind. The numeric value is written as the "h" field in JSON
        /// and as a byte in the stream and message formats, so reordering entries changes what
        /// existing replays mean.
        /// </summary>
        public enum EReplayCommandHeader {
            MatchInfo = 0,
            EntityCreate,
            EntityInfo,
            SpawnParticles,
            EntityAnimation,
            UnSpawnParticles,
            SpawnLineRender,
            UnSpawnLineRender,
            SpawnText,
            MatchStart,
            ApplyDamage,
            ApplyHeal,
            EntityDie,
            BattlePiece,
            StatusIconAdd,
            StatusIconRemove,
            EndMatch,
            CharacterDie,
        }

        /// <summary>
        /// Written as a single byte as the first payload argument of the MatchInfo command.
        /// </summary>
        public enum EReplayGameType {
            Campaign = 0,
            Crusade = 1,
            Assault = 2,
            GuildWar = 3,
            Multi = 4,
        }

        /// <summary>
        /// Tags that precede each changed value inside an EntityInfo command, so a reader can tell
        /// which values follow. ECharData is also multiplied by 1000 to build the per-attribute
        /// memory keys.
        /// </summary>
        public enum EReplayPropertiesKey {
            EActive = 0,
            EPosition = 1,
            E3DPosition = 2,
            ERotation = 3,
            E3DRotation = 4,
            EHP = 5,
            EFurry = 6,
            ECharData = 7,
            ETeam = 8,
        }
        /// <summary>
        /// Character attributes recorded under ECharData, in this order; the count is cast to a
        /// byte when written.
        /// </summary>
        private static MOBA.EEntityDataFields[] CRITICAL_CHARACTER_DATA = new MOBA.EEntityDataFields[] {
            MOBA.EEntityDataFields.HP,
            MOBA.EEntityDataFields.MovementSpeed,
        };
        
        /// <summary>
        /// Set in Awake under the temporary cache folder. Init deletes it, Stop serializes into it,
        /// and the upload step reads it back as base64.
        /// </summary>
        private String m_TmpPath;
        /// <summary>
        /// Null before Init and after ClearData; every hook and AddCmd test this for null to decide
        /// whether recording is active.
        /// </summary>
        private List<RCommand> m_ReplayData;
        /// <summary>
        /// Null at the same times as m_ReplayData; UpdateReplayRecorder stops polling when it is
        /// null.
        /// </summary>
        private List<EntityInfoSnapshot> m_SnapshotDB;
        /// <summary>
        /// Sum of every dt passed to UpdateReplayRecorder since Init; AddCmd stamps it as each
        /// command's first argument.
        /// </summary>
        private float m_TotalTime = 0f;
        /// <summary>
        /// Value of m_TotalTime at the last snapshot poll.
        /// </summary>
        private float m_LastFullUpdate = 0f;
        private bool m_ShouldUpload = false;
        /// <summary>
        /// Holds the name given to Stop, and is replaced by the server's response data after a
        /// successful upload.
        /// </summary>
        private String m_ReplayUploadName = string.Empty;
        /// <summary>
        /// Set by ClearData and consumed by the next UpdateReplayRecorder call, so the upload and
        /// the callback start from that call rather than from the serialization job.
        /// </summary>
        private bool m_WillRaiseEvent = false;
        private Action<string> OnReplaySaveComplete;

        #region Define for replay compress
        /// <summary>
        /// Minimum recorded seconds between snapshot polls; with 0.1, at most one poll per tenth of
        /// a second of accumulated time.
        /// </summary>
        internal static float INFO_SNAPSHOT_INTERVAL = 0.1f;
        #endregion

        /// <summary>
        /// Remembers the last recorded value of each property for one entity, so that later polls
        /// emit only the values that changed. The base update methods are empty, so an entity
        /// tracked with this base type records nothing.
        /// </summary>
        private class EntityInfoSnapshot {
            /// <summary>
            /// Keys are EReplayPropertiesKey values, or ECharData*1000 plus an attribute code;
            /// values are the boxed last-written values.
            /// </summary>
            protected Dictionary<int, System.Object> mMemories;
            public EntityInfoSnapshot(CEntity entity) {
                Entity = entity;
                mMemories = new Dictionary<int, System.Object>();
            }
            public CEntity Entity { get; private set; }

            public virtual void UpdateInfo(CReplayManager mgr) { }
            public virtual void FirstUpdateInfo(CReplayManager mgr) { }
            
            /// <summary>
            /// Returns true when the key was never stored; otherwise it compares the GetHashCode of
            /// the stored boxed value with that of the new one.
            /// </summary>
            protected bool ShouldUpdate(int key, System.Object val) {
                if (mMemories.ContainsKey(key)) {
                    return mMemories[key].GetHashCode() != val.GetHashCode();
                }
                return true;
            }

            /// <summary>
            /// Records only x and z, so a change emits the key followed by two floats.
            /// </summary>
            protected virtual void UpdatePossition(ref RCommand cmd) {
                int key = (int)EReplayPropertiesKey.EPosition;
                Vector3 val = Entity.GetPosition();
                if (!ShouldUpdate(key, val)) {
                    return;
                }
                cmd.Args.Add(key);
                cmd.Args.Add(val.x);
                cmd.Args.Add(val.z);
                mMemories[key] = val;
            }

            /// <summary>
            /// Truncates the yaw to whole degrees before comparing, e.g. 45.9 becomes 45, so a turn
            /// that stays within the same degree emits nothing.
            /// </summary>
            protected virtual void UpdateRotation(ref RCommand cmd) {
                int key = (int)EReplayPropertiesKey.ERotation;
                Quaternion val = Entity.GetRotation();
                int r = (int)val.eulerAngles.y;
                if (!ShouldUpdate(key, r)) {
                    return;
                }
                cmd.Args.Add(key);
                cmd.Args.Add(r);
                mMemories[key] = r;
            }

            /// <summary>
            /// Has no ShouldUpdate check. Whenever the GameObject exists, the key and a 1/0 byte
            /// are appended on every call, so a snapshot with a GameObject always produces a
            /// non-empty EntityInfo command.
            /// </summary>
            protected void UpdateActive(ref RCommand cmd) {
                int key = (int)EReplayPropertiesKey.EActive;
                if (Entity.UnityGameObject == null) {
                    return;
                }
                byte val = (byte)((Entity.UnityGameObject.activeSelf) ? 1 : 0);
                cmd.Args.Add(key);
                cmd.Args.Add(val);
                mMemories[key] = val;
            }

            /// <summary>
            /// The team is stored and written as a byte.
            /// </summary>
            protected void UpdateTeam(ref RCommand cmd) {
                int key = (int)EReplayPropertiesKey.ETeam;
                byte val = (byte)Entity.GetTeam();
                if (!ShouldUpdate(key, val)) {
                    return;
                }
                cmd.Args.Add(key);
                cmd.Args.Add(val);
                mMemories[key] = val;
            }
        }

        /// <summary>
        /// Tracks a character's active flag, 2D position, yaw, HP, fury, critical attributes and
        /// team, appended in that fixed order after the UDID.
        /// </summary>
        private class CharacterInfoSnapshot : EntityInfoSnapshot {
            public CharacterInfoSnapshot(CEntity entity) : base(entity) { }
            public CCharacter Character { get { return Entity as CCharacter; } }

            /// <summary>
            /// Runs the same property sequence as UpdateInfo, but always adds the command, even
            /// when nothing changed.
            /// </summary>
            public override void FirstUpdateInfo(CReplayManager mgr) {
                RCommand cmd = RCommand.Create(EReplayCommandHeader.EntityInfo);
                cmd.Args.Add(Entity.UDID);

                UpdateActive(ref cmd);
                UpdatePossition(ref cmd);
                UpdateRotation(ref cmd);
                UpdateHP(ref cmd);
                UpdateFurry(ref cmd);
                UpdateCharacterData(ref cmd);
                UpdateTeam(ref cmd);

                mgr.AddCmd(cmd);
            }

            /// <summary>
            /// Builds a single EntityInfo command holding only the changed properties. When only
            /// the UDID is present, the command is returned to RCommand instead of being recorded.
            /// </summary>
            public override void UpdateInfo(CReplayManager mgr) {
                RCommand cmd = RCommand.Create(EReplayCommandHeader.EntityInfo);
                cmd.Args.Add(Entity.UDID);
                // The count after the UDID is the baseline for deciding whether any property was
                // appended.
                int oldCount = cmd.Args.Count;

                UpdateActive(ref cmd);
                UpdatePossition(ref cmd);
                UpdateRotation(ref cmd);
                UpdateHP(ref cmd);
                UpdateFurry(ref cmd);
                UpdateCharacterData(ref cmd);
                UpdateTeam(ref cmd);

                if (oldCount == cmd.Args.Count) {
                    RCommand.Return(cmd);
                    return;
                }

                mgr.AddCmd(cmd);
            }

            protected void UpdateHP(ref RCommand cmd) {
                int key = (int)EReplayPropertiesKey.EHP;
                int val = Character.GetHealth();
                if (!ShouldUpdate(key, val)) {
                    return;
                }
                cmd.Args.Add(key);
                cmd.Args.Add(val);
                mMemories[key] = val;
            }

            protected void UpdateFurry(ref RCommand cmd) {
                int key = (int)EReplayPropertiesKey.EFurry;
                float val = Character.GetFury();
                if (!ShouldUpdate(key, val)) {
                    return;
                }
                cmd.Args.Add(key);
                cmd.Args.Add(val);
                mMemories[key] = val;
            }

            /// <summary>
            /// Appends ECharData, then a count byte, then one (attribute byte, float value) pair
            /// per changed attribute. For example, if only HP changed this becomes [7, 1, HP code,
            /// value]. The count is unknown until the loop ends, so it is inserted afterwards at
            /// offsetIndex.
            /// </summary>
            protected void UpdateCharacterData(ref RCommand cmd) {
                int key = (int)EReplayPropertiesKey.ECharData;
                byte charDataCount = (byte)CRITICAL_CHARACTER_DATA.Length;
                CCharacterData data = Character.GetCharacterData();
                cmd.Args.Add(key);
                int offsetIndex = cmd.Args.Count;
                int availableData = 0;
                for (int i = 0; i < charDataCount; ++i) {
                    var obj = data.GetAttribute(CRITICAL_CHARACTER_DATA[i]);
                    // A missing attribute is skipped; it neither counts nor is remembered.
                    if (obj == null) {
                        continue;
                    }
                    float val = obj.CurrentValue;
                    // Multiplying by 1000 keeps these memory keys, e.g. 7000 plus the code, apart
                    // from the 0–8 property keys.
                    int dataKey = key*1000 + (byte)CRITICAL_CHARACTER_DATA[i];
                    if (!ShouldUpdate(dataKey, val)) {
                        continue;
                    }
                    cmd.Args.Add((byte)CRITICAL_CHARACTER_DATA[i]);
                    cmd.Args.Add(val);
                    mMemories[dataKey] = val;
                    availableData++;
                }
                // With no changed attributes, the ECharData key added before the loop is removed,
                // so nothing for this property remains.
                if (availableData == 0) {
                    cmd.Args.RemoveAt(offsetIndex-1);
                } else {
                    cmd.Args.Insert(offsetIndex, (byte)availableData);
                }
            }
        }

        /// <summary>
        /// Tracks a projectile's active flag and full transform position and rotation, read from
        /// its GameObject; HP and team are not recorded.
        /// </summary>
        private class ProjectileInfoSnapshot : EntityInfoSnapshot {
            public ProjectileInfoSnapshot(CEntity entity) : base(entity) { }
            public CProjectile Character { get { return Entity as CProjectile; } }

            public override void FirstUpdateInfo(CReplayManager mgr) {
                RCommand cmd = RCommand.Create(EReplayCommandHeader.EntityInfo);
                cmd.Args.Add(Entity.UDID);

                UpdateActive(ref cmd);
                UpdatePossition(ref cmd);
                UpdateRotation(ref cmd);

                mgr.AddCmd(cmd);
            }

            public override void UpdateInfo(CReplayManager mgr) {
                RCommand cmd = RCommand.Create(EReplayCommandHeader.EntityInfo);
                cmd.Args.Add(Entity.UDID);
                int oldCount = cmd.Args.Count;

                UpdateActive(ref cmd);
                UpdatePossition(ref cmd);
                UpdateRotation(ref cmd);

                if (oldCount == cmd.Args.Count) {
                    RCommand.Return(cmd);
                    return;
                }

                mgr.AddCmd(cmd);
            }

            /// <summary>
            /// Writes all three coordinates under E3DPosition, unlike the base version, which
            /// writes x and z under EPosition.
            /// </summary>
            protected override void UpdatePossition(ref RCommand cmd) {
                int key = (int)EReplayPropertiesKey.E3DPosition;
                Vector3 val = Entity.UnityGameObject.transform.position;
                if (!ShouldUpdate(key, val)) {
                    return;
                }
                cmd.Args.Add(key);
                cmd.Args.Add(val.x);
                cmd.Args.Add(val.y);
                cmd.Args.Add(val.z);
                mMemories[key] = val;
            }

            /// <summary>
            /// Writes the raw quaternion as four floats, x, y, z, w, under E3DRotation, compared
            /// through the Quaternion hash code.
            /// </summary>
            protected override void UpdateRotation(ref RCommand cmd) {
                int key = (int)EReplayPropertiesKey.E3DRotation;
                Quaternion val = Entity.UnityGameObject.transform.rotation;
                if (!ShouldUpdate(key, val)) {
                    return;
                }
                cmd.Args.Add(key);
                cmd.Args.Add(val.x);
                cmd.Args.Add(val.y);
                cmd.Args.Add(val.z);
                cmd.Args.Add(val.w);
                mMemories[key] = val;
            }
        }

        /// <summary>
        /// Adds only a typed accessor and inherits the empty update methods.
        /// </summary>
        private class SkillInfoSnapshot : EntityInfoSnapshot {
            public SkillInfoSnapshot(CEntity entity) : base(entity) { }
            public CSkill Character { get { return Entity as CSkill; } }


        }

        /// <summary>
        /// Records only the team of an input entity; FirstUpdateInfo is the empty base version.
        /// </summary>
        private class InputInfoSnapshot : EntityInfoSnapshot {
            public InputInfoSnapshot(CEntity entity) : base(entity) { }
            public CInput Input { get { return Entity as CInput; } }

            public override void UpdateInfo(CReplayManager mgr) {
                RCommand cmd = RCommand.Create(EReplayCommandHeader.EntityInfo);
                cmd.Args.Add(Entity.UDID);
                int oldCount = cmd.Args.Count;

                UpdateTeam(ref cmd);

                if (oldCount == cmd.Args.Count) {
                    RCommand.Return(cmd);
                    return;
                }

                mgr.AddCmd(cmd);
            }
        }

        /// <summary>
        /// One replay event: a header plus an ordered list of boxed primitive arguments. The
        /// runtime type of each argument decides how it is encoded.
        /// </summary>
        public class RCommand {
            public EReplayCommandHeader Header;
            public List<System.Object> Args;
            public bool Ready { get; private set; }

            /// <summary>
            /// Created Ready with room for ten arguments.
            /// </summary>
            public RCommand(EReplayCommandHeader header) {
                Header = header;
                Args = new List<object>(10);
                Ready = true;
            }

            /// <summary>
            /// Fixed array built once by InitPool; s_PoolIndex is where Create starts scanning for
            /// a Ready slot.
            /// </summary>
            private static RCommand[] s_RCommandPool = null;
            private static int s_PoolIndex;
            
            #region CODE FOR LOCAL REPLAY
            /// <summary>
            /// Writes the header and the argument count as bytes, then the raw values without type
            /// tags, so a reader must know each header's argument layout.
            /// </summary>
            public void WriteToStream(BinaryWriter writer) {
                writer.Write((byte)Header);
                writer.Write((byte)Args.Count);
                for (int i = 0; i < Args.Count; ++i) {
                    WriteData(writer, Args[i]);
                }
            }

            /// <summary>
            /// Handles byte, short, ushort, int, uint, float and string, the last with
            /// BinaryWriter's length prefix; a value of any other type writes nothing.
            /// </summary>
            private void WriteData(BinaryWriter writer, System.Object value) {
                Type t = value.GetType();
                if (t == typeof(byte)) {
                    writer.Write((byte)value);
                } else if (t == typeof(short)) {
                    writer.Write((short)value);
                } else if (t == typeof(ushort)) {
                    writer.Write((ushort)value);
                } else if (t == typeof(int)) {
                    writer.Write((int)value);
                } else if (t == typeof(uint)) {
                    writer.Write((uint)value);
                } else if (t == typeof(float)) {
                    writer.Write((float)value);
                } else if (t == typeof(string)) {
                    writer.Write((string)value);
                }
            }
            #endregion

            #region CODE FOR SERVER REPLAY
            /// <summary>
            /// Same layout as WriteToStream, except that each value is preceded by a type code so
            /// that ReadFromMessage can decode it without knowing the layout.
            /// </summary>
            public void WriteToMessage(NetOutgoingMessage writer) {
                writer.Write((byte)Header);
                writer.Write((byte)Args.Count);
                for (int i = 0; i < Args.Count; ++i) {
                    WriteData(writer, Args[i]);
                }
            }

            private void WriteData(NetOutgoingMessage writer, System.Object value) {
                Type t = value.GetType();
                // The type code is written before the branch check, so a type with no branch below
                // writes a code and no payload.
                writer.Write(JObjectState._MappingTypeCode(t));
                if (t == typeof(byte)) {
                    writer.Write((byte)value);
                } else if (t == typeof(short)) {
                    writer.Write((short)value);
                } else if (t == typeof(ushort)) {
                    writer.Write((ushort)value);
                } else if (t == typeof(int)) {
                    writer.Write((int)value);
                } else if (t == typeof(uint)) {
                    writer.Write((uint)value);
                } else if (t == typeof(float)) {
                    writer.Write((float)value);
                } else if (t == typeof(string)) {
                    writer.Write((string)value);
                }
            }

            /// <summary>
            /// Appends the decoded values to the existing Args without clearing it, reading a type
            /// byte before each value and decoding through JObjectState._Read.
            /// </summary>
            public void ReadFromMessage(NetIncomingMessage reader) {
                Header = (EReplayCommandHeader)reader.ReadByte();
                byte count = reader.ReadByte();
                for (int i = 0; i < count; i++) {
                    JObjectStateDataType type = (JObjectStateDataType)reader.ReadByte();
                    System.Object value = JObjectState._Read(reader, type, null);
                    Args.Add(value);
                }
            }
            #endregion

            /// <summary>
            /// The array is created only on the first call. Each call resets the scan index to 0,
            /// fills any empty slot of the first size entries and marks those slots Ready.
            /// </summary>
            public static void InitPool(int size) {
                if (s_RCommandPool == null) {
                    s_RCommandPool = new RCommand[size];
                }
                s_PoolIndex = 0;
                for (int i = 0; i < size; i++) {
                    if (s_RCommandPool[i] == null) {
                        s_RCommandPool[i] = new RCommand(EReplayCommandHeader.EntityInfo);
                    }
                    s_RCommandPool[i].Ready = true;
                }
            }

            /// <summary>
            /// Without a pool, this returns a new command. Otherwise it takes the first Ready slot
            /// at or after s_PoolIndex, marks it not Ready, clears its arguments, sets the header
            /// and moves the index past it. For example, after InitPool(50000) the first call takes
            /// slot 0 and the index becomes 1. Once the scan reaches the end of the array, every
            /// call allocates a new command.
            /// </summary>
            public static RCommand Create(EReplayCommandHeader header) {
                if (s_RCommandPool == null) {
                    return new RCommand(header);
                }
                for (int i = s_PoolIndex; i < s_RCommandPool.Length; i++) {
                    if (s_RCommandPool[i].Ready) {
                        s_RCommandPool[i].Ready = false;
                        s_RCommandPool[i].Args.Clear();
                        s_RCommandPool[i].Header = header;
                        s_PoolIndex = i + 1;
                        return s_RCommandPool[i];
                    }
                }
                return new RCommand(header);
            }

            public static void Return(RCommand cmd) {
                cmd.Ready = false;
            }
        }

        /// <summary>
        /// Lazily creates a GameObject named "ReplayManager" carrying this component. Awake also
        /// assigns the instance, so a manager placed in a scene becomes the instance when it wakes.
        /// </summary>
        private static CReplayManager m_pInstance = null;
        private static System.Object m_pSingletonLock = new object();
        public static CReplayManager Instance {
            get {
                lock (m_pSingletonLock) {
                    if (m_pInstance == null) {
                        GameObject container = new GameObject();
                        container.name = "ReplayManager";
                        m_pInstance = container.AddComponent<CReplayManager>();
                    }
                    return m_pInstance;
                }
            }
        }

        /// <summary>
        /// Sets the temporary file path and keeps the object across scene loads.
        /// </summary>
        void Awake() {
            m_pInstance = this;
            m_TmpPath = Application.temporaryCachePath + "/tmp.txt";
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Must run before anything is recorded, since all hooks do nothing while m_ReplayData is
        /// null. It resets the clocks, deletes any previous temporary file and prepares a pool of
        /// 50000 commands.
        /// </summary>
        internal void Init() {
            m_ReplayData = new List<RCommand>(500);
            m_SnapshotDB = new List<EntityInfoSnapshot>(50);
            m_TotalTime = 0f;
            m_LastFullUpdate = 0f;
            m_ReplayUploadName = string.Empty;
            String tmpPath = m_TmpPath;
            if (File.Exists(tmpPath)) {
                File.Delete(tmpPath);
            }
            RCommand.InitPool(50000);
        }

        public List<RCommand> GetReplayData() {
            return m_ReplayData;
        }

        /// <summary>
        /// Throws when an upload is requested without a name. m_ShouldUpload and the name are set
        /// before that check. The path is copied to a local before it is captured by the lambda
        /// handed to JThread.DoJob together with ClearData.
        /// </summary>
        internal void Stop(bool shouldUpload = false, String uploadReplayName = "", Action<String> onComplete = null) {
            String localPath = m_TmpPath;
            m_ShouldUpload = shouldUpload;
            m_ReplayUploadName = uploadReplayName;
            if (uploadReplayName == string.Empty && m_ShouldUpload) {
                throw new Exception("Upload file name is null");
            }
            OnReplaySaveComplete = onComplete;
            JThread.DoJob(() => {
                SerialzieJson(localPath);
            }, ClearData);
        }

        /// <summary>
        /// Nulling both lists makes the hooks, AddCmd and the snapshot poll do nothing until Init
        /// runs again. The flag lets the next UpdateReplayRecorder call take over the upload or the
        /// callback.
        /// </summary>
        private void ClearData() {
            m_ReplayData.Clear();
            m_ReplayData = null;
            m_SnapshotDB.Clear();
            m_SnapshotDB = null;
            m_WillRaiseEvent = true;
        }

        /// <summary>
        /// Turns each command into a map {"h": header as int, "d": argument list} and writes the
        /// whole list as compressed JSON text. Each list already starts with its timestamp from
        /// AddCmd.
        /// </summary>
        private void SerialzieJson(string path) {
            List<System.Object> data = new List<System.Object>();
            for (int i = 0; i < m_ReplayData.Count; i++) {
                Dictionary<String, System.Object> contructureData = new Dictionary<String, System.Object>();
                contructureData["h"] = (int)m_ReplayData[i].Header;
                contructureData["d"] = m_ReplayData[i].Args;
                data.Add(contructureData);
            }
            JLog.Log(JLogLevel.eDEBUG, "[CReplayManager] Record: " + path);
            JFileHelper.WriteCompressTextToFile(path, Json.Serialize(data));
        }

        #region Local replay code
        /// <summary>
        /// Writes the command count as one byte, followed by each command in WriteToStream format.
        /// </summary>
        private void SerializeBinary(string path) {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            BinaryWriter writer = new BinaryWriter(fs);
            writer.Write((byte)m_ReplayData.Count);
            for (int i = 0; i < m_ReplayData.Count; ++i) {
                m_ReplayData[i].WriteToStream(writer);
            }
            fs.Close();
        }
        #endregion

        internal void Record() {
            
        }

        /// <summary>
        /// Handles a pending save completion first, then polls every snapshot once the interval has
        /// passed. For example, with dt 0.033 the totals 0.033, 0.066 and 0.099 are skipped, and
        /// 0.132 polls and becomes m_LastFullUpdate.
        /// </summary>
        internal void UpdateReplayRecorder(float dt) {
            if (m_WillRaiseEvent) { 
                m_WillRaiseEvent = false;
                if (!m_ShouldUpload) {
                    RaiseEvent();
                } else {
                    // When the file cannot be read as base64, the callback fires with the
                    // requested name instead of a server key.
                    String data = JFileHelper.ReadFileAsBase64(m_TmpPath);
                    if (data == null) {
                        RaiseEvent();
                    } else {
                        JLog.Log(JLogLevel.eDEBUG, "[CReplayManager] Begin Upload: " + m_ReplayUploadName);
                        JServerManager.Instance.ArenaReplayManager.UploadReplay(m_ReplayUploadName, data, OnUploadComplete);
                    }
                }
            }
            if (m_SnapshotDB == null) {
                return;
            }
            m_TotalTime += dt;
            if (m_TotalTime - m_LastFullUpdate < INFO_SNAPSHOT_INTERVAL) {
                return;
            }
            // Storing the current time rather than the last time plus the interval drops any
            // leftover, so the next poll is a full interval after this one.
            m_LastFullUpdate = m_TotalTime;

            for (int i = 0; i < m_SnapshotDB.Count; ++i) {
                m_SnapshotDB[i].UpdateInfo(this);
            }
        }

        /// <summary>
        /// Only a successful response replaces the name with the server's response data; in every
        /// case the callback fires once.
        /// </summary>
        private void OnUploadComplete(JClientV2.JResponse response) {
            if (response != null && response.IsSuccess()) {
                JLog.Log(JLogLevel.eDEBUG, "[CReplayManager] End Upload: " + response.IsSuccess());
                m_ReplayUploadName = response.Data.ToString();
            }
            RaiseEvent();
        }

        /// <summary>
        /// The callback is cleared after firing, so each Stop produces at most one notification.
        /// </summary>
        private void RaiseEvent() {
            if (OnReplaySaveComplete != null) {
                OnReplaySaveComplete(m_ReplayUploadName);
            }
            OnReplaySaveComplete = null;
        }

        internal string GetLastReplayUploadKey() {
            return m_ReplayUploadName;
        }

        /// <summary>
        /// Records the creation arguments in parameter order, with isBoss as a 1/0 byte, then
        /// registers a snapshot so that later polls track the entity.
        /// </summary>
        internal void OnCreateEntity(CEntity entity, int entityType, string id, string extraData, ushort index, 
            string modelID, bool isBoss = false, string extra = "") {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.EntityCreate);
            cmd.Args.Add(entityType);
            cmd.Args.Add(id);
            cmd.Args.Add(extraData);
            cmd.Args.Add(index);
            cmd.Args.Add(modelID);
            cmd.Args.Add((byte)(isBoss?1:0));
            cmd.Args.Add(extra);
            AddCmd(cmd);
            UpdateSnapshotDB(entity);
        }

        internal void OnPlayAnimation(CEntity entity, int animIndex, float speed) {
            if (m_ReplayData == null || entity == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.EntityAnimation);
            cmd.Args.Add(entity.UDID);
            cmd.Args.Add(animIndex);
            cmd.Args.Add(speed);
            AddCmd(cmd);
        }

        /// <summary>
        /// Tag byte 1 marks a particle attached to an entity, followed by that entity's UDID; the
        /// overload below uses tag 2 for a world position.
        /// </summary>
        internal void OnSpawnParticles(CEntity entity, string id, int idProfile, uint udid) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.SpawnParticles);
            cmd.Args.Add((byte)1);
            cmd.Args.Add(entity.UDID);
            cmd.Args.Add(id);
            cmd.Args.Add(idProfile);
            cmd.Args.Add(udid);
            AddCmd(cmd);
        }

        /// <summary>
        /// Tag 2 is followed by the position as three floats, then the same id, profile and udid as
        /// the entity form.
        /// </summary>
        internal void OnSpawnParticles(Vector3 pos, string id, int idProfile, uint udid) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.SpawnParticles);
            cmd.Args.Add((byte)2);
            cmd.Args.Add(pos.x);
            cmd.Args.Add(pos.y);
            cmd.Args.Add(pos.z);
            cmd.Args.Add(id);
            cmd.Args.Add(idProfile);
            cmd.Args.Add(udid);
            AddCmd(cmd);
        }

        internal void OnParticleUnspawn(byte funcPrototype, ushort udid, int type) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.UnSpawnParticles);
            cmd.Args.Add(funcPrototype);
            cmd.Args.Add(udid);
            cmd.Args.Add(type);
            AddCmd(cmd);
        }

        internal void OnCharacterDie(ushort udid) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.CharacterDie);
            cmd.Args.Add(udid);
            AddCmd(cmd);
        }

        /// <summary>
        /// Arguments follow the parameter order: source UDID and dummy, target UDID and dummy, id,
        /// time, then pudid.
        /// </summary>
        internal void OnSpawnLineRendererDummyToDummy(ushort meUDID, byte meDummy, ushort targetUDID, byte targetDummy, 
            string id, float time, ushort pudid) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.SpawnLineRender);
            cmd.Args.Add(meUDID);
            cmd.Args.Add(meDummy);
            cmd.Args.Add(targetUDID);
            cmd.Args.Add(targetDummy);
            cmd.Args.Add(id);
            cmd.Args.Add(time);
            cmd.Args.Add(pudid);
            AddCmd(cmd);
        }

        /// <summary>
        /// The id is written before pudid, the reverse of the parameter order.
        /// </summary>
        internal void OnLineRendererUnspawn(ushort pudid, string id) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.UnSpawnLineRender);
            cmd.Args.Add(id);
            cmd.Args.Add(pudid);
            AddCmd(cmd);
        }

        /// <summary>
        /// The color becomes the string "r.g.b" of truncated bytes; for example (1, 0.5, 0) gives
        /// "255.127.0". The size is also cast to a byte.
        /// </summary>
        internal void OnSpawnText(ushort charUDID, string id, string value, Color color, int size, string anim, 
            string font) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.SpawnText);
            cmd.Args.Add(charUDID);
            cmd.Args.Add(id);
            cmd.Args.Add(value);
            cmd.Args.Add(string.Format("{0}.{1}.{2}", (byte)(color.r*255), (byte)(color.g*255), (byte)(color.b*255)));
            cmd.Args.Add((byte)(size));
            cmd.Args.Add(anim);
            cmd.Args.Add(font);
            
            AddCmd(cmd);
        }

        internal void OnStatusIconAdd(ushort charUDID, ushort propID) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.StatusIconAdd);
            cmd.Args.Add(charUDID);
            cmd.Args.Add(propID);
            AddCmd(cmd);
        }

        internal void OnStatusRemove(ushort charUDID, ushort propID) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.StatusIconRemove);
            cmd.Args.Add(charUDID);
            cmd.Args.Add(propID);
            AddCmd(cmd);
        }

        internal void OnMatchInfo(EReplayGameType gameType, string nodeID, string extraInfo) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.MatchInfo);
            cmd.Args.Add((byte)((int)gameType));
            cmd.Args.Add(nodeID);
            cmd.Args.Add(extraInfo);
            AddCmd(cmd);
        }

        /// <summary>
        /// Has no arguments; AddCmd exempts this header from its empty-command check.
        /// </summary>
        internal void OnMatchStart() {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.MatchStart);
            AddCmd(cmd);
        }

        internal void OnBattlePiece(int index) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.BattlePiece);
            cmd.Args.Add((byte)index);
            AddCmd(cmd);
        }

        internal void OnEndMatch(byte isTeamAWin) {
            if (m_ReplayData == null) {
                return;
            }
            RCommand cmd = RCommand.Create(EReplayCommandHeader.EndMatch);
            cmd.Args.Add(isTeamAWin);
            AddCmd(cmd);
        }

        /// <summary>
        /// Drops commands with no arguments unless they are MatchStart, then inserts m_TotalTime as
        /// a float at index 0. For example, [udid, 0, 1] at time 2.5 is stored as [2.5, udid, 0,
        /// 1].
        /// </summary>
        internal void AddCmd(RCommand cmd) {
            if (m_ReplayData == null) {
                return;
            }
            if (cmd.Args.Count == 0 && cmd.Header != EReplayCommandHeader.MatchStart) {
                return;
            }
            cmd.Args.Insert(0, m_TotalTime);
            m_ReplayData.Add(cmd);
        }

        /// <summary>
        /// Chooses a snapshot class by entity type. Other types get no snapshot, and the list is
        /// not checked for an entry that already exists for the entity.
        /// </summary>
        internal void UpdateSnapshotDB(CEntity entity) {
            switch (entity.Type) {
            case EEntityType.Character:
                m_SnapshotDB.Add(new CharacterInfoSnapshot(entity));
                break;
            case EEntityType.Projectile:
                m_SnapshotDB.Add(new ProjectileInfoSnapshot(entity));
                break;
            case EEntityType.Skill:
                m_SnapshotDB.Add(new EntityInfoSnapshot(entity));
                break;
            case EEntityType.UserInput:
                m_SnapshotDB.Add(new InputInfoSnapshot(entity));
                break;
            }
        }

        /// <summary>
        /// Records the entity's changed properties immediately, outside the polling interval; this
        /// does nothing if the entity has no snapshot.
        /// </summary>
        internal void ForceUpdateEntityInfo(CEntity entity) {
            EntityInfoSnapshot reference = FindEntitySnapshot(entity);
            if (reference != null) {
                reference.UpdateInfo(this);
            }
        }

        /// <summary>
        /// Linear search by UDID that returns the first match, or null when not recording.
        /// </summary>
        private EntityInfoSnapshot FindEntitySnapshot(CEntity entity) {
            if (m_SnapshotDB == null) {
                return null;
            }
            for (int i = 0; i < m_SnapshotDB.Count; ++i) {
                if (m_SnapshotDB[i].Entity.UDID == entity.UDID) {
                    return m_SnapshotDB[i];
                }
            }
            return null;
        }

    }
