using UnityEngine;

namespace JAnimationPath
{
	/// <summary>
	/// A thrown path: it moves evenly from begin to end and rises on a parabola whose top is
	/// "height" above the middle of the line (the vertex), halfway through the duration.
	/// </summary>
	class ThrowTrajectory : JTrajectoryPath
	{
		public ThrowTrajectory() : base(ETrajectoryType.Throw)
		{
		}

		protected override Vector3 Evaluate(float t)
		{
			Vector3 position = m_Begin + m_Change * t;
			position.y += 4f * m_Height * t * (1f - t);
			return position;
		}
	}
}
