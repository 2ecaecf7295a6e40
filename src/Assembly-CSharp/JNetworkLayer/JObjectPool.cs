/*
 * Fixed-size pool that builds all its objects up front with new T(), 100 unless a size is given,
 * and never grows. Create claims the first object whose CanRecycle is true by calling
 * Recycle(args), and returns null when none is free. Destroy and Clear free objects again through
 * Reset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JNetworkLayer
{
    public class JObjectPool<T> where T : JPoolableObject, new()
    {
        private int m_MaxSize = 100;
        private List<T> m_ObjectPool;

        public JObjectPool()
        {
            m_ObjectPool = new List<T>();

            m_MaxSize = 100;
            Init();
        }

        public JObjectPool(int size)
        {
            m_ObjectPool = new List<T>();

            m_MaxSize = size;
            Init();
        }

        /// <summary>
        /// A freed object can be handed to another caller by the next Create.
        /// </summary>
        public T Create(params object[] args)
        {
            for (int nIndex = 0; nIndex < m_ObjectPool.Count; nIndex++)
            {
                if (m_ObjectPool[nIndex].CanRecycle)
                {
                    m_ObjectPool[nIndex].Recycle(args);
                    return m_ObjectPool[nIndex];
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by reference, so an object not from this pool is ignored.
        /// </summary>
        public void Destroy(T obj)
        {
            for (int nIndex = 0; nIndex < m_ObjectPool.Count; nIndex++)
            {
                if (obj == m_ObjectPool[nIndex])
                {
                    m_ObjectPool[nIndex].Reset();
                }
            }
        }

        /// <summary>
        /// Frees every object, including ones callers still hold.
        /// </summary>
        public void Clear()
        {
            for (int nIndex = 0; nIndex < m_ObjectPool.Count; nIndex++)
            {
                m_ObjectPool[nIndex].Reset();
            }
        }

        private void Init()
        {
            m_ObjectPool.Clear();

            for (int nIndex = 0; nIndex < m_MaxSize; nIndex++)
            {
                m_ObjectPool.Add(new T());
            }
        }
    }
}
