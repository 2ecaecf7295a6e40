using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Description: Dựng model nhân vật (hero) từ các phần skin.
///     - Model gốc: Prefabs/Characters/[modelID] (bộ xương, Animator, và có thể vài SkinnedMeshRenderer sẵn).
///     - Phần skin: Prefabs/Characters/Skins/[modelID]/LOD[lod]/[skinID] (mỗi phần có SkinnedMeshRenderer),
///       skinID lấy từ CSkinManager.GetDefaultSkins hoặc từ dữ liệu của node ("1011|1012|...").
///     - Combine gộp mọi SkinnedMeshRenderer của model và của các phần skin thành một SkinnedMeshRenderer trên
///       object gốc của model (một lần vẽ), xương được gắn lại theo tên vào bộ xương của model.
/// Note: Implementing by Singleton pattern (the async load runs as a coroutine of its own object).
/// </summary>
public class CSkinnedMeshUtility : MonoBehaviour
{
	// ========================================
	// const - static variable

	private const string CHARACTER_PATH = "Prefabs/Characters/";
	private const string SKIN_PATH = "Prefabs/Characters/Skins/";

	/// <summary>
	/// LOD1 is the finest model, LOD3 the lightest (JAutoQualitySetting.EECharacterLOD).
	/// </summary>
	private const int MIN_LOD = 1;
	private const int MAX_LOD = 3;

	#region Singleton
	private static GameObject s_SingletonGameObject;

	private static object s_SingletonLock = new object();

	private static CSkinnedMeshUtility s_Instance = null;

	public static CSkinnedMeshUtility Instance
	{
		get
		{
			lock (s_SingletonLock)
			{
				if (s_Instance == null)
				{
					s_SingletonGameObject = new GameObject();
					s_SingletonGameObject.name = "CSkinnedMeshUtility";
					s_Instance = s_SingletonGameObject.AddComponent<CSkinnedMeshUtility>();
					DontDestroyOnLoad(s_SingletonGameObject);
				}
				return s_Instance;
			}
		}
	}
	#endregion

	// ========================================
	// public function

	/// <summary>
	/// Load the model of a character, combine its skins and hand the new object to callback (null when the
	/// model is missing). The load finishes in a later frame.
	/// </summary>
	/// <param name="lod">Level of detail of the skin parts</param>
	/// <param name="characterID">ID of the character (its model prefab has the same name)</param>
	/// <param name="skins">ID of each skin part</param>
	/// <param name="mergeSubMeshes">One material for the whole model instead of one per part</param>
	/// <param name="useMatrices">Place each part's vertices by its transform under the model</param>
	/// <param name="layerName">Layer given to the whole model</param>
	public void LoadAcsync(int lod, string characterID, string[] skins, bool mergeSubMeshes, bool useMatrices, string layerName,
		Action<GameObject, object> callback, object extraData = null)
	{
		StartCoroutine(_LoadAcsync(lod, characterID, skins, mergeSubMeshes, useMatrices, layerName, callback, extraData));
	}

