// Stand-in for the Unity engine: Screen, the size of a screen that nothing is drawn on (1280x720 unless the host sets it).
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;

		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width { get; set; }

		public int height { get; set; }

		public int refreshRate { get; set; }

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public static class Screen
	{
		private static int s_Width = 1280;

		private static int s_Height = 720;

		private static ScreenOrientation s_Orientation = ScreenOrientation.LandscapeLeft;

		/// <summary>The host sets the screen's size in pixels.</summary>
		public static void SetSize(int width, int height)
		{
			s_Width = width;
			s_Height = height;
		}

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		public static float dpi { get; set; } = 160f;

		public static bool fullScreen { get; set; } = true;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static Resolution currentResolution
		{
			get
			{
				// This stub always gives the screen's own size at a fixed 60 Hz. Unity reports the
				// display's current mode, which in a window is the desktop's resolution, not the
				// window's.
				Resolution r = new Resolution();
				r.width = s_Width;
				r.height = s_Height;
				r.refreshRate = 60;
				return r;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetResolution(width, height, fullscreen, 0);
		}

		/// <summary>
		/// This stub applies the new size at once and ignores preferredRefreshRate. In Unity, the
		/// switch happens when the current frame ends and the refresh rate is requested.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetSize(width, height);
			fullScreen = fullscreen;
		}

		/// <summary>Setting a fixed orientation turns the screen (swaps width and height) when it goes between portrait and landscape.</summary>
		public static ScreenOrientation orientation
		{
			get { return s_Orientation; }
			set
			{
				if (value == ScreenOrientation.AutoRotation || value == ScreenOrientation.Unknown)
				{
					s_Orientation = value;
					return;
				}
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				if (portrait != (s_Height > s_Width))
				{
					SetSize(s_Height, s_Width);
				}
				s_Orientation = value;
			}
		}

		public static bool autorotateToPortrait { get; set; } = true;

		public static bool autorotateToPortraitUpsideDown { get; set; } = true;

		public static bool autorotateToLandscapeLeft { get; set; } = true;

		public static bool autorotateToLandscapeRight { get; set; } = true;
	}
}
