/*
 * Forms the untyped base for tracked properties. It keeps the name, the value type, a change flag
 * and the Enable and ReadOnly switches. It also declares the value, replay and modifier operations
 * that JObjectState calls without knowing T. The change flag can only be set through
 * SetChangeFlag, which ignores calls while the property is disabled or read-only, and turning
 * either switch on clears a pending flag. A static time delegate supplies the simulate time
 * stamped on revisions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Lidgren.Network;

namespace JNetworkLayer {
    /// <summary>
    /// Serialize Properties use to track value assignment.
    /// </summary>
    public abstract class JSerializeProperties {
        public interface IPropertyModifier
        {
            void SetValue( object val );
            object GetValue();
        }

        /// <summary>
        /// Static, so all properties share one clock. SimulateTimeDelegate calls it without
        /// checking for null, which is why JObjectProperties tests it first.
        /// </summary>
        public static JTimeDelegate m_TimeDelegate;

        private bool m_Enable;
        private bool m_ReadOnly;
        private Type m_Type;
        public abstract object GetObjectValue();
        public abstract object GetObjectBaseValue();
        public abstract void SetObjectValue(object val, bool skilReadonly = true);
        public abstract bool GetObjectValueAtSimulateTime( float simulateTime, out object value, List<object> values);
        public abstract void ListValueChangeSinceSimulateTime( float simulateTime, List<object> value );
        public abstract IPropertyModifier CreateModifier();
        public abstract void AddModifier(IPropertyModifier val);
        public abstract void RemoveModifier(IPropertyModifier val);
        public abstract void RemoveAllModifier();


        /// <summary>
        /// Raised through RaiseEvent by derived classes, carrying the new base value.
        /// </summary>
        public event Action<object> OnValueChange;

        /// <summary>
        /// A new property starts enabled, writable and unflagged.
        /// </summary>
        public JSerializeProperties(Type type)
        {
            m_Type = type;
            Enable = true;
            ReadOnly = false;
            HasChange = false;
        }

        public static float SimulateTimeDelegate() {
            return m_TimeDelegate.GetSimulateTime();
        }
       
        public float TimeLastChange {
            get;
            protected set;
        }

        public bool Enable {
            get {
                return m_Enable;
            }
            set {
                m_Enable = value;
                if ( !m_Enable && HasChange ) {
                    HasChange = false;
                }
            }
        }
        public bool ReadOnly {
            get {
                return m_ReadOnly;
            }
            set {
                m_ReadOnly = value;
                if ( m_ReadOnly && HasChange) {
                    HasChange = false;
                }
            }
        }
        public bool HasChange {
            get;
            private set;
        }
        public string Name {
            get;
            protected set;
        }
        public virtual Type GetObjectType()
        {
            return m_Type;
        }

        /// <summary>
        /// Clearing the flag is ignored too while the property is disabled or read-only.
        /// </summary>
        public void SetChangeFlag( bool value ) {
            if ( Enable && !ReadOnly ) {
                HasChange = value;
            }
        }

        protected void RaiseEvent( object data ) {
            if ( OnValueChange != null ) {
                OnValueChange( data );
            }
        }
    }
}