	/// <summary>
	/// Combine the SkinnedMeshRenderers under root and those of the skin parts into one SkinnedMeshRenderer on
	/// root. The former renderers under root are removed.
	/// </summary>
	/// <param name="root">Instance of the model</param>
	/// <param name="lod">Level of detail of the skin parts</param>
	/// <param name="modelID">ID of the model</param>
	/// <param name="skins">ID of each skin part (may be null)</param>
	/// <param name="mergeSubMeshes">One material for the whole model instead of one per part</param>
	/// <param name="useMatrices">Place each part's vertices by its transform under the model</param>
	public void Combine(GameObject root, int lod, string modelID, string[] skins, bool mergeSubMeshes = false, bool useMatrices = false)
	{
		if (root == null)
		{
			Debug.LogError("[CSkinnedMeshUtility] Combine. Root of model " + modelID + " is null.");
			return;
		}

		lod = Mathf.Clamp(lod, MIN_LOD, MAX_LOD);

		// Bones of the model, by name
		Dictionary<string, Transform> dicBones = new Dictionary<string, Transform>();
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
		{
			if (!dicBones.ContainsKey(t.name))
			{
				dicBones.Add(t.name, t);
			}
		}

		// Sources: the model's own renderers, then the skin parts
		List<SkinnedMeshRenderer> lsOwnRenderers = new List<SkinnedMeshRenderer>(root.GetComponentsInChildren<SkinnedMeshRenderer>(true));
		CombineBuffer buffer = new CombineBuffer();
		for (int i = 0; i < lsOwnRenderers.Count; i++)
		{
			buffer.Add(lsOwnRenderers[i], root.transform, dicBones, mergeSubMeshes, useMatrices);
		}

		if (skins != null)
		{
			for (int i = 0; i < skins.Length; i++)
			{
				if (string.IsNullOrEmpty(skins[i]))
				{
					continue;
				}

				string path = SKIN_PATH + modelID + "/LOD" + lod + "/" + skins[i];
				GameObject part = CDlcUtility.GetPrefab(path, ".prefab") as GameObject;
				if (part == null)
				{
					Debug.LogWarning("[CSkinnedMeshUtility] Combine. Skin " + path + " is not found.");
					continue;
				}

				SkinnedMeshRenderer[] partRenderers = part.GetComponentsInChildren<SkinnedMeshRenderer>(true);
				for (int j = 0; j < partRenderers.Length; j++)
				{
					buffer.Add(partRenderers[j], part.transform, dicBones, mergeSubMeshes, useMatrices);
				}
			}
		}

		// The combined renderer lives on the root of the model
		SkinnedMeshRenderer combined = root.GetComponent<SkinnedMeshRenderer>();
		if (combined == null)
		{
			combined = root.AddComponent<SkinnedMeshRenderer>();
		}
		buffer.Apply(combined, modelID);

		for (int i = 0; i < lsOwnRenderers.Count; i++)
		{
			if (lsOwnRenderers[i] != combined)
			{
				Destroy(lsOwnRenderers[i]);
			}
		}
	}

	// ========================================
	// private function

	private IEnumerator _LoadAcsync(int lod, string characterID, string[] skins, bool mergeSubMeshes, bool useMatrices, string layerName,
		Action<GameObject, object> callback, object extraData)
	{
		AsyncOperation request = CDlcUtility.GetPrefabAcsyncV2(CHARACTER_PATH + characterID);
		yield return request;

		UnityEngine.Object asset = null;
		if (request is ResourceRequest)
		{
			asset = ((ResourceRequest)request).asset;
		}
		else if (request is AssetBundleRequest)
		{
			asset = ((AssetBundleRequest)request).asset;
		}

		GameObject model = null;
		if (asset != null)
		{
			model = Instantiate(asset) as GameObject;
		}

		if (model == null)
		{
			Debug.LogError("[CSkinnedMeshUtility] LoadAcsync. Model " + CHARACTER_PATH + characterID + " is not found.");
		}
		else
		{
			model.name = characterID;
			Combine(model, lod, characterID, skins, mergeSubMeshes, useMatrices);
			SetLayer(model.transform, layerName);
		}

		if (callback != null)
		{
			callback(model, extraData);
		}
	}

