/*
 * Keeps the shared state of a timed trajectory: begin and end points, duration, height and elapsed
 * time. Init fills the settings from a keyed dictionary. Start zeroes the clock. Each Calculate
 * call then advances time and updates the clamped progress that IsComplete and GetProgress read.
 */
using UnityEngine;

namespace JAnimationPath
{
    class BaseTrajectory : ITrajectoryPath
    {
        private string m_strBegin = "begin";
        private string m_strEnd = "end";
        private string m_strDuration = "duration";
        private string m_strHeight = "height";

        protected Vector3 m_Vertex;
        protected Vector3 m_Begin;
        protected Vector3 m_End;
        protected Vector3 m_Change;
        protected float m_Duration;
        protected float m_Height;
        protected float m_Progress;
        protected float m_Time;
        protected float gd;

        public BaseTrajectory()
        {
            
        }

        /// <summary>
        /// A null dictionary or a missing key leaves the earlier field value in place. Begin and
        /// end must be boxed Vector3 values or the cast throws. Duration and height go through
        /// ToString and float.Parse, so a boxed int or a numeric string also works.
        /// </summary>
        public virtual void Init(System.Collections.Generic.Dictionary<string, object> extraData)
        {
            if (extraData != null && extraData.ContainsKey(m_strBegin))
                m_Begin = (Vector3)extraData[m_strBegin];
            if (extraData != null && extraData.ContainsKey(m_strEnd))
                m_End = (Vector3)extraData[m_strEnd];
            if (extraData != null && extraData.ContainsKey(m_strDuration))
                m_Duration = float.Parse(extraData[m_strDuration].ToString());
            if (extraData != null && extraData.ContainsKey(m_strHeight))
                m_Height = float.Parse(extraData[m_strHeight].ToString());
            
        }

        /// <summary>
        /// Only the elapsed time is reset. m_Progress keeps its old value until the next Calculate,
        /// so IsComplete can still return true right after Start.
        /// </summary>
        public void Start()
        {
            m_Time = 0f;
        }

        /// <summary>
        /// Progress is elapsed time over duration, clamped to 0..1. For example, with duration 2,
        /// four steps of 0.5 give 2 / 2 = 1, and IsComplete turns true. The base version returns
        /// m_Begin unchanged.
        /// </summary>
        public virtual Vector3 Calculate(float dt)
        {
            m_Time += dt;
            m_Progress = m_Time / m_Duration;
            m_Progress = Mathf.Clamp(m_Progress, 0f, 1f);

            return m_Begin;
        }

        public bool IsComplete()
        {
            return m_Progress >= 1f;
        }

        public float GetProgress()
        {
            return m_Progress;
        }
    }
}
