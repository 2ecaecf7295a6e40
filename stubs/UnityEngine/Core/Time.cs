// Stand-in for the Unity engine: Time, which follows the frame loop (PlayerLoop.RunFrame).
namespace UnityEngine
{
	public static class Time
	{
		private static float s_Time;

		private static float s_UnscaledTime;

		private static float s_DeltaTime;

		private static float s_UnscaledDeltaTime;

		private static float s_TimeScale = 1f;

		private static float s_LevelLoadTime;

		internal static bool s_InFixedUpdate;

		public static float time
		{
			get { return s_Time; }
		}

		public static float unscaledTime
		{
			get { return s_UnscaledTime; }
		}

		public static float deltaTime
		{
			get { return s_InFixedUpdate ? fixedDeltaTime : s_DeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		/// <summary>
		/// No smoothing, unlike Unity: this is the frame's scaled delta.
		/// </summary>
		public static float smoothDeltaTime
		{
			get { return s_DeltaTime; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		/// <summary>
		/// Equals time, unlike Unity's start of the latest fixed step.
		/// </summary>
		public static float fixedTime
		{
			get { return s_Time; }
		}

		public static float maximumDeltaTime { get; set; } = 0.3333333f;

		public static int frameCount { get; private set; }

		public static float realtimeSinceStartup
		{
			get { return s_UnscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return s_Time - s_LevelLoadTime; }
		}

		public static int captureFramerate { get; set; }

		internal static void BeginFrame(float deltaTime)
		{
			frameCount++;
			s_UnscaledDeltaTime = deltaTime;
			s_UnscaledTime += deltaTime;
			s_DeltaTime = deltaTime * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void LevelLoaded()
		{
			s_LevelLoadTime = s_Time;
		}
	}
}
