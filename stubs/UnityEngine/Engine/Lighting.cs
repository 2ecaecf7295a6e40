// Stand-in for the Unity engine: Light, RenderSettings, LightmapSettings/LightmapData and QualitySettings, plain holders of their values (nothing is lit or drawn).
using System;

namespace UnityEngine
{
	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3
	}

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;

		public Color color { get; set; } = Color.white;

		public float intensity { get; set; } = 1f;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);

		public static bool fog { get; set; }

		public static Color fogColor { get; set; } = Color.gray;

		public static Material skybox { get; set; }
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }

		public Texture2D lightmapNear { get; set; }
	}

	/// <summary>The scenes' baked lightmaps: none, as engine scenes are not written.</summary>
	public static class LightmapSettings
	{
		private static LightmapData[] s_Lightmaps = new LightmapData[0];

		public static LightmapData[] lightmaps
		{
			get { return s_Lightmaps; }
			set { s_Lightmaps = value ?? new LightmapData[0]; }
		}
	}

	/// <summary>The quality levels of a default Unity project; the current one starts at the highest.</summary>
	public static class QualitySettings
	{
		private static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		private static int s_Level = s_Names.Length - 1;

		public static string[] names
		{
			get { return (string[])s_Names.Clone(); }
		}

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Math.Max(0, Math.Min(s_Names.Length - 1, index));
		}

		public static int vSyncCount { get; set; } = 1;

		public static int antiAliasing { get; set; }

		public static int masterTextureLimit { get; set; }

		public static float shadowDistance { get; set; } = 150f;
	}
}
