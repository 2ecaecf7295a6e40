/*
 * Tracks an ordered set of properties and collections for one networked object and writes their
 * changes into Lidgren messages. A delta starts with a byte count. Then, for each flagged
 * property, come its byte position in m_Data and its value. Last comes one boolean per collection
 * telling whether that collection's data follows. Because positions are the wire identifiers,
 * sender and receiver must register the same properties, of the same types, in the same order.
 * Serialize clears the flags it sends, IsStateChange with a confirm-turn counter decides whether
 * to keep sending after changes stop, and the replay helpers read each property's revision
 * history.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Lidgren.Network;
using JCore;

namespace JNetworkLayer {
    public class JObjectState {
        /// <summary>
        /// MaxConfirmTurn starts at 5, and m_SimulateTimeIndex at 255. With fewer than 256
        /// properties, no registered index reaches 255 until UpdateSimulateTimeIndex finds a name.
        /// </summary>
        public JObjectState() {
            MaxConfirmTurn = 5;
            m_SimulateTimeIndex = 255;
            m_Data = new List<JSerializeProperties>();
            m_CollectionList = new List<JCollectionBase>();
        }

        #region Property
        public byte MaxConfirmTurn {
            get;
            set;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Find Property with name
        /// </summary>
        public JSerializeProperties FindProperty(string name) {
            // Linear search by Name; when names repeat, the earliest registered property wins.
            for ( int index = 0; index < m_Data.Count; ++index ) {
                if ( m_Data[ index ].Name == name ) {
                    return m_Data[ index ];
                }
            }
            return null;
        }

        /// <summary>
        /// Find Collection with name
        /// </summary>
        public JCollectionBase FindCollection(string name) {
            for ( int index = 0; index < m_CollectionList.Count; ++index ) {
                if ( m_CollectionList[ index ].Name == name ) {
                    return m_CollectionList[ index ];
                }
            }
            return null;
        }

        /// <summary>
        /// Register Collection to track
        /// </summary>
        public void Register(JCollectionBase collection) {
            // Collections are added without a type check, and their order fixes the order of their
            // flags in every message.
            m_CollectionList.Add(collection);
        }

        /// <summary>
        /// Register Property to track
        /// </summary>
        public void Register(JSerializeProperties value) {
            // Only types that _Write and _Read can handle are accepted. The new property takes the
            // next index, which becomes its identifier on the wire.
            if ( !_IsSupportedType( value.GetObjectType() ) ) {
                throw new Exception("[JObjectState]Unsupport Type");
            }
            m_Data.Add( value );
        }

        /// <summary>
        /// UnRegister Collection from track
        /// </summary>
        public void UnRegister(JCollectionBase collection) {
            m_CollectionList.Remove(collection);
        }

        /// <summary>
        /// UnRegister Property from track
        /// </summary>
        public void UnRegister(JSerializeProperties value)
        {
            // Removing a property shifts every later index down, so both ends must unregister the
            // same property to keep their indices aligned.
            m_Data.Remove( value );
        }
        /// <summary>
        /// Remove all property objects.
        /// </summary>
        public void Clear() {
            // Only properties are removed; registered collections stay.
            m_Data.Clear();
        }

        /// <summary>
        /// Return true is value is changed since last serialize
        /// </summary>
        public bool IsStateChange() {
            // Any property or collection flag counts as a change and resets m_ConfirmTurnCount to
            // 0. Without a change, it still returns true until Serialize has raised the counter to
            // MaxConfirmTurn - 1. With the default of 5, if each true is followed by a Serialize,
            // the send carrying the change makes the counter 1. Three more unchanged sends raise
            // it to 4, and then this returns false.
            bool change = false;
            for ( int i = 0; i < m_Data.Count; i++ ) {
                if ( m_Data[ i ].HasChange == true ) {
                    change = true;
                    break;
                }
            }

            for ( int i = 0; i < m_CollectionList.Count; i++ ) {
                if ( m_CollectionList[ i ].HasChange == true ) {
                    change = true;
                    break;
                }
            }

            if ( !change ) {
                if ( m_ConfirmTurnCount >= MaxConfirmTurn - 1 ) {
                    return false;
                }
                else {
                    return true;
                }
            }
            else {
                m_ConfirmTurnCount = 0;
                return change;
            }
        }

        /// <summary>
        /// A flag precedes each collection's data, so the reader knows whether data follows;
        /// _DeserializeCollection reads the same flag.
        /// </summary>
        protected void _SerializeCollection(NetOutgoingMessage msg, JCollectionBase collection) {
            if ( collection.HasChange ) {
                msg.Write( true );
                collection.Serialize( msg );
            }
            else 
            {
                msg.Write( false );
            }
        }

        protected void _DeserializeCollection(NetIncomingMessage msg, JCollectionBase collection, bool isApplyValue = true) {
            // Reads the flag written by _SerializeCollection and calls the collection, passing
            // isApplyValue on, only when the flag is set.
            bool hasChange = msg.ReadBoolean();
            if ( hasChange ) {
                collection.Deserialize( msg, isApplyValue );
            }
        }

        /// <summary>
        /// Builds a comma-led list of changed names, for example ",a,b", which is empty when
        /// nothing is flagged.
        /// </summary>
        public string ListStateChange() {
            StringBuilder sb = new StringBuilder();
            for ( int i = 0; i < m_Data.Count; i++ ) {
                if ( m_Data[ i ].HasChange == true ) {
                    sb.Append(",");
                    sb.Append( m_Data[ i ].Name );
                }
            }

            for ( int i = 0; i < m_CollectionList.Count; i++ ) {
                if ( m_CollectionList[ i ].HasChange == true ) {
                    sb.Append(",");
                    sb.Append( m_CollectionList[ i ].Name );

                }
            }

            return sb.ToString();
        }

        public void LoadChangeFlag(List<bool> diffStatus) {
            // diffStatus is read by property position, as JObjectStateSnapshot.Compare fills it,
            // and must hold at least m_Data.Count entries. Disabled or read-only properties ignore
            // the flag.
            for ( int i = 0; i < m_Data.Count; i++ ) {
                m_Data[ i ].SetChangeFlag( diffStatus[i] );
            }
        }
        public void LoadChangeFlag(JSet diffStatus) {
            // Same as the list overload, indexed by property position; the JSet form is what the
            // snapshot-to-snapshot Compare fills.
            for ( int i = 0; i < m_Data.Count; i++ ) {
                m_Data[ i ].SetChangeFlag( diffStatus[ i ] );
            }
        }


        /// <summary>
        /// Serialize whole Game State into the stream
        /// </summary>
        public virtual void Serialize(NetOutgoingMessage ms) {
            // The count is taken before the loop and must equal the number of properties written,
            // so flags must not change in between. Each written property has its flag cleared,
            // which lets the next call send only newer changes. Every call also raises
            // m_ConfirmTurnCount, which IsStateChange compares with MaxConfirmTurn.
            byte count = CountActiveProperties();
            ms.Write( count );
            for ( int i = 0; i < m_Data.Count; ++i ) {
                JSerializeProperties data = m_Data[ i ];

                if ( data.HasChange ) {
                    ms.Write( (byte)i );
                    _Write( ms, data.GetObjectType(), data.GetObjectValue() );
                    data.SetChangeFlag( false );
                }
            }

            if ( m_CollectionList.Count > 0 ) {
                for ( int i = 0; i < m_CollectionList.Count; i++ ) {
                    _SerializeCollection( ms, m_CollectionList[ i ] );
                }

                m_LastChangeHashTag = _CalculateHashTag();
            }
            m_ConfirmTurnCount++;
            return;
        }

        /// <summary>
        /// Writes every property with its index, whatever its flag, in the layout Deserialize
        /// reads, and leaves property flags untouched. Collections are still written only when
        /// flagged.
        /// </summary>
        public void SerializeFullSync(NetOutgoingMessage ms) {
            byte count = (byte)m_Data.Count;
            ms.Write( count );
            for ( byte i = 0; i < count; ++i ) {
                ms.Write( i );
                _Write( ms, m_Data[i].GetObjectType(), m_Data[i].GetObjectValue() );
            }

            if ( m_CollectionList.Count > 0 ) {
                for ( int i = 0; i < m_CollectionList.Count; i++ ) {
                    _SerializeCollection( ms, m_CollectionList[ i ] );
                }

                m_LastChangeHashTag = _CalculateHashTag();
            }
            m_ConfirmTurnCount++;
        }
    
        /// <summary>
        /// Serialize whole Game State from the stream
        /// </summary>
        public virtual void Deserialize(NetIncomingMessage ms, bool isApplyValue) {
            // Each index is checked against m_Data, and the decoded value's runtime type against
            // the registered type; either mismatch throws. With isApplyValue false, property
            // values are still read, so the position ends where the collection flags begin.
            // Applied values go through SetObjectValue with skipReadonly true: they bypass
            // ReadOnly and set no change flags, so received values are not queued to be sent back.
            int count = 0;
            count = ms.ReadByte();
            for ( int i = 0; i < count; ++i ) {
                int index = ms.ReadByte();
                if ( index >= m_Data.Count ) {
                    throw new Exception("[JObjectState] Deserialize invalid property index at " + (i) );
                }
                object data = _Read( ms, m_Data[index].GetObjectType(), m_Data[index].GetObjectValue() );
                if ( m_Data[index].GetObjectType() != data.GetType() ) {
                    throw new Exception("[JObjectState] Deserialize mismatching data Type at " + (i) );
                }
                if ( isApplyValue ) {
                    m_Data[ index ].SetObjectValue( data );
                }
            }
            if ( m_CollectionList.Count > 0 ) {
                for ( int i = 0; i < m_CollectionList.Count; i++ ) {
                    _DeserializeCollection( ms, m_CollectionList[ i ], isApplyValue );
                }
            }
            return;
        }

        /// <summary>
        /// Peeks at the simulate time carried in a delta without consuming it. Every exit restores
        /// ms.Position, so the same message can then go to Deserialize. It returns true only if the
        /// property at m_SimulateTimeIndex is among the changed ones. The value is unboxed as
        /// float, so that property must be a float, or the cast throws and the catch returns false.
        /// Collections are never read.
        /// </summary>
        public bool FletchingSimulateTime( NetIncomingMessage ms, out float simulateTime ) {
            int count = 0;
            long originPosition = ms.Position;
            try {
                count = ms.ReadByte();
                simulateTime = -1;
                for ( int i = 0; i < count; ++i ) {
                    int index = ms.ReadByte();
                    if ( index >= m_Data.Count ) {
                        ms.Position = originPosition;
                        return false;
                    }
                    object data = _Read( ms, m_Data[ index ].GetObjectType(), m_Data[ index ].GetObjectValue() );
                    if ( m_Data[ index ].GetObjectType() != data.GetType() ) {
                        ms.Position = originPosition;
                        return false;
                    }

                    if ( index == m_SimulateTimeIndex ) {
                        simulateTime = (float)data;
                        ms.Position = originPosition;
                        return true;
                    }
                }
                ms.Position = originPosition;

            }
            catch ( Exception e ) {
                Debug.LogError("FletchingSimulateTime Exception " + count + " - " + m_Data.Count + " - " + e );
                ms.Position = originPosition;
                simulateTime = -1;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns a byte, matching the single count byte in the wire format.
        /// </summary>
        public byte CountActiveProperties() {
            byte count = 0;
            for (int i = 0; i < m_Data.Count; ++i)
	        {
                if ( m_Data[ i ].HasChange == true ) {
                    count++;
                }
	        }
            return count;
        }
        /// <summary>
        /// The last property with a matching name wins; an unknown name leaves the index unchanged.
        /// </summary>
        public void UpdateSimulateTimeIndex(string propName) {
            for (int i = 0; i < m_Data.Count; ++i)
            {
                if ( m_Data[i].Name == propName ) {
                    m_SimulateTimeIndex = (byte)i;
                }
            }
        }

        /// <summary>
        /// Each property's SetChangeFlag ignores the call while that property is disabled or
        /// read-only.
        /// </summary>
        public void SetDirtyChange( bool value ) {
            for ( int i = 0; i < m_Data.Count; ++i ) {
                m_Data[ i ].SetChangeFlag( value );
            }
        }
        #endregion

        #region Serialize Helper Methods
        /// <summary>
        /// Write the properties object only
        /// </summary>
        public static void _Write( NetOutgoingMessage ms, Type type, object value ) {
            // Each built-in type is written in Lidgren's own encoding and must be read back in the
            // same order by _Read; a bool takes a single bit. Any other type is handed to
            // m_ExternalModule, which must be assigned before such a type is written.
            if ( type == typeof( Byte ) )
            {
                ms.Write( (byte)value );
            }
            else if ( type == typeof( SByte ) )
            {
                ms.Write( (sbyte)value );
            }
            else if ( type == typeof( Int16 ) )
            {
                ms.Write( (Int16)value );
            }
            else if ( type == typeof( UInt16 ) )
            {
                ms.Write( (UInt16)value );
            }
            else if ( type == typeof( Int32 ) )
            {
                ms.Write( (Int32)value );
            }
            else if ( type == typeof( UInt32 ) )
            {
                ms.Write( (UInt32)value );
            }
            else if ( type == typeof( Int64 ) )
            {
                ms.Write( (Int64)value );
            }
            else if ( type == typeof( UInt64 ) )
            {
                ms.Write( (UInt64)value );
            }
            else if ( type == typeof( String ) )
            {
                ms.Write( (String)value );
            }
            else if ( type == typeof( float ) )
            {
                ms.Write( (float)value );
            }
            else if ( type == typeof( bool ) )
            {
                bool bValue = (bool)value;
                byte bByteValue = bValue ? (byte)1 : (byte)0;
                ms.Write( bByteValue, 1 );
            }
            else
            {
                m_ExternalModule.WriteExternalType( ms, type, value );
            }
        }

        /// <summary>
        /// Gives each built-in type its JObjectStateDataType code and asks m_ExternalModule for a
        /// code for anything else; _Read switches on this code.
        /// </summary>
        public static byte _MappingTypeCode( Type type ) {
            if ( type == typeof( Byte ) ) {
                return (byte)JObjectStateDataType.JByte;
            }
            else if ( type == typeof( SByte ) ) {
                return (byte)JObjectStateDataType.JSByte;
            }
            else if ( type == typeof( Int16 ) ) {
                return (byte)JObjectStateDataType.JShort;
            }
            else if ( type == typeof( UInt16 ) ) {
                return (byte)JObjectStateDataType.JUShort;
            }
            else if ( type == typeof( Int32 ) ) {
                return (byte)JObjectStateDataType.JInt;
            }
            else if ( type == typeof( UInt32 ) ) {
                return (byte)JObjectStateDataType.JUInt;
            }
            else if ( type == typeof( Int64 ) ) {
                return (byte)JObjectStateDataType.JLong;
            }
            else if ( type == typeof( UInt64 ) ) {
                return (byte)JObjectStateDataType.JULong;
            }
            else if ( type == typeof( String ) ) {
                return (byte)JObjectStateDataType.JString;
            }
            else if ( type == typeof( float ) ) {
                return (byte)JObjectStateDataType.JFloat;
            }
            else if ( type == typeof( bool ) ) {
                return (byte)JObjectStateDataType.JBool;
            }
            return m_ExternalModule.MappingExternalType(type);
        }
        public static object _Read( NetIncomingMessage ms, Type type, object CurrentValue )
        {
            // Codes outside the built-in cases go to ReadExternalType, together with the code and
            // the property's current value.
            byte id = _MappingTypeCode( type );
            JObjectStateDataType jState = (JObjectStateDataType)id;
            switch ( jState )
            {
                case JObjectStateDataType.JByte: return ms.ReadByte();
                case JObjectStateDataType.JSByte: return ms.ReadSByte();
                case JObjectStateDataType.JShort: return ms.ReadInt16();
                case JObjectStateDataType.JUShort: return ms.ReadUInt16();
                case JObjectStateDataType.JInt: return ms.ReadInt32();
                case JObjectStateDataType.JUInt: return ms.ReadUInt32();
                case JObjectStateDataType.JLong: return ms.ReadInt64();
                case JObjectStateDataType.JULong: return ms.ReadUInt64();
                case JObjectStateDataType.JString: return ms.ReadString();
                case JObjectStateDataType.JFloat: return ms.ReadFloat();
                case JObjectStateDataType.JBool: return ms.ReadByte(1) == 1;
                default:  return m_ExternalModule.ReadExternalType(ms, id, CurrentValue);
            }
        }
        /// <summary>
        /// Reads by code alone with no external fallback, so any code outside the built-in list
        /// yields null.
        /// </summary>
        public static object _Read( NetIncomingMessage ms, JObjectStateDataType type, object CurrentValue ) {
            switch ( type ) {
                case JObjectStateDataType.JByte: return ms.ReadByte();
                case JObjectStateDataType.JSByte: return ms.ReadSByte();
                case JObjectStateDataType.JShort: return ms.ReadInt16();
                case JObjectStateDataType.JUShort: return ms.ReadUInt16();
                case JObjectStateDataType.JInt: return ms.ReadInt32();
                case JObjectStateDataType.JUInt: return ms.ReadUInt32();
                case JObjectStateDataType.JLong: return ms.ReadInt64();
                case JObjectStateDataType.JULong: return ms.ReadUInt64();
                case JObjectStateDataType.JString: return ms.ReadString();
                case JObjectStateDataType.JFloat: return ms.ReadFloat();
                case JObjectStateDataType.JBool: return ms.ReadByte(1) == 1;
                default: return null;
            }
        }

        public static bool _IsSupportedType( Type type ) {
            // The || chain short-circuits, so m_ExternalModule is consulted only for types outside
            // the built-in list.
            return ( type == typeof( Byte ) )
                || ( type == typeof( SByte ) )
                || ( type == typeof( Int16 ) )
                || ( type == typeof( UInt16 ) )
                || ( type == typeof( Int32 ) )
                || ( type == typeof( UInt32 ) )
                || ( type == typeof( Int64 ) )
                || ( type == typeof( UInt64 ) )
                || ( type == typeof( String ) )
                || ( type == typeof( float ) )
                || ( type == typeof( bool ) )
                || m_ExternalModule.IsExternalTypeSupport(type);
        }
        #endregion

        #region Replay System
        /// <summary>
        /// Scratch list passed to GetObjectValueAtSimulateTime, which clears and refills it on each
        /// call. Its contents are discarded here, and being static it is shared by every
        /// JObjectState.
        /// </summary>
        static List<object> SValues = new List<object>();

        long _CalculateHashTag() {
            // Sums each counted property's TimeLastChange, truncated toward zero, so 1.7 and 2.2
            // give 3. Read-only properties and the one named m_SimulateTime are left out.
            long hashTag = 0;
            foreach (JSerializeProperties prop in m_Data) {
                if ( prop.Name != "m_SimulateTime"
                    && !prop.ReadOnly ) {
                    hashTag += (long)prop.TimeLastChange;
                }
            }
            return hashTag;
        }
        public Dictionary<string, object> GetObjectStateAtSimulateTime(float simulateTime ) {
            // Maps each property name to its value at simulateTime, or to null when no revision
            // lies at or before that time. A repeated name keeps the later property's value.
            var dataList = new Dictionary<string, object>();

            foreach (var prop in m_Data) {
                object value = null;
                prop.GetObjectValueAtSimulateTime( simulateTime, out value, SValues );
                dataList[ prop.Name ] = value;
            }
            return dataList;
        }
        public Dictionary<string, object> GetObjectCurrentValue() {
            // Map for inspection: changed entries get a "*" before their name, and collections
            // appear through their ToString.
            var dataList = new Dictionary<string, object>();
            foreach ( var prop in m_Data ) {
                string dirtyMark = string.Empty;
                if ( prop.HasChange )
                {
                    dirtyMark = "*";
                }

                dataList[ dirtyMark + prop.Name ] = prop.GetObjectValue();
            }

            foreach (var col in m_CollectionList) {
                string dirtyMark = string.Empty;
                if ( col.HasChange ) {
                    dirtyMark = "*";
                }

                dataList[dirtyMark + col.Name] = col.ToString();
            }
            return dataList;
        }

        void _unusedmethod()
        {
            List<JObjectProperties<string>.JPropertiesRevision> ee = new List<JObjectProperties<string>.JPropertiesRevision>();
        }

        #endregion
        #region Data Member
        /// <summary>
        /// A property's position in this list is its wire identifier, and also its index in diff
        /// lists and snapshots.
        /// </summary>
        internal List<JSerializeProperties> m_Data;
        internal List<JCollectionBase> m_CollectionList;

        long m_LastChangeHashTag;
        /// <summary>
        /// Counts Serialize calls since IsStateChange last saw a change.
        /// </summary>
        byte m_ConfirmTurnCount;

        /// <summary>
        /// Index of the property FletchingSimulateTime looks for, set by UpdateSimulateTimeIndex.
        /// </summary>
        byte m_SimulateTimeIndex;

        /// <summary>
        /// Static, so one handler for non-built-in types serves every JObjectState.
        /// </summary>
        public static JExternalFunction m_ExternalModule;
        #endregion
    }
}
