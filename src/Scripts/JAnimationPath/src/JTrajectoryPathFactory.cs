using System.Collections.Generic;

namespace JAnimationPath
{
	/// <summary>
	/// Hands out the ITrajectoryPath of an ETrajectoryType, set up from its extra data
	/// ("begin", "end", "duration", "height"), and keeps the returned ones for the next Create.
	/// </summary>
	public class JTrajectoryPathFactory
	{
		#region Singleton
		private static JTrajectoryPathFactory s_Instance = null;

		public static JTrajectoryPathFactory Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new JTrajectoryPathFactory();
				}
				return s_Instance;
			}
		}
		#endregion

		private Dictionary<ETrajectoryType, Stack<JTrajectoryPath>> m_dicPool = new Dictionary<ETrajectoryType, Stack<JTrajectoryPath>>();

		/// <summary>
		/// A path of the given type, initialised from extraData and started.
		/// </summary>
		public ITrajectoryPath Create(ETrajectoryType type, Dictionary<string, object> extraData)
		{
			JTrajectoryPath path = null;
			Stack<JTrajectoryPath> pool;
			if (m_dicPool.TryGetValue(type, out pool) && pool.Count > 0)
			{
				path = pool.Pop();
				path.IsInPool = false;
			}
			else
			{
				path = NewPath(type);
			}

			path.Init(extraData);
			path.Start();
			return path;
		}

		/// <summary>
		/// Takes a path back for reuse. Returns null, for the caller to clear its reference with.
		/// </summary>
		public ITrajectoryPath Return(ITrajectoryPath path)
		{
			JTrajectoryPath trajectory = path as JTrajectoryPath;
			if (trajectory == null || trajectory.IsInPool)
			{
				return null;
			}

			Stack<JTrajectoryPath> pool;
			if (!m_dicPool.TryGetValue(trajectory.Type, out pool))
			{
				pool = new Stack<JTrajectoryPath>();
				m_dicPool.Add(trajectory.Type, pool);
			}
			trajectory.IsInPool = true;
			pool.Push(trajectory);
			return null;
		}

		private JTrajectoryPath NewPath(ETrajectoryType type)
		{
			switch (type)
			{
				case ETrajectoryType.Throw:
					return new ThrowTrajectory();

				case ETrajectoryType.KnockBack:
					return new KnockBackTrajectory();

				default:
					return new EaseTrajectory(type);
			}
		}
	}
}
