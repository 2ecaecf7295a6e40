// Stand-in for the Unity engine: Gizmos (drawn only in the editor, so nothing is drawn) and Handheld (no device to vibrate).
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
		}

		public static bool PlayFullScreenMovie(string path)
		{
			return false;
		}
	}
}
