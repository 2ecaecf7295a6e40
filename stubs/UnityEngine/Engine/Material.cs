// Stand-in for the Unity engine: Material and Shader, plain holders of their values (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		public Shader()
		{
		}

		/// <summary>There are no shader files: every name finds the one shader of that name.</summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				s_Shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		private readonly HashSet<string> m_Keywords = new HashSet<string>();

		private Shader m_Shader;

		/// <summary>A placeholder (Resources' blank art), on the standard shader.</summary>
		public Material() : this(Shader.Find("Standard"))
		{
		}

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = shader == null ? string.Empty : shader.name;
		}

		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		private T Get<T>(string name, T fallback)
		{
			object value;
			return m_Properties.TryGetValue(name, out value) && value is T ? (T)value : fallback;
		}

		/// <summary>True for the properties that were given a value (there is no shader source to read them from).</summary>
		public bool HasProperty(string name)
		{
			return m_Properties.ContainsKey(name) || m_Properties.ContainsKey(name + "_ST");
		}

		public void SetColor(string name, Color value)
		{
			m_Properties[name] = value;
		}

		public Color GetColor(string name)
		{
			return Get(name, Color.white);
		}

		public void SetFloat(string name, float value)
		{
			m_Properties[name] = value;
		}

		public float GetFloat(string name)
		{
			return Get(name, 0f);
		}

		public void SetInt(string name, int value)
		{
			SetFloat(name, value);
		}

		public int GetInt(string name)
		{
			return (int)GetFloat(name);
		}

		public void SetTexture(string name, Texture value)
		{
			m_Properties[name] = value;
		}

		public Texture GetTexture(string name)
		{
			return Get<Texture>(name, null);
		}

		// Offset and scale are kept as Unity keeps them: in the texture's "_ST" vector (scale xy, offset zw).
		public void SetTextureOffset(string name, Vector2 value)
		{
			Vector4 st = Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
			m_Properties[name + "_ST"] = new Vector4(st.x, st.y, value.x, value.y);
		}

		public Vector2 GetTextureOffset(string name)
		{
			Vector4 st = Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
			return new Vector2(st.z, st.w);
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			Vector4 st = Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
			m_Properties[name + "_ST"] = new Vector4(value.x, value.y, st.z, st.w);
		}

		public Vector2 GetTextureScale(string name)
		{
			Vector4 st = Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
			return new Vector2(st.x, st.y);
		}

		public void EnableKeyword(string keyword)
		{
			m_Keywords.Add(keyword);
		}

		public void DisableKeyword(string keyword)
		{
			m_Keywords.Remove(keyword);
		}

		public bool IsKeywordEnabled(string keyword)
		{
			return m_Keywords.Contains(keyword);
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<string, object> pair in mat.m_Properties)
			{
				m_Properties[pair.Key] = pair.Value;
			}
			m_Keywords.UnionWith(mat.m_Keywords);
		}
	}
}
