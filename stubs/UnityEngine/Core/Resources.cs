// Stand-in for the Unity engine: Resources, read from the Resources folder beside the program (src/Resources,
// copied to the output). Text files load as TextAsset, a ".prefab" view as a GameObject (PrefabView), a
// ".controller" as an Animator's controller (Animator.cs), and missing art (Sprite, Texture2D, AudioClip,
// Material, ...) as a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset
		{
			get { return m_Asset; }
		}
	}

	public static class Resources
	{
		private static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };

		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		internal static string RootPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			string key = systemTypeInstance.FullName + "|" + path;
			Object cached;
			if (s_Loaded.TryGetValue(key, out cached) && cached != null)
			{
				return cached;
			}
			Object asset = LoadFromDisk(path, systemTypeInstance);
			if (asset != null)
			{
				s_Loaded[key] = asset;
			}
			return asset;
		}

		private static Object LoadFromDisk(string path, Type type)
		{
			string file = Path.Combine(RootPath, path.Replace('\\', '/'));
			bool anyType = type == typeof(Object);
			if (anyType || type == typeof(TextAsset))
			{
				foreach (string extension in s_TextExtensions)
				{
					if (File.Exists(file + extension))
					{
						TextAsset text = new TextAsset(File.ReadAllBytes(file + extension));
						text.name = Path.GetFileName(path);
						return text;
					}
				}
			}
			if ((anyType || type == typeof(Audio.AudioMixer)) && File.Exists(file + ".mixer"))
			{
				Audio.AudioMixer mixer = new Audio.AudioMixer(File.ReadAllLines(file + ".mixer"));
				mixer.name = Path.GetFileName(path);
				return mixer;
			}
			if (type == typeof(RuntimeAnimatorController) && File.Exists(file + ".controller"))
			{
				RuntimeAnimatorController controller = new RuntimeAnimatorController(File.ReadAllLines(file + ".controller"));
				controller.name = Path.GetFileName(path);
				return controller;
			}
			if (anyType || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (File.Exists(file + ".prefab"))
				{
					if (type == typeof(GameObject))
					{
						return PrefabView.Parse(File.ReadAllLines(file + ".prefab"), Path.GetFileName(path));
					}
					GameObject prefab = (GameObject)Load(path, typeof(GameObject));
					return anyType ? prefab : prefab.GetComponent(type);
				}
				return null;
			}
			if (type == typeof(TextAsset) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
			{
				return null;
			}
			// Unity returns null for a path with no asset, whereas here any other Object type with
			// a public parameterless constructor gets a new blank instance named after the path.
			Object placeholder = (Object)Activator.CreateInstance(type);
			placeholder.name = Path.GetFileName(path);
			return placeholder;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			Array.Copy(all, result, all.Length);
			return result;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> result = new List<Object>();
			string folder = Path.Combine(RootPath, path.Replace('\\', '/'));
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder))
				{
					string relative = Path.Combine(path, Path.GetFileNameWithoutExtension(file)).Replace('\\', '/');
					Object asset = Load(relative, systemTypeInstance);
					if (asset != null && systemTypeInstance.IsInstanceOfType(asset) && !result.Contains(asset))
					{
						result.Add(asset);
					}
				}
			}
			return result.ToArray();
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			// The asset is loaded at once and the request is already complete when returned,
			// whereas Unity's request completes asynchronously.
			request.m_Asset = Load(path, type);
			request.Complete();
			return request;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> pair in s_Loaded)
			{
				if (ReferenceEquals(pair.Value, assetToUnload))
				{
					keys.Add(pair.Key);
				}
			}
			foreach (string key in keys)
			{
				s_Loaded.Remove(key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded and the operation is already complete, whereas Unity frees the
			// assets nothing references.
			AsyncOperation operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}
	}
}
