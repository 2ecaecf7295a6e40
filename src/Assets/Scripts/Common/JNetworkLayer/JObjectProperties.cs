/*
 * Holds one typed, networked value with a short history. Each SetValue appends a timestamped
 * revision to a bounded list. A real change also updates the base value, stamps TimeLastChange,
 * raises OnValueChange and sets the change flag that JObjectState reads when serializing. Reads
 * through CurrentValue fold any registered modifiers onto the base value, using a calculator
 * looked up for T, while CurrentBaseValue returns the base alone. The revision list answers replay
 * queries, giving the value in effect at a simulate time or the values recorded since it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Lidgren.Network;

namespace JNetworkLayer {
    public class JObjectProperties<T> : JSerializeProperties {
        
        /// <summary>
        /// An offset whose Value is combined into the parent's CurrentValue only after AddModifier;
        /// CreateModifier builds one but does not register it.
        /// </summary>
        public class JPropertyModifier : JSerializeProperties.IPropertyModifier{
            JObjectProperties<T> m_Parent;
            public T Value {
                get;
                private set;
            }
            public object ExtraInfo;

            internal JPropertyModifier( JObjectProperties<T> parent ) {
                ExtraInfo = null;
                m_Parent = parent;
            }


            /// <summary>
            /// Converts val to T and marks the parent as changed. If the conversion throws, the
            /// exception is swallowed and both Value and the parent's flag stay untouched.
            /// </summary>
            public void SetValue(object val) {
                try {
                    Value = (T)Convert.ChangeType( val, typeof( T ) );
                    if ( m_Parent != null ) {
                        m_Parent.SetChangeFlag( true );
                    }
                }
                catch ( Exception ) {
                }
            }

            public object GetValue() {
                return Value;
            }
        }

        /// <summary>
        /// The revision list's capacity is the history bound. Once Count reaches Capacity, SetValue
        /// removes the oldest entry before adding, so the list never grows past it. With the
        /// default of 2, setting a, b, then c leaves revisions b and c.
        /// </summary>
        public JObjectProperties(string name, T value)
            : base(typeof(T))
        {
            int defaultMaxRevision = 2;
            Name = name;
            m_Revisions = new List<JPropertiesRevision>(defaultMaxRevision);
            // Runs while m_CurrentValue is still default(T). An initial value equal to default(T)
            // records a revision but raises no event and leaves HasChange false; any other value
            // starts the property flagged as changed.
            SetValue( value );
            ReadOnly = false;
            InitCalculator();
        }
        public JObjectProperties(string name, T value, int maxRevision)
            : base(typeof(T)) {
                Name = name;
                m_Revisions = new List<JPropertiesRevision>(maxRevision);
                SetValue( value );
                ReadOnly = false;
                InitCalculator();
        }
       
        #region Property
        /// <summary>
        /// Folds each modifier onto the base in list order with the calculator's Add. Without a
        /// calculator, or with no modifiers, the base value is returned as is. The revision history
        /// only ever holds base values.
        /// </summary>
        public T CurrentValue {
            get {
                if ((m_Calculator != null)
                    && (m_Modifier != null) && m_Modifier.Count > 0) {
                    T val = m_CurrentValue;
                    for ( int i = 0; i < m_Modifier.Count; i++ ) {
                        val = m_Calculator.Add( val, m_Modifier[ i ].Value );
                    }
                    return val;
                }
                return m_CurrentValue;
            }
            // Both setters store the base value and raise OnValueChange with that base value, not
            // with the modified result.
            private set {
                m_CurrentValue = value;
                RaiseEvent( value );
            }
        }

        public T CurrentBaseValue {
            get {
                return m_CurrentValue;
            }
            private set {
                m_CurrentValue = value;
                RaiseEvent( value );
            }
        }
        #endregion
        #region Interface Methods
        /// <summary>
        /// Every call that passes the ReadOnly guard records a revision, even when value equals the
        /// current one, so repeated identical writes still push older history out. The time is 0
        /// when no time delegate is set.
        /// </summary>
        public void SetValue(T value)
        {
            if ( ReadOnly ) {
                return;
            }
            if ( m_Revisions.Count >= m_Revisions.Capacity ) {
                m_Revisions.RemoveAt( 0 );
            }
            float time = 0;
            if ( JSerializeProperties.m_TimeDelegate != null ) {
                time = JSerializeProperties.SimulateTimeDelegate();
            }
            m_Revisions.Add( new JPropertiesRevision( value, time ) );

            // Only a real change, as judged by EqualityComparer<T>.Default, updates
            // TimeLastChange, the stored value and the change flag.
            if ( !EqualityComparer<T>.Default.Equals( m_CurrentValue, value ) ) {
                TimeLastChange = time;
                CurrentValue = value;
                SetChangeFlag( true );
            }
        }
        /// <summary>
        /// With SkipReadOnly true, the ReadOnly guard is bypassed and the change flag is left
        /// alone. A value applied this way is stored and announced through OnValueChange but not
        /// queued for the next JObjectState.Serialize.
        /// </summary>
        private void SetValue(T value, bool SkipReadOnly)
        {
            if (!SkipReadOnly && ReadOnly)
            {
                return;
            }
            if (m_Revisions.Count >= m_Revisions.Capacity) {
                m_Revisions.RemoveAt(0);
            }
            float time = 0;
            if ( JSerializeProperties.m_TimeDelegate != null ) {
                time = JSerializeProperties.SimulateTimeDelegate();
            }
            m_Revisions.Add( new JPropertiesRevision( value, time ) );
            if ( !EqualityComparer<T>.Default.Equals( m_CurrentValue, value ) )
            {
                TimeLastChange = time;
                CurrentValue = value;
                if ( !SkipReadOnly ) {
                    SetChangeFlag( true );
                }
            }
        }

        /// <summary>
        /// Return current property value as object
        /// </summary>
        public override object GetObjectValue() {
            return CurrentValue;
        }
        /// <summary>
        /// Return base property value as object
        /// </summary>
        public override object GetObjectBaseValue() {
            return CurrentBaseValue;
        }
        /// <summary>
        /// Assign value to current property
        /// </summary>
        public override void SetObjectValue(object val, bool skipReadonly = true) {
            // Converts through Convert.ChangeType, which throws when val cannot become T. The
            // default skipReadonly of true makes values applied by JObjectState.Deserialize skip
            // the change flag.
            SetValue( (T)Convert.ChangeType( val, typeof( T ) ), skipReadonly );
        }

        /// <summary>
        /// Return the value that depends on the time period.
        /// for an example a player data is accumulate with its score up each turn,
        /// if the game finish use this to get value of the player's score at that turn
        /// </summary>
        public override bool GetObjectValueAtSimulateTime( float simulateTime, out object value, List<object> values ) {
            JPropertiesRevision left;
            JPropertiesRevision right;

            // values is cleared and refilled with the revisions passed over before the match. Only
            // the older, left revision of the bracketing pair is returned.
            bool result = _GetPropertyRevisionNearestValue(simulateTime, out left, out right, values );
            if ( result ) {
                value = left.Value;
                return true;
            }
            value = null;
            return false;
        }


        /// <summary>
        /// Walks back from the newest revision, appending newest first, and stops at the first
        /// revision older than simulateTime. The condition i &gt; 0 means index 0 is never
        /// examined. Values are appended to the caller's list without clearing it.
        /// </summary>
        public override void ListValueChangeSinceSimulateTime(float simulateTime, List<object> value) {
            for (int i = m_Revisions.Count - 1; i > 0; i--) {
                if ( m_Revisions[ i ].time >= simulateTime ) {
                    value.Add( m_Revisions[ i ].Value );
                }
                else {
                    break;
                }
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Finds adjacent revisions with left.time &lt;= simulateTime &lt;= right.time. With
        /// revision times 1 and 3: simulateTime 2 gives left 1, and 3 also gives left 1 because the
        /// earlier pair is found first. A simulateTime of 5 lies past the end and returns the last
        /// revision on both sides. A simulateTime of 0.5 precedes every revision and returns false
        /// with default revisions, as does an empty history.
        /// </summary>
        private bool _GetPropertyRevisionNearestValue(float simulateTime, out JPropertiesRevision LeftValue, out JPropertiesRevision RightValue, List<object> Values ) {
            if ( Values.Count > 0 ) {
                Values.Clear();
            }
                
            for (int i = 0; i < m_Revisions.Count - 1; i++ ) {
                
                if ( m_Revisions[ i ].time <= simulateTime ) {
                    if ( m_Revisions[ i + 1 ].time >= simulateTime ) {
                        LeftValue = m_Revisions[ i ];
                        RightValue = m_Revisions[ i + 1 ];
                        return true;
                    }
                }
                Values.Add( m_Revisions[ i ].Value );
            }
            if ( m_Revisions.Count > 0 && m_Revisions[ m_Revisions.Count - 1 ].time <= simulateTime ) {
                LeftValue = RightValue = m_Revisions[ m_Revisions.Count - 1 ];
                return true;
            }
            LeftValue = new JPropertiesRevision();
            RightValue = new JPropertiesRevision();
            return false;
        }
        #endregion

        #region Modifier Method
        /// <summary>
        /// Returns null when T has no calculator, since a modifier could then never be combined
        /// into CurrentValue.
        /// </summary>
        public override IPropertyModifier CreateModifier() {
            if (m_Calculator == null) {
                return null;
            }
            return new JPropertyModifier( this );
        }

        /// <summary>
        /// Add a modifier object to the list.
        /// </summary>
        public override void AddModifier(IPropertyModifier modifier) {
            if ( m_Modifier == null ) {
                m_Modifier = new List<JPropertyModifier>();
            }
            m_Modifier.Add( (JPropertyModifier)modifier );
        }

        public override void RemoveModifier(IPropertyModifier modifier) {
            if ( m_Modifier == null ) {
                return;
            }
            m_Modifier.Remove( (JPropertyModifier)modifier );
        }

        public override void RemoveAllModifier() {
            if ( m_Modifier == null ) {
                return;
            }
            m_Modifier.Clear();
        }

        /// <summary>
        /// The registry returns an object, which is cast here to the calculator for T; a non-null
        /// result of another type would throw.
        /// </summary>
        private void InitCalculator() {
            object calculator = JGenericTypeCaculator.GetCalculator( typeof( T ) );            
            if ( calculator != null ) {
                m_Calculator = (JGenericTypeCaculator.Calculator<T>)calculator;
            }
            else {
                m_Calculator = null;
            }
        }
        #endregion
        #region Data Member
        /// <summary>
        /// One history entry: a base value and the simulate time it was set at, which is 0 without
        /// a time delegate.
        /// </summary>
        internal struct JPropertiesRevision {
            public float time;
            public T Value;
            public JPropertiesRevision(T v, float t)
            {
                time = t;
                Value = v;
            }
        }
        T m_CurrentValue;
        List<JPropertiesRevision> m_Revisions;

        private List<JPropertyModifier> m_Modifier;

        private JGenericTypeCaculator.Calculator<T> m_Calculator;
        #endregion

        #region Type Convertion
        /// <summary>
        /// Converts to the modified CurrentValue, not the base value.
        /// </summary>
        public static implicit operator T(JObjectProperties<T> c)
        {
            return c.CurrentValue;
        }
        #endregion
    }
}