	private static void SetLayer(Transform root, string layerName)
	{
		if (string.IsNullOrEmpty(layerName))
		{
			return;
		}

		int layer = LayerMask.NameToLayer(layerName);
		if (layer < 0)
		{
			Debug.LogWarning("[CSkinnedMeshUtility] Layer " + layerName + " is not found.");
			return;
		}

		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Mesh, materials and bones gathered from the renderers to combine.
	/// </summary>
	private sealed class CombineBuffer
	{
		private List<Vector3> m_lsVertices = new List<Vector3>();
		private List<Vector3> m_lsNormals = new List<Vector3>();
		private List<Vector2> m_lsUV = new List<Vector2>();
		private List<Color> m_lsColors = new List<Color>();
		private List<List<int>> m_lsSubMeshes = new List<List<int>>();
		private List<BoneWeight> m_lsBoneWeights = new List<BoneWeight>();
		private bool m_bHasNormals;
		private bool m_bHasUV;
		private bool m_bHasColors;
		private bool m_bHasBoneWeights;

		private List<Material> m_lsMaterials = new List<Material>();
		private List<Transform> m_lsBones = new List<Transform>();
		private List<Matrix4x4> m_lsBindposes = new List<Matrix4x4>();
		private Transform m_RootBone;

		private bool m_bHasBounds;
		private Bounds m_Bounds;

		public void Add(SkinnedMeshRenderer source, Transform sourceRoot, Dictionary<string, Transform> dicBones, bool mergeSubMeshes, bool useMatrices)
		{
			// Bones, bound again by name to the model's skeleton (a bone that it lacks stays the part's own), each with
			// its bind pose seen from the space the part's vertices are placed in
			Transform[] bones = source.bones;
			int[] boneMap = new int[bones.Length];
			Matrix4x4[] bindposes = source.sharedMesh != null ? source.sharedMesh.bindposes : new Matrix4x4[0];
			Matrix4x4 meshFromModel = useMatrices ? source.transform.worldToLocalMatrix * sourceRoot.localToWorldMatrix : Matrix4x4.identity;
			for (int i = 0; i < bones.Length; i++)
			{
				Transform bone = MapBone(bones[i], dicBones);
				if (bone == null)
				{
					bone = bones[i];
				}
				if (bone == null)
				{
					continue;
				}
				boneMap[i] = m_lsBones.IndexOf(bone);
				if (boneMap[i] < 0)
				{
					boneMap[i] = m_lsBones.Count;
					m_lsBones.Add(bone);
					m_lsBindposes.Add((i < bindposes.Length ? bindposes[i] : bones[i].worldToLocalMatrix * source.transform.localToWorldMatrix) * meshFromModel);
				}
			}

			AddMesh(source, sourceRoot, useMatrices, boneMap, mergeSubMeshes);

			// Materials
			Material[] materials = source.sharedMaterials;
			for (int i = 0; i < materials.Length; i++)
			{
				if (materials[i] == null)
				{
					continue;
				}
				if (mergeSubMeshes && m_lsMaterials.Count > 0)
				{
					break;
				}
				m_lsMaterials.Add(materials[i]);
			}

			if (m_RootBone == null)
			{
				m_RootBone = MapBone(source.rootBone, dicBones);
			}

			// Bounds, in the space of the model
			Bounds local = source.localBounds;
			if (useMatrices)
			{
				local = new Bounds(sourceRoot.InverseTransformPoint(source.transform.TransformPoint(local.center)), local.size);
			}
			if (m_bHasBounds)
			{
				m_Bounds.Encapsulate(local);
			}
			else
			{
				m_Bounds = local;
				m_bHasBounds = true;
			}
		}

		public void Apply(SkinnedMeshRenderer target, string modelID)
		{
			Mesh mesh = null;
			if (m_lsVertices.Count > 0)
			{
				mesh = new Mesh();
				mesh.name = modelID + "_Combined";
				mesh.SetVertices(m_lsVertices);
				if (m_bHasNormals)
				{
					mesh.SetNormals(m_lsNormals);
				}
				if (m_bHasUV)
				{
					mesh.SetUVs(0, m_lsUV);
				}
				if (m_bHasColors)
				{
					mesh.SetColors(m_lsColors);
				}
				mesh.subMeshCount = m_lsSubMeshes.Count;
				for (int i = 0; i < m_lsSubMeshes.Count; i++)
				{
					mesh.SetTriangles(m_lsSubMeshes[i], i);
				}
				if (m_bHasBoneWeights)
				{
					mesh.boneWeights = m_lsBoneWeights.ToArray();
				}
				mesh.bindposes = m_lsBindposes.ToArray();
				mesh.RecalculateBounds();
			}

			target.sharedMesh = mesh;
			target.sharedMaterials = m_lsMaterials.ToArray();
			target.bones = m_lsBones.ToArray();
			target.rootBone = m_RootBone;
			target.localBounds = mesh != null ? mesh.bounds : m_Bounds;
			target.enabled = true;
		}

		private void AddMesh(SkinnedMeshRenderer source, Transform sourceRoot, bool useMatrices, int[] boneMap, bool mergeSubMeshes)
		{
			Mesh mesh = source.sharedMesh;
			if (mesh == null)
			{
				return;
			}

			Vector3[] vertices = mesh.vertices;
			Vector3[] normals = mesh.normals;
			Vector2[] uv = mesh.uv;
			Color[] colors = mesh.colors;
			BoneWeight[] weights = mesh.boneWeights;
			int offset = m_lsVertices.Count;

			// A channel that one part has and another lacks is filled with defaults.
			if (normals.Length == vertices.Length && normals.Length > 0 && !m_bHasNormals)
			{
				m_bHasNormals = true;
				FillTo(m_lsNormals, offset, Vector3.zero);
			}
			if (uv.Length == vertices.Length && uv.Length > 0 && !m_bHasUV)
			{
				m_bHasUV = true;
				FillTo(m_lsUV, offset, Vector2.zero);
			}
			if (colors.Length == vertices.Length && colors.Length > 0 && !m_bHasColors)
			{
				m_bHasColors = true;
				FillTo(m_lsColors, offset, Color.white);
			}
			if (weights.Length == vertices.Length && weights.Length > 0 && !m_bHasBoneWeights)
			{
				m_bHasBoneWeights = true;
				FillTo(m_lsBoneWeights, offset, new BoneWeight { weight0 = 1f });
			}

			for (int i = 0; i < vertices.Length; i++)
			{
				Vector3 v = vertices[i];
				Vector3 n = i < normals.Length ? normals[i] : Vector3.zero;
				if (useMatrices)
				{
					v = sourceRoot.InverseTransformPoint(source.transform.TransformPoint(v));
					n = sourceRoot.InverseTransformDirection(source.transform.TransformDirection(n));
				}
				m_lsVertices.Add(v);
				if (m_bHasNormals)
				{
					m_lsNormals.Add(n);
				}
				if (m_bHasUV)
				{
					m_lsUV.Add(i < uv.Length ? uv[i] : Vector2.zero);
				}
				if (m_bHasColors)
				{
					m_lsColors.Add(i < colors.Length ? colors[i] : Color.white);
				}
				if (m_bHasBoneWeights)
				{
					m_lsBoneWeights.Add(i < weights.Length ? MapWeight(weights[i], boneMap) : new BoneWeight { weight0 = 1f });
				}
			}

			// Each sub-mesh of the part keeps its own material unless they are merged into one
			for (int s = 0; s < mesh.subMeshCount; s++)
			{
				if (!mergeSubMeshes || m_lsSubMeshes.Count == 0)
				{
					m_lsSubMeshes.Add(new List<int>());
				}
				List<int> target = m_lsSubMeshes[m_lsSubMeshes.Count - 1];
				int[] triangles = mesh.GetTriangles(s);
				for (int i = 0; i < triangles.Length; i++)
				{
					target.Add(triangles[i] + offset);
				}
			}
		}

		// The part's bone indices as indices of the combined bones
		private static BoneWeight MapWeight(BoneWeight weight, int[] boneMap)
		{
			weight.boneIndex0 = weight.boneIndex0 < boneMap.Length ? boneMap[weight.boneIndex0] : 0;
			weight.boneIndex1 = weight.boneIndex1 < boneMap.Length ? boneMap[weight.boneIndex1] : 0;
			weight.boneIndex2 = weight.boneIndex2 < boneMap.Length ? boneMap[weight.boneIndex2] : 0;
			weight.boneIndex3 = weight.boneIndex3 < boneMap.Length ? boneMap[weight.boneIndex3] : 0;
			return weight;
		}

		private static void FillTo<T>(List<T> list, int count, T value)
		{
			while (list.Count < count)
			{
				list.Add(value);
			}
		}

		private static Transform MapBone(Transform bone, Dictionary<string, Transform> dicBones)
		{
			if (bone == null)
			{
				return null;
			}
			Transform mapped;
			return dicBones.TryGetValue(bone.name, out mapped) ? mapped : null;
		}
	}
}
