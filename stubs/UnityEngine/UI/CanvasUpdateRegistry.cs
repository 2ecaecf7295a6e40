// Part of the plain stand-in of the Unity engine: the UI's update of dirty layouts and graphics, before the canvases would be drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	// Unity rebuilds the dirty layouts and graphics when the canvases are about to be drawn; the stand-in does it at
	// the start of each frame (after everything of the frame before) and whenever Canvas.ForceUpdateCanvases is called.
	internal static class CanvasUpdateRegistry
	{
		private static readonly List<RectTransform> s_LayoutRoots = new List<RectTransform>();

		private static readonly List<Graphic> s_GraphicRebuildQueue = new List<Graphic>();

		private static bool s_FrameScheduled;

		private static bool s_PerformingLayoutUpdate;

		private static bool s_PerformingGraphicUpdate;

		internal static bool IsRebuildingLayout()
		{
			return s_PerformingLayoutUpdate;
		}

		internal static void ScheduleFrame()
		{
			if (s_FrameScheduled)
			{
				return;
			}
			s_FrameScheduled = true;
			PlayerLoop.AtFrameStart(OnFrameStart);
		}

		private static void OnFrameStart()
		{
			s_FrameScheduled = false;
			try
			{
				Canvas.SendWillRenderCanvases();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			if (Canvas.AnyAlive() || s_LayoutRoots.Count > 0 || s_GraphicRebuildQueue.Count > 0)
			{
				ScheduleFrame();
			}
		}

		internal static void RegisterLayoutRoot(RectTransform root)
		{
			if (s_PerformingLayoutUpdate || root == null)
			{
				return;
			}
			if (!s_LayoutRoots.Contains(root))
			{
				s_LayoutRoots.Add(root);
			}
			ScheduleFrame();
		}

		internal static void RegisterGraphicForRebuild(Graphic graphic)
		{
			if (s_PerformingGraphicUpdate || graphic == null)
			{
				return;
			}
			if (!s_GraphicRebuildQueue.Contains(graphic))
			{
				s_GraphicRebuildQueue.Add(graphic);
			}
			ScheduleFrame();
		}

		internal static void PerformUpdate()
		{
			if (s_PerformingLayoutUpdate || s_PerformingGraphicUpdate)
			{
				return;
			}
			LayoutGroup.MarkGroupsWithChangedChildren();
			s_PerformingLayoutUpdate = true;
			try
			{
				List<RectTransform> roots = new List<RectTransform>(s_LayoutRoots);
				s_LayoutRoots.Clear();
				roots.RemoveAll(r => r == null || !r.gameObject.activeInHierarchy);
				roots.Sort((a, b) => ParentCount(a).CompareTo(ParentCount(b)));
				foreach (RectTransform root in roots)
				{
					try
					{
						LayoutRebuilder.Rebuild(root);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			finally
			{
				s_PerformingLayoutUpdate = false;
			}
			s_PerformingGraphicUpdate = true;
			try
			{
				List<Graphic> graphics = new List<Graphic>(s_GraphicRebuildQueue);
				s_GraphicRebuildQueue.Clear();
				foreach (Graphic graphic in graphics)
				{
					if (graphic == null || !graphic.IsActive())
					{
						continue;
					}
					try
					{
						graphic.Rebuild();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			finally
			{
				s_PerformingGraphicUpdate = false;
			}
		}

		private static int ParentCount(Transform child)
		{
			int count = 0;
			for (Transform t = child.parent; t != null; t = t.parent)
			{
				count++;
			}
			return count;
		}
	}

	// Reads and writes one axis (0 = x, 1 = y) of a vector, as Unity's UI code does with the vectors' indexers.
	internal static class AxisUtility
	{
		internal static float Get(Vector2 v, int axis)
		{
			return axis == 0 ? v.x : v.y;
		}

		internal static Vector2 With(Vector2 v, int axis, float value)
		{
			if (axis == 0)
			{
				v.x = value;
			}
			else
			{
				v.y = value;
			}
			return v;
		}

		internal static float Get(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
		}

		internal static Vector3 With(Vector3 v, int axis, float value)
		{
			if (axis == 0)
			{
				v.x = value;
			}
			else if (axis == 1)
			{
				v.y = value;
			}
			else
			{
				v.z = value;
			}
			return v;
		}
	}
}
