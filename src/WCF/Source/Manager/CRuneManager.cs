    /*
     * Keeps a lazily created singleton MonoBehaviour that holds one CRune through the Rune
     * property; LoadData and Update are empty, and the other fields are not used.
     */
    using UnityEngine;

    public class CRuneManager : MonoBehaviour
    {
        private CRune m_pRune;
        private string[] m_sEffects;
        private Vector3[] m_vPositions;
        private int[] m_nMilliseconds;
        private float m_fLastTime;
        private int m_nRuneIndex = -1;

        
        //-----------------------------------------------
        //Singleton Process
        //-----------------------------------------------
        private static object m_SingletonLock = new object();   //this object is used for lock
        private static CRuneManager m_Instance = null;      //instance of this singleton
        public static CRuneManager Instance
        {
            get
            {
                lock (m_SingletonLock)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new GameObject("CRuneManager").AddComponent<CRuneManager>();
                    }
                    return m_Instance;
                }
            }
        }
        /// <summary>
        /// Clears only the static reference; the GameObject remains, and the next Instance access
        /// creates another one.
        /// </summary>
        public static void DestroyInstance()
        {
            m_Instance = null;
        }


        public CRune Rune 
        {
            get { return m_pRune; }
            set { m_pRune = value; }
        }

        public void LoadData()
        { }

        void Update()
        {
        }
    }
