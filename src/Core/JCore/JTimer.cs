namespace JCore
{
	/// <summary>
	/// Countdown timer that its owner updates with the frame's delta time.
	/// A new timer is done; SetCountDown starts it again (a countdown of 0 ends on the next Update).
	/// IsJustDone is true only after the Update in which the countdown ended.
	/// </summary>
	public class JTimer
	{
		private float m_fCountDown = 0f;
		private float m_fRemainTime = 0f;
		private bool m_bIsDone = true;
		private bool m_bIsJustDone = false;

		public JTimer()
		{
		}

		public void SetCountDown(float countDown)
		{
			m_fCountDown = countDown;
			m_fRemainTime = countDown;
			m_bIsDone = false;
			m_bIsJustDone = false;
		}

		public void Update(float deltaTime)
		{
			m_bIsJustDone = false;
			if (m_bIsDone)
			{
				return;
			}

			m_fRemainTime -= deltaTime;
			if (m_fRemainTime <= 0f)
			{
				m_fRemainTime = 0f;
				m_bIsDone = true;
				m_bIsJustDone = true;
			}
		}

		public bool IsDone()
		{
			return m_bIsDone;
		}

		public bool IsJustDone()
		{
			return m_bIsJustDone;
		}

		/// <summary>
		/// Part of the countdown that has passed, from 0 to 1.
		/// </summary>
		public float GetPercent()
		{
			if (m_fCountDown <= 0f)
			{
				return m_bIsDone ? 1f : 0f;
			}

			float percent = 1f - (m_fRemainTime / m_fCountDown);
			if (percent < 0f)
			{
				return 0f;
			}
			if (percent > 1f)
			{
				return 1f;
			}
			return percent;
		}
	}
}
