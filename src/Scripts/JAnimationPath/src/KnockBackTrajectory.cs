using UnityEngine;

namespace JAnimationPath
{
	/// <summary>
	/// A knock-back: pushed hard at the begin and slowing down to the end, with a hop of "height"
	/// that lands when half of the duration is gone.
	/// </summary>
	class KnockBackTrajectory : JTrajectoryPath
	{
		public KnockBackTrajectory() : base(ETrajectoryType.KnockBack)
		{
		}

		protected override Vector3 Evaluate(float t)
		{
			Vector3 position = m_Begin + m_Change * EaseTrajectory.Ease(ETrajectoryType.EaseOutQuad, t);
			float hop = Mathf.Clamp01(t * 2f);
			position.y += 4f * m_Height * hop * (1f - hop);
			return position;
		}
	}
}
