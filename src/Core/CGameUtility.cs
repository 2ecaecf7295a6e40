using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using MOBA;

/// <summary>
/// Helpers of the whole game: object lookups, conversions of the config strings, the logical
/// (seeded) randomness of a match and the resource loading.
/// The combat helpers, which need the battle classes, are in CGameUtility.Battle.cs.
/// </summary>
public static partial class CGameUtility
{
	#region Object Lookups
	/// <summary>
	/// Finds a descendant of root (children, grand children, ... inactive ones too) by its name.
	/// The search goes level by level, so the shallowest match wins. The root itself is not tested.
	/// </summary>
	/// <returns>The object found, or null for a null root or a missing name.</returns>
	public static GameObject FindObject(this GameObject root, string name)
	{
		if (root == null || name == null)
		{
			return null;
		}

		Queue<Transform> queue = new Queue<Transform>();
		queue.Enqueue(root.transform);
		while (queue.Count > 0)
		{
			Transform parent = queue.Dequeue();
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				if (child.name == name)
				{
					return child.gameObject;
				}
				queue.Enqueue(child);
			}
		}
		return null;
	}

	/// <summary>
	/// Finds a direct child of root (inactive ones too) by its name.
	/// </summary>
	/// <returns>The child found, or null for a null root or a missing name.</returns>
	public static GameObject FindObjectChild(this GameObject root, string name)
	{
		if (root == null || name == null)
		{
			return null;
		}

		Transform parent = root.transform;
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the first descendant of root (searched as FindObject does) whose name starts with prefix.
	/// </summary>
	/// <returns>The object found, or null for a null root or when no name starts with prefix.</returns>
	public static GameObject FindObjectStartWith(this GameObject root, string prefix)
	{
		if (root == null || prefix == null)
		{
			return null;
		}

		Queue<Transform> queue = new Queue<Transform>();
		queue.Enqueue(root.transform);
		while (queue.Count > 0)
		{
			Transform parent = queue.Dequeue();
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				if (child.name.StartsWith(prefix, StringComparison.Ordinal))
				{
					return child.gameObject;
				}
				queue.Enqueue(child);
			}
		}
		return null;
	}

	/// <summary>
	/// Puts obj under the scene root named rootName (created when it does not exist yet).
	/// </summary>
	public static void OrganizeHierarchy(this string rootName, GameObject obj)
	{
		if (obj == null)
		{
			return;
		}

		obj.transform.parent = _GetOrCreateRoot(rootName).transform;
	}

	/// <summary>
	/// Puts an entity's object under rootName/type (e.g. GameManager/Character), both created when missing.
	/// </summary>
	public static void OrganizeHierarchy(string rootName, EEntityType type, GameObject obj)
	{
		if (obj == null)
		{
			return;
		}

		GameObject root = _GetOrCreateRoot(rootName);
		string groupName = type.ToString();
		GameObject group = FindObjectChild(root, groupName);
		if (group == null)
		{
			group = new GameObject(groupName);
			group.transform.SetParent(root.transform, false);
		}
		obj.transform.parent = group.transform;
	}

	private static GameObject _GetOrCreateRoot(string rootName)
	{
		if (string.IsNullOrEmpty(rootName))
		{
			rootName = "GameManager";
		}

		GameObject root = GameObject.Find(rootName);
		if (root == null)
		{
			root = new GameObject(rootName);
		}
		return root;
	}

	/// <summary>
	/// True once the animator's current state (layer 0) is stateName and has played to its end.
	/// A missing or disabled animator has nothing to wait for: true.
	/// </summary>
	public static bool CheckAnimationDone(Animator animator, string stateName)
	{
		if (animator == null || !animator.isActiveAndEnabled)
		{
			return true;
		}

		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		return info.IsName(stateName) && info.normalizedTime >= 1.0f;
	}
	#endregion

	#region Conversions
	/// <summary>
	/// The name to show of an account name: names are kept as "prefix:name" (the login type or server
	/// before the colon); the part after the first colon is shown. A name without a colon is shown as is.
	/// </summary>
	public static string ConvertName(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return string.Empty;
		}

		int index = name.IndexOf(':');
		return index >= 0 ? name.Substring(index + 1) : name;
	}

	/// <summary>
	/// Seconds as a clock: "mm:ss", or "hh:mm:ss" from one hour on. Negative times show as "00:00".
	/// </summary>
	public static string ConvertTime(int seconds)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}

		int hours = seconds / 3600;
		int minutes = (seconds % 3600) / 60;
		int secs = seconds % 60;
		if (hours > 0)
		{
			return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
		}
		return string.Format("{0:00}:{1:00}", minutes, secs);
	}

	/// <summary>
	/// value rounded to the given number of decimals (halves away from zero).
	/// </summary>
	public static float Round(float value, int digits)
	{
		return (float)Math.Round((double)value, digits, MidpointRounding.AwayFromZero);
	}

	/// <summary>
	/// "x y z" (with separator between the components) to a Vector3. Missing components are 0.
	/// </summary>
	public static Vector3 ConvertStringToVector3(string data, char separator)
	{
		Vector3 result = Vector3.zero;
		if (string.IsNullOrEmpty(data))
		{
			return result;
		}

		string[] values = data.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
		if (values.Length > 0)
		{
			result.x = _ParseFloat(values[0]);
		}
		if (values.Length > 1)
		{
			result.y = _ParseFloat(values[1]);
		}
		if (values.Length > 2)
		{
			result.z = _ParseFloat(values[2]);
		}
		return result;
	}

	/// <summary>
	/// "x y z|x y z|..." (itemSeparator between the vectors, componentSeparator inside one) to Vector3s.
	/// Empty items are skipped, so an empty string gives an empty array.
	/// </summary>
	public static Vector3[] ConvertStringToArrayVector3(string data, char itemSeparator, char componentSeparator)
	{
		List<Vector3> result = new List<Vector3>();
		foreach (string item in _SplitItems(data, itemSeparator))
		{
			result.Add(ConvertStringToVector3(item, componentSeparator));
		}
		return result.ToArray();
	}

	/// <summary>
	/// "1|2|3" to ints. Empty items are skipped, so an empty string gives an empty array.
	/// </summary>
	public static int[] ConvertStringToArrayInt(string data, char separator)
	{
		List<int> result = new List<int>();
		foreach (string item in _SplitItems(data, separator))
		{
			result.Add(int.Parse(item, NumberStyles.Integer, CultureInfo.InvariantCulture));
		}
		return result.ToArray();
	}

	/// <summary>
	/// "1|2|3" to ushorts. Empty items are skipped, so an empty string gives an empty array.
	/// </summary>
	public static ushort[] ConvertStringToArrayUShort(string data, char separator)
	{
		List<ushort> result = new List<ushort>();
		foreach (string item in _SplitItems(data, separator))
		{
			result.Add(ushort.Parse(item, NumberStyles.Integer, CultureInfo.InvariantCulture));
		}
		return result.ToArray();
	}

	/// <summary>
	/// ints to "1|2|3" (the reverse of ConvertStringToArrayInt). Null or empty gives "".
	/// </summary>
	public static string ConvertArrayIntToString(int[] values, char separator)
	{
		if (values == null || values.Length == 0)
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < values.Length; i++)
		{
			if (i > 0)
			{
				sb.Append(separator);
			}
			sb.Append(values[i].ToString(CultureInfo.InvariantCulture));
		}
		return sb.ToString();
	}

	/// <summary>
	/// strings to "a|b|c". Null or empty gives "".
	/// </summary>
	public static string ConvertArrayStringToString(string[] values, char separator)
	{
		if (values == null || values.Length == 0)
		{
			return string.Empty;
		}

		return string.Join(separator.ToString(), values);
	}

	/// <summary>
	/// The attribute fields (EEntityDataFields as int) that the hero screens list for a hero of the
	/// given element, in their order; a 0 marks a blank line between two groups.
	/// </summary>
	public static int[] GetAttributeDisplay(EElemental element)
	{
		if (element < EElemental.Physical || element >= EElemental.Count)
		{
			element = EElemental.Physical;
		}

		List<int> result = new List<int>();
		result.Add((int)EEntityDataFields.HP);
		result.Add((int)EEntityDataFields.HPRegen);
		result.Add((int)EEntityDataFields.Damage_Physical);
		if (element != EElemental.Physical)
		{
			result.Add((int)_GetField("Damage_", element));
		}
		result.Add((int)_GetField("DamagePower_", element));
		result.Add((int)_GetField("SkillPower_", element));
		result.Add((int)_GetField("DamageCriticalPower_", element));
		result.Add(0);
		for (EElemental resistance = EElemental.Physical; resistance < EElemental.Count; resistance++)
		{
			result.Add((int)_GetField("Resistance_", resistance));
		}
		result.Add(0);
		result.Add((int)EEntityDataFields.Chance_Accuracy);
		result.Add((int)EEntityDataFields.Chance_Evasion);
		result.Add((int)EEntityDataFields.Chance_Critical);
		result.Add((int)EEntityDataFields.Chance_PierceRes);
		result.Add((int)EEntityDataFields.Chance_PierceShield);
		result.Add((int)EEntityDataFields.Chance_LifeSteal);
		result.Add(0);
		result.Add((int)EEntityDataFields.AttackSpeed);
		result.Add((int)EEntityDataFields.MovementSpeed);
		result.Add((int)EEntityDataFields.AttackRange);
		return result.ToArray();
	}

	private static EEntityDataFields _GetField(string prefix, EElemental element)
	{
		return (EEntityDataFields)Enum.Parse(typeof(EEntityDataFields), prefix + element.ToString());
	}

	private static List<string> _SplitItems(string data, char separator)
	{
		List<string> result = new List<string>();
		if (string.IsNullOrEmpty(data))
		{
			return result;
		}

		string[] items = data.Split(separator);
		for (int i = 0; i < items.Length; i++)
		{
			string item = items[i].Trim();
			if (item.Length > 0)
			{
				result.Add(item);
			}
		}
		return result;
	}

	private static float _ParseFloat(string value)
	{
		return float.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
	}
	#endregion

	#region Logical Random
	// The randomness of a match's logic (damage, critical, chances, random targets). It is its own
	// generator (xorshift32) seeded by SetRandomSeed with the seed that the server sends for the match,
	// so that the same seed replays the same match. Never mix it with UnityEngine.Random.
	private const int LOGICAL_DAMAGE_VARIANCE_PERCENT = 10;

	private static uint s_nLogicalRandomState = _MixSeed(0);

	/// <summary>
	/// Restarts the logical randomness from a match's seed.
	/// </summary>
	public static void SetRandomSeed(int seed)
	{
		s_nLogicalRandomState = _MixSeed(seed);
	}

	/// <summary>
	/// A logical random int in [min, max) (min when max &lt;= min).
	/// </summary>
	public static int LogicalRandomInRange(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}

		uint range = (uint)((long)max - min);
		return (int)(min + (long)(_NextLogicalRandom() % range));
	}

	/// <summary>
	/// Draws a chance given as a ratio (0 = never, 1 = always): 1 when it happens, else 0.
	/// </summary>
	public static byte LogicalRandomChance(float chance)
	{
		float value = (_NextLogicalRandom() >> 8) * (1.0f / 16777216.0f);
		return (byte)(value < chance ? 1 : 0);
	}

	/// <summary>
	/// Draws a chance given in percent (0 = never, 100 = always).
	/// </summary>
	public static bool LogicalRandomChance(int percent)
	{
		return LogicalRandomInRange(0, 100) < percent;
	}

	/// <summary>
	/// A non-logical random int in [min, max) for visuals and tools (UnityEngine.Random).
	/// </summary>
	public static int RandomInRange(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// A non-logical random float in [min, max] for visuals and tools (UnityEngine.Random).
	/// </summary>
	public static float RandomInRange(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// value spread by up to LOGICAL_DAMAGE_VARIANCE_PERCENT either way with the logical randomness.
	/// </summary>
	private static ushort _LogicalRandomSpread(ushort value)
	{
		if (value == 0)
		{
			return 0;
		}

		int percent = LogicalRandomInRange(100 - LOGICAL_DAMAGE_VARIANCE_PERCENT, 100 + LOGICAL_DAMAGE_VARIANCE_PERCENT + 1);
		int result = (value * percent + 50) / 100;
		return (ushort)Mathf.Clamp(result, 1, ushort.MaxValue);
	}

	private static uint _NextLogicalRandom()
	{
		uint x = s_nLogicalRandomState;
		x ^= x << 13;
		x ^= x >> 17;
		x ^= x << 5;
		s_nLogicalRandomState = x;
		return x;
	}

	private static uint _MixSeed(int seed)
	{
		// murmur3 finaliser: close seeds (1, 2, 3...) start far apart; xorshift needs a non-zero state
		uint x = (uint)seed + 0x9E3779B9u;
		x ^= x >> 16;
		x *= 0x85EBCA6Bu;
		x ^= x >> 13;
		x *= 0xC2B2AE35u;
		x ^= x >> 16;
		return x != 0 ? x : 0x6D2B79F5u;
	}
	#endregion

	#region Resources
	/// <summary>
	/// Reads a text asset of Resources (path without extension).
	/// </summary>
	/// <returns>False, with content empty, when there is no such asset.</returns>
	public static bool LoadResourceAsText(string path, out string content)
	{
		TextAsset asset = _LoadTextAsset(path);
		if (asset == null)
		{
			Debug.LogWarning("[CGameUtility] LoadResourceAsText(): could not find " + path + ".");
			content = string.Empty;
			return false;
		}

		content = asset.text;
		return true;
	}

	/// <summary>
	/// Opens a text asset of Resources (path without extension) as a reader.
	/// </summary>
	/// <exception cref="FileNotFoundException">There is no such asset.</exception>
	public static StreamReader LoadResourceAsStream(string path)
	{
		TextAsset asset = _LoadTextAsset(path);
		if (asset == null)
		{
			throw new FileNotFoundException("[CGameUtility] LoadResourceAsStream(): could not find resource " + path + ".", path);
		}

		return new StreamReader(new MemoryStream(asset.bytes, false), Encoding.UTF8, true);
	}

	private static TextAsset _LoadTextAsset(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}

		string extension = Path.GetExtension(path).ToLowerInvariant();
		if (extension == ".txt" || extension == ".json" || extension == ".bytes")
		{
			path = path.Substring(0, path.Length - extension.Length);
		}
		return Resources.Load<TextAsset>(path);
	}
	#endregion
}
