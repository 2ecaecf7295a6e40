/*
 * Records a hash of each property's current value in a JObjectState, in property order, and keeps
 * their running sum as CheckSum so two states can be compared cheaply. The Compare overloads check
 * a snapshot against a snapshot, a snapshot against a live state, or two live states. They report
 * the differing positions in a form JObjectState.LoadChangeFlag accepts. Equality rests only on
 * GetHashCode, so different values whose hashes match count as equal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JCore;

namespace JNetworkLayer
{
    public class JObjectStateSnapshot
    {
        #region enum
        /// <summary>
        /// NotMatch means the property counts differ and no position is compared; NotEqual means at
        /// least one position's hash differs.
        /// </summary>
        public enum ECompareResult
        {
            Equal,
            NotMatch,
            NotEqual
        }
        #endregion

        #region constructor
        public JObjectStateSnapshot() { }

        public JObjectStateSnapshot(JObjectState state) {
            Load(state);
        }
        #endregion

        #region Interface Methods
        public void Load(JObjectState state)
        {
            // Replaces any earlier contents; the hashes are copied once, so later changes to the
            // state are not seen. Hashes can be negative and C# % keeps the sign, so hashes 5 and
            // -3 give a CheckSum of 2.
            m_Data.Clear();
            m_CheckSum = 0;
            for (int i = 0; i < state.m_Data.Count; i++)
            {
                int hash = state.m_Data[i].GetObjectValue().GetHashCode();
                m_Data.Add( hash );
                m_CheckSum += hash;
                m_CheckSum = m_CheckSum % Int64.MaxValue;
            }
            CheckSum = m_CheckSum;
        }
        #endregion

        #region Property
        public List<int> Data
        {
            get { return m_Data; }
        }
        public Int64 CheckSum
        {
            get;
            private set;
        }
        #endregion

        #region Interface Methods
        public static JObjectStateSnapshot.ECompareResult Compare(JObjectStateSnapshot a, JObjectStateSnapshot b, JSet diff)
        {
            // Only sets bits for differing positions and never clears diff, so bits left from an
            // earlier comparison remain.
            if (a.Data.Count != b.Data.Count)
            {
                return ECompareResult.NotMatch;
            }
            ECompareResult equal = ECompareResult.Equal;
            for (int i = 0; i < a.Data.Count; i++)
            {
                if (a.Data[i] != b.Data[i])
                {
                    equal = ECompareResult.NotEqual;
                    diff.Set( i, true );
                }
            }
            return equal;
        }

        public static JObjectStateSnapshot.ECompareResult Compare(JObjectStateSnapshot a, JObjectState b, List<bool> diffStatus) {
            // diffStatus is cleared first, then gets one entry per property in order; on NotMatch
            // it stays empty.
            diffStatus.Clear();
            if ( a.m_Data.Count != b.m_Data.Count ) {
                return ECompareResult.NotMatch;
            }
            ECompareResult equal = ECompareResult.Equal;
            for ( int i = 0; i < a.m_Data.Count; i++ ) {
                if ( a.m_Data[ i ] != b.m_Data[ i ].GetObjectValue().GetHashCode() ) {
                    equal = ECompareResult.NotEqual;
                    diffStatus.Add( true );
                }
                else {
                    diffStatus.Add( false );
                }
            }
            return equal;
        }
        public static JObjectStateSnapshot.ECompareResult Compare(JObjectState a, JObjectState b, List<bool> diffStatus ) {
            // Same output as the snapshot overload, but hashes both live states' current values at
            // call time.
            diffStatus.Clear();
            if ( a.m_Data.Count != b.m_Data.Count ) {
                return ECompareResult.NotMatch;
            }
            ECompareResult equal = ECompareResult.Equal;
            for ( int i = 0; i < a.m_Data.Count; i++ ) {
                if ( a.m_Data[ i ].GetObjectValue().GetHashCode()  !=  b.m_Data[ i ].GetObjectValue().GetHashCode() ) {
                    equal = ECompareResult.NotEqual;
                    diffStatus.Add( true );
                }
                else {
                    diffStatus.Add( false );
                }
            }
            return equal;
        }
        #endregion

        #region Private Data Member
        private Int64 m_CheckSum;
        private List<int> m_Data = new List<int>();
        #endregion
    }
}
