// Stand-in for the Unity engine: scenes. Engine scenes are not written: loading one destroys what is not kept
// (DontDestroyOnLoad), makes it the active scene and raises sceneLoaded, and the host recreates the scene's roots.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		private readonly string m_Name;

		private readonly int m_BuildIndex;

		internal Scene(string name, int buildIndex)
		{
			m_Name = name;
			m_BuildIndex = buildIndex;
		}

		public string name
		{
			get { return m_Name; }
		}

		public int buildIndex
		{
			get { return m_BuildIndex; }
		}

		public string path
		{
			get { return "Assets/Scenes/" + m_Name + ".unity"; }
		}

		/// <summary>
		/// True for any named Scene, even one already replaced, unlike Unity, where it is true only
		/// while the scene is loaded.
		/// </summary>
		public bool isLoaded
		{
			get { return m_Name != null; }
		}

		public bool IsValid()
		{
			return m_Name != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			return GameObject.SceneRoots().ToArray();
		}

		public static bool operator ==(Scene lhs, Scene rhs)
		{
			return lhs.m_Name == rhs.m_Name && lhs.m_BuildIndex == rhs.m_BuildIndex;
		}

		public static bool operator !=(Scene lhs, Scene rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			return other is Scene && this == (Scene)other;
		}

		public override int GetHashCode()
		{
			return m_Name == null ? 0 : m_Name.GetHashCode();
		}
	}

	public static class SceneManager
	{
		private static readonly List<string> s_BuildScenes = new List<string>();

		private static Scene s_Active = new Scene("Main", 0);

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static event UnityAction<Scene> sceneUnloaded;

		/// <summary>
		/// Always 1, even after an additive load, unlike Unity, which counts the loaded scenes.
		/// </summary>
		public static int sceneCount
		{
			get { return 1; }
		}

		public static int sceneCountInBuildSettings
		{
			get { return s_BuildScenes.Count; }
		}

		public static Scene GetActiveScene()
		{
			return s_Active;
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			PlayerLoop.AtFrameStart(() => Load(sceneName, IndexOf(sceneName), mode));
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadScene(NameOf(sceneBuildIndex), mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation operation = new AsyncOperation();
			LoadWhenAllowed(operation, sceneName, mode);
			return operation;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			return LoadSceneAsync(NameOf(sceneBuildIndex), mode);
		}

		private static void LoadWhenAllowed(AsyncOperation operation, string sceneName, LoadSceneMode mode)
		{
			PlayerLoop.AtFrameStart(() =>
			{
				if (!operation.allowSceneActivation)
				{
					operation.progress = 0.9f;
					LoadWhenAllowed(operation, sceneName, mode);
					return;
				}
				Load(sceneName, IndexOf(sceneName), mode);
				operation.Complete();
			});
		}

		/// <summary>
		/// An unknown name is appended here and then loads, unlike Unity, which refuses a scene
		/// missing from the build settings.
		/// </summary>
		private static int IndexOf(string sceneName)
		{
			int index = s_BuildScenes.IndexOf(sceneName);
			if (index < 0)
			{
				s_BuildScenes.Add(sceneName);
				index = s_BuildScenes.Count - 1;
			}
			return index;
		}

		private static string NameOf(int index)
		{
			return index >= 0 && index < s_BuildScenes.Count ? s_BuildScenes[index] : "Scene" + index;
		}

		private static void Load(string sceneName, int index, LoadSceneMode mode)
		{
			Scene previous = s_Active;
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in GameObject.SceneRoots())
				{
					if (!root.m_DontDestroyOnLoad)
					{
						root.DestroyNow();
					}
				}
				if (sceneUnloaded != null)
				{
					sceneUnloaded(previous);
				}
			}
			// This also runs for additive loads, unlike Unity, where an additively loaded scene
			// does not become active.
			s_Active = new Scene(sceneName, index);
			Time.LevelLoaded();
			foreach (GameObject root in GameObject.SceneRoots())
			{
				root.BroadcastMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
			}
			if (sceneLoaded != null)
			{
				sceneLoaded(s_Active, mode);
			}
		}
	}
}
