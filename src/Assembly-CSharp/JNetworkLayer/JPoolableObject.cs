/*
 * Base for pooled objects: CanRecycle is true while free, false after Recycle, and true again
 * after Reset; overrides that skip the base call leave the flag unchanged.
 */
using UnityEngine;

namespace JNetworkLayer
{
    public class JPoolableObject
    {
        public JPoolableObject()
        {
            CanRecycle = true;
        }

        public virtual void Reset()
        {
            CanRecycle = true;
        }

        public virtual void Recycle(params object[] args)
        {
            CanRecycle = false;
        }

        public bool CanRecycle { get; set; }
    }
}
