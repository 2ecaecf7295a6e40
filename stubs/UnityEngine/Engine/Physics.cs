// Stand-in for the Unity engine: colliders, Rigidbody and Physics as plain holders of their values. There is no
// physics simulation: a raycast meets the shapes (a sphere, a capsule, or the world box of the others) of the active
// colliders of the scene on the layers of its mask, which is how a finger on the screen finds a character or the ground;
// an overlap finds nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal,
		Ignore,
		Collide
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Vector3 point { get; set; }

		public Vector3 normal { get; set; }

		public float distance { get; set; }

		public Collider collider
		{
			get { return m_Collider; }
		}

		public Transform transform
		{
			get { return m_Collider == null ? null : m_Collider.transform; }
		}
	}

	public class Collider : Component
	{
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger { get; set; }

		/// <summary>The shape's box in local space (a point for a bare collider).</summary>
		internal virtual Bounds LocalBounds
		{
			get { return new Bounds(Vector3.zero, Vector3.zero); }
		}

		/// <summary>The world axis-aligned box around the shape; empty while the collider is disabled or inactive, as in Unity.</summary>
		public Bounds bounds
		{
			get
			{
				if (!m_Enabled || gameObject == null || !gameObject.activeInHierarchy)
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				return Renderer.WorldBounds(transform, LocalBounds);
			}
		}

		/// <summary>Where the ray enters the shape (its world box for a box or a mesh), 0 when it starts inside.</summary>
		internal virtual bool IntersectRay(Ray ray, out float distance)
		{
			if (!bounds.IntersectRay(ray, out distance))
			{
				return false;
			}
			distance = Mathf.Max(distance, 0f);
			return true;
		}

		/// <summary>Where the ray enters the round shape of the given radius around the segment from a to b (a sphere when
		/// they are one point): at the segment's point nearest to the ray.</summary>
		internal static bool IntersectRound(Ray ray, Vector3 a, Vector3 b, float radius, out float distance)
		{
			distance = 0f;
			Vector3 d = ray.direction;
			Vector3 v = b - a;
			Vector3 w = ray.origin - a;
			float vv = Vector3.Dot(v, v);
			float dv = Vector3.Dot(d, v);
			float denom = vv - dv * dv;
			float s = 0f;
			if (vv > 1e-9f)
			{
				s = denom > 1e-9f ? Mathf.Clamp01((Vector3.Dot(v, w) - dv * Vector3.Dot(d, w)) / denom) : Mathf.Clamp01(Vector3.Dot(v, w) / vv);
			}
			Vector3 center = a + v * s;
			float along = Vector3.Dot(center - ray.origin, d);
			float across = (ray.origin + d * along - center).sqrMagnitude;
			if (across > radius * radius)
			{
				return false;
			}
			float half = Mathf.Sqrt(radius * radius - across);
			if (along + half < 0f)
			{
				return false;
			}
			distance = Mathf.Max(along - half, 0f);
			return true;
		}

		// The largest scale of the object's axes, that a round shape's radius grows by
		internal float RadiusScale
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds
		{
			get { return new Bounds(center, size); }
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }

		public float radius { get; set; } = 0.5f;

		internal override Bounds LocalBounds
		{
			get { return new Bounds(center, Vector3.one * (radius * 2f)); }
		}

		internal override bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 world = transform.TransformPoint(center);
			return IntersectRound(ray, world, world, radius * RadiusScale, out distance);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }

		public float radius { get; set; } = 0.5f;

		public float height { get; set; } = 2f;

		/// <summary>The axis of the height: 0 = x, 1 = y, 2 = z.</summary>
		public int direction { get; set; } = 1;

		internal override Bounds LocalBounds
		{
			get
			{
				float width = radius * 2f;
				float length = Mathf.Max(height, width);
				return new Bounds(center, new Vector3(direction == 0 ? length : width, direction == 1 ? length : width, direction == 2 ? length : width));
			}
		}

		internal override bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 axis = direction == 0 ? Vector3.right : (direction == 2 ? Vector3.forward : Vector3.up);
			float half = Mathf.Max(height * 0.5f - radius, 0f);
			Vector3 a = transform.TransformPoint(center - axis * half);
			Vector3 b = transform.TransformPoint(center + axis * half);
			return IntersectRound(ray, a, b, radius * RadiusScale, out distance);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override Bounds LocalBounds
		{
			get { return sharedMesh == null ? base.LocalBounds : sharedMesh.bounds; }
		}
	}

	/// <summary>Holds what is set on it; without a physics scene it moves only where it is told to.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }

		public float mass { get; set; } = 1f;

		public bool isKinematic { get; set; }

		public bool useGravity { get; set; } = true;

		/// <summary>Changes the velocity at once by what the force would add in one physics step.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force:
					velocity += force * (Time.fixedDeltaTime / Mathf.Max(mass, 1e-7f));
					break;
				case ForceMode.Acceleration:
					velocity += force * Time.fixedDeltaTime;
					break;
				case ForceMode.Impulse:
					velocity += force / Mathf.Max(mass, 1e-7f);
					break;
				default:
					velocity += force;
					break;
			}
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}
	}

	public struct LayerMask
	{
		// The layers of a default Unity project; the game's own ones are added by name as they are asked for.
		private static readonly string[] s_Layers = new string[32];

		private int m_Mask;

		static LayerMask()
		{
			s_Layers[0] = "Default";
			s_Layers[1] = "TransparentFX";
			s_Layers[2] = "Ignore Raycast";
			s_Layers[4] = "Water";
			s_Layers[5] = "UI";
		}

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask = new LayerMask();
			mask.m_Mask = intVal;
			return mask;
		}

		/// <summary>The host names a user layer (8 and up) as the project's layer settings do, for the layers that the
		/// game's code knows by number (in the masks of its raycasts) as well as by name.</summary>
		public static void SetLayerName(int layer, string layerName)
		{
			if (layer < 8 || layer >= s_Layers.Length)
			{
				throw new ArgumentException("Layer " + layer + " is not a user layer.");
			}
			for (int i = 8; i < s_Layers.Length; i++)
			{
				if (s_Layers[i] == layerName)
				{
					s_Layers[i] = null;
				}
			}
			s_Layers[layer] = layerName;
		}

		/// <summary>The layer's index; a name not yet known takes the first free user layer (8 and up), as the
		/// project's layer settings are not part of the scripts; -1 when all are taken.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			for (int i = 0; i < s_Layers.Length; i++)
			{
				if (s_Layers[i] == layerName)
				{
					return i;
				}
			}
			for (int i = 8; i < s_Layers.Length; i++)
			{
				if (s_Layers[i] == null)
				{
					s_Layers[i] = layerName;
					return i;
				}
			}
			return -1;
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < s_Layers.Length ? s_Layers[layer] ?? string.Empty : string.Empty;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}

	public static class Physics
	{
		private static readonly HashSet<int> s_IgnoredPairs = new HashSet<int>();

		public const int IgnoreRaycastLayer = 4;

		public const int DefaultRaycastLayers = -5;

		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		#region Raycast

		public static bool Raycast(Vector3 origin, Vector3 direction)
		{
			RaycastHit hitInfo;
			return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hitInfo;
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray)
		{
			RaycastHit hitInfo;
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hitInfo;
			return Raycast(ray, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		/// <summary>The nearest collider the ray meets within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			if (hits.Length == 0)
			{
				return false;
			}
			hitInfo = hits[0];
			for (int i = 1; i < hits.Length; i++)
			{
				if (hits[i].distance < hitInfo.distance)
				{
					hitInfo = hits[i];
				}
			}
			return true;
		}

		/// <summary>Every collider the ray meets within maxDistance: the enabled colliders of active objects whose layer
		/// is in the mask, each hit where the ray enters its shape.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject root in GameObject.SceneRoots())
			{
				if (root == null || !root.activeInHierarchy)
				{
					continue;
				}
				foreach (Collider collider in root.GetComponentsInChildren<Collider>())
				{
					float distance;
					if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0
						|| !collider.IntersectRay(ray, out distance))
					{
						continue;
					}
					if (distance > maxDistance)
					{
						continue;
					}
					RaycastHit hit = new RaycastHit();
					hit.m_Collider = collider;
					hit.distance = distance;
					hit.point = ray.GetPoint(distance);
					hit.normal = -ray.direction;
					hits.Add(hit);
				}
			}
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return new RaycastHit[0];
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return new Collider[0];
		}

		#endregion

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
			if (ignore)
			{
				s_IgnoredPairs.Add(key);
			}
			else
			{
				s_IgnoredPairs.Remove(key);
			}
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return s_IgnoredPairs.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
		}
	}
}
