using UnityEngine;
using System.Collections.Generic;

namespace JAnimationPath
{
	/// <summary>
	/// A trajectory that JTrajectoryPathFactory hands out and takes back: BaseTrajectory's begin, end, duration
	/// and height, fresh on every Init, and a position computed from the progress by each kind of path.
	/// </summary>
	abstract class JTrajectoryPath : BaseTrajectory
	{
		private ETrajectoryType m_eType;
		private bool m_isInPool;

		protected JTrajectoryPath(ETrajectoryType type)
		{
			m_eType = type;
		}

		public ETrajectoryType Type
		{
			get { return m_eType; }
		}

		public bool IsInPool
		{
			get { return m_isInPool; }
			set { m_isInPool = value; }
		}

		public override void Init(Dictionary<string, object> extraData)
		{
			// A path comes back from the pool with the values of its last flight: clear them first.
			m_Begin = Vector3.zero;
			m_End = Vector3.zero;
			m_Duration = 0f;
			m_Height = 0f;

			base.Init(extraData);

			m_Change = m_End - m_Begin;
			m_Vertex = (m_Begin + m_End) * 0.5f + Vector3.up * m_Height;
			m_Time = 0f;
			m_Progress = 0f;
		}

		public override Vector3 Calculate(float dt)
		{
			if (m_Duration <= 0f)
			{
				m_Progress = 1f;
			}
			else
			{
				base.Calculate(dt);
			}

			return Evaluate(m_Progress);
		}

		/// <summary>
		/// The position at the given progress (0 at the begin, 1 at the end of the duration).
		/// </summary>
		protected abstract Vector3 Evaluate(float t);
	}
}
