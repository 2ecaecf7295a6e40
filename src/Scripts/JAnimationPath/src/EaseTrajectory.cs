using UnityEngine;

namespace JAnimationPath
{
	/// <summary>
	/// A path along the straight line from begin to end, eased over the duration:
	/// Zero stays at the begin, Linear moves evenly, the Quad and Back kinds ease in, out or both.
	/// </summary>
	class EaseTrajectory : JTrajectoryPath
	{
		private const float BACK_OVERSHOOT = 1.70158f;
		private const float BACK_OVERSHOOT_INOUT = BACK_OVERSHOOT * 1.525f;

		public EaseTrajectory(ETrajectoryType type) : base(type)
		{
		}

		protected override Vector3 Evaluate(float t)
		{
			return m_Begin + m_Change * Ease(Type, t);
		}

		public static float Ease(ETrajectoryType type, float t)
		{
			switch (type)
			{
				case ETrajectoryType.Zero:
					return 0f;

				case ETrajectoryType.EaseInQuad:
					return t * t;

				case ETrajectoryType.EaseOutQuad:
					return -t * (t - 2f);

				case ETrajectoryType.EaseInOutQuad:
					{
						t *= 2f;
						if (t < 1f)
						{
							return 0.5f * t * t;
						}
						t -= 1f;
						return -0.5f * (t * (t - 2f) - 1f);
					}

				case ETrajectoryType.EraseInBack:
					return t * t * ((BACK_OVERSHOOT + 1f) * t - BACK_OVERSHOOT);

				case ETrajectoryType.EraseOutBack:
					{
						t -= 1f;
						return t * t * ((BACK_OVERSHOOT + 1f) * t + BACK_OVERSHOOT) + 1f;
					}

				case ETrajectoryType.EraseInOutBack:
					{
						t *= 2f;
						if (t < 1f)
						{
							return 0.5f * (t * t * ((BACK_OVERSHOOT_INOUT + 1f) * t - BACK_OVERSHOOT_INOUT));
						}
						t -= 2f;
						return 0.5f * (t * t * ((BACK_OVERSHOOT_INOUT + 1f) * t + BACK_OVERSHOOT_INOUT) + 2f);
					}

				default:
					return t;
			}
		}
	}
}
