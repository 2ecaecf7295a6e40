// Part of the plain stand-in of the Unity engine: RectTransformUtility, between screen points and rectangles.
namespace UnityEngine
{
	// Without a camera (an overlay canvas) a screen point is the world point's x and y.
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		// Where the line of sight through the screen point meets the rectangle's plane.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			if (rect == null)
			{
				return false;
			}
			Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -1000f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
			Vector3 normal = rect.rotation * Vector3.forward;
			float facing = Vector3.Dot(ray.direction, normal);
			if (Mathf.Abs(facing) < 1e-6f)
			{
				return false;
			}
			float distance = Vector3.Dot(rect.position - ray.origin, normal) / facing;
			if (distance < 0f)
			{
				return false;
			}
			worldPoint = ray.origin + ray.direction * distance;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 worldPoint;
			bool hit = ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint);
			localPoint = hit ? (Vector2)rect.InverseTransformPoint(worldPoint) : Vector2.zero;
			return hit;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 localPoint;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint) && rect.rect.Contains(localPoint);
		}
	}
}
