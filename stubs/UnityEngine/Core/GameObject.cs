// Stand-in for the Unity engine: GameObject, the tree of objects and their components.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		private static readonly List<GameObject> s_Roots = new List<GameObject>();

		internal readonly List<Component> m_Components = new List<Component>();

		internal bool m_Active = true;

		internal bool m_IsAsset;

		internal bool m_DontDestroyOnLoad;

		private string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			m_IsAsset = isAsset;
			Transform t = Transform.Create();
			t.m_GameObject = this;
			m_Components.Add(t);
			if (!isAsset)
			{
				s_Roots.Add(this);
			}
		}

		public Transform transform
		{
			get { return (Transform)m_Components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_Active; }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_Active || !InScene)
				{
					return false;
				}
				Transform parent = transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		internal bool ActiveInTree
		{
			get
			{
				if (!m_Active)
				{
					return false;
				}
				Transform parent = transform.parent;
				return parent == null || parent.gameObject.ActiveInTree;
			}
		}

		internal bool InScene
		{
			get { return !transform.root.gameObject.m_IsAsset; }
		}

		public bool isStatic { get; set; }

		/// <summary>
		/// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted here, and CompareTag just compares the strings. Unity throws
			// when a tag is set that is not defined in the project.
			set { m_Tag = value; }
		}

		public Scene scene
		{
			// This always gives the active scene. Unity gives the scene that the object itself
			// belongs to.
			get { return SceneManager.GetActiveScene(); }
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_Active == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_Active = value;
			bool isActive = activeInHierarchy;
			if (!wasActive && isActive)
			{
				Activate();
			}
			else if (wasActive && !isActive)
			{
				Deactivate();
			}
		}

		internal void Activate()
		{
			if (!activeInHierarchy || PlayerLoop.Suspended)
			{
				return;
			}
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && activeInHierarchy)
				{
					mb.ActivateBehaviour();
				}
			}
			foreach (Transform child in transform.m_Children.ToArray())
			{
				if (activeInHierarchy)
				{
					child.gameObject.Activate();
				}
			}
		}

		internal void Deactivate()
		{
			foreach (Transform child in transform.m_Children.ToArray())
			{
				if (child.gameObject.m_Active)
				{
					child.gameObject.Deactivate();
				}
			}
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.DeactivateBehaviour(true);
				}
			}
		}

		internal static List<GameObject> SceneRoots()
		{
			s_Roots.RemoveAll(go => go.m_Destroyed);
			return new List<GameObject>(s_Roots);
		}

		internal static void SetRoot(GameObject go, bool isRoot)
		{
			s_Roots.Remove(go);
			if (isRoot && !go.m_IsAsset && !go.m_Destroyed)
			{
				s_Roots.Add(go);
			}
		}

		internal static int RootIndex(GameObject go)
		{
			return s_Roots.IndexOf(go);
		}

		internal static void MoveRoot(GameObject go, int index)
		{
			if (s_Roots.Remove(go))
			{
				s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), go);
			}
		}

		#region Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return transform;
			}
			if (componentType == typeof(RectTransform) || componentType.IsSubclassOf(typeof(RectTransform)))
			{
				return transform.ToRectTransform();
			}
			// DisallowMultipleComponent is never checked here, so a second copy of such a
			// component is added. Unity refuses to add it and returns null.
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (needed != null && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			Component component = CreateComponent(componentType, this);
			m_Components.Add(component);
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb != null && activeInHierarchy && !PlayerLoop.Suspended)
			{
				mb.ActivateBehaviour();
			}
			return component;
		}

		internal static Component CreateComponent(Type componentType, GameObject owner)
		{
			if (componentType.IsAbstract)
			{
				throw new ArgumentException("Cannot add component of abstract type " + componentType.Name);
			}
			Component component = (Component)RuntimeHelpers.GetUninitializedObject(componentType);
			component.m_GameObject = owner;
			ConstructorInfo ctor = componentType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
			{
				ctor.Invoke(component, null);
			}
			component.m_GameObject = owner;
			return component;
		}

		public Component AddComponent(string className)
		{
			Type type = ComponentTypes.Find(className);
			return type == null ? null : AddComponent(type);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (c.GetType().Name == type && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return Cast<T>(GetComponents(typeof(T)));
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Transform t in transform.SelfAndDescendants())
			{
				if (includeInactive || t.gameObject.activeInHierarchy || (t.gameObject.m_IsAssetTree && t.gameObject.ActiveInTree))
				{
					Component c = t.gameObject.GetComponent(type);
					if (c != null)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> result = new List<Component>();
			foreach (Transform t in transform.SelfAndDescendants())
			{
				if (includeInactive || t.gameObject.activeInHierarchy || (t.gameObject.m_IsAssetTree && t.gameObject.ActiveInTree))
				{
					result.AddRange(t.gameObject.GetComponents(type));
				}
			}
			return result.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			// Ancestors are searched whether or not they are active. Unity by default skips
			// components on inactive objects.
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<Component> result = new List<Component>();
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					result.AddRange(t.gameObject.GetComponents(typeof(T)));
				}
			}
			return Cast<T>(result.ToArray());
		}

		private bool m_IsAssetTree
		{
			get { return !InScene; }
		}

		private static T[] Cast<T>(Component[] components)
		{
			T[] result = new T[components.Length];
			for (int i = 0; i < components.Length; i++)
			{
				result[i] = (T)(object)components[i];
			}
			return result;
		}

		#endregion

		#region Messages

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.isActiveAndEnabled)
				{
					received |= LifeCycle.InvokeByName(mb, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				// The options argument is ignored, so a message that no one receives is never
				// reported here. Unity logs an error when RequireReceiver is given and nothing
				// receives the message.
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (Transform t in transform.SelfAndDescendants())
			{
				if (t.gameObject.activeInHierarchy)
				{
					// As in SendMessageUpwards, the options argument has no effect here, unlike
					// Unity, where RequireReceiver reports a message that reaches no receiver.
					t.gameObject.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		#endregion

		#region Find

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string path = fromRoot ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (GameObject root in SceneRoots())
			{
				IEnumerable<Transform> candidates = fromRoot ? new Transform[] { root.transform } : root.transform.SelfAndDescendants();
				foreach (Transform t in candidates)
				{
					if (t.name != first || !t.gameObject.activeInHierarchy)
					{
						continue;
					}
					Transform found = rest == null ? t : t.Find(rest);
					if (found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined just gives an empty array in this stub, unlike Unity,
			// which throws.
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject root in SceneRoots())
			{
				foreach (Transform t in root.transform.SelfAndDescendants())
				{
					if (t.gameObject.activeInHierarchy && t.gameObject.m_Tag == tag)
					{
						result.Add(t.gameObject);
					}
				}
			}
			return result.ToArray();
		}

		#endregion

		internal override void DestroyNow()
		{
			if (m_Destroyed)
			{
				return;
			}
			if (activeInHierarchy)
			{
				Deactivate();
			}
			foreach (Transform t in new List<Transform>(transform.SelfAndDescendants()))
			{
				foreach (Component c in t.gameObject.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						mb.DestroyBehaviour();
					}
					c.m_Destroyed = true;
				}
				t.gameObject.m_Destroyed = true;
			}
			Transform parent = transform.parent;
			if (parent != null)
			{
				parent.m_Children.Remove(transform);
				transform.m_Parent = null;
			}
			s_Roots.Remove(this);
		}
	}

	internal static class ComponentTypes
	{
		private static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();

		public static Type Find(string simpleName)
		{
			Type found;
			if (s_Cache.TryGetValue(simpleName, out found))
			{
				return found;
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					if (type != null && (type.Name == simpleName || type.FullName == simpleName) && typeof(Component).IsAssignableFrom(type))
					{
						found = type;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_Cache[simpleName] = found;
			return found;
		}
	}
}
