// Stand-in for the Unity engine: colliders, Rigidbody and Physics as plain holders of their values. There is no
// physics scene: a raycast hits nothing and an overlap finds nothing.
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
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray)
		{
			return false;
		}

		public static bool Raycast(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return new RaycastHit[0];
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return new RaycastHit[0];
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
