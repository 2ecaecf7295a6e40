// Stand-in for the Unity engine: AssetBundle and its requests. There are no bundles: loading one gives null, and
// a bundle holds no assets.
using System;

namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset
		{
			get { return m_Asset; }
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_AssetBundle;

		public AssetBundle assetBundle
		{
			get { return m_AssetBundle; }
		}
	}

	public sealed class AssetBundle : Object
	{
		private AssetBundle()
		{
		}

		public static AssetBundle LoadFromFile(string path)
		{
			return null;
		}

		public static AssetBundle LoadFromMemory(byte[] binary, uint crc = 0)
		{
			return null;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc = 0, ulong offset = 0)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.Complete();
			return request;
		}

		public Object LoadAsset(string name)
		{
			return null;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return null;
		}

		public Object LoadAsset(string name, Type type)
		{
			return null;
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return LoadAssetAsync(name, typeof(Object));
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name)
		{
			return LoadAssetAsync(name, typeof(T));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.Complete();
			return request;
		}

		/// <summary>
		/// This stub ignores the argument and destroys only the bundle, whereas Unity, given true,
		/// also destroys the objects that were loaded from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			Destroy(this);
		}
	}
}
