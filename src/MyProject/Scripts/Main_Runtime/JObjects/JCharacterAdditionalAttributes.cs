/*
 * Keeps a per-character map from attribute names to float totals, with keys taken from
 * EEntityDataFields names. UpdateAttribute adds to a key's total, and GetAttributeData reads a
 * total, sending each BaseResistance field to the matching Resistance key. LoadJSON and SaveJSON
 * move the map to and from a string-to-object dictionary. ReCalculate rebuilds the totals from the
 * items equipped through the user profile.
 */
using System.Collections.Generic;
using MOBA;

public class CCharacterAdditionalAttributes {
	JUserProfile m_pUserProfile;
	string m_strCharacterID = string.Empty;

	Dictionary<string, float> m_dicData = new Dictionary<string, float>();

	public CCharacterAdditionalAttributes(string heroID, JUserProfile userProfile) {
        m_strCharacterID = heroID;
		m_pUserProfile = userProfile;
	}

	public float GetAttributeData(EEntityDataFields field) {
		string key = string.Empty;
		// For example, after UpdateAttribute(Resistance_Fire, 5) runs twice, asking for
		// BaseResistance_Fire reads the Resistance_Fire key and returns 10.
		switch(field) {
		case EEntityDataFields.BaseResistance_Arcane:
			key = EEntityDataFields.Resistance_Arcane.ToString();
			break;
		case EEntityDataFields.BaseResistance_Darkness:
			key = EEntityDataFields.Resistance_Darkness.ToString();
			break;
		case EEntityDataFields.BaseResistance_Fire:
			key = EEntityDataFields.Resistance_Fire.ToString();
			break;
		case EEntityDataFields.BaseResistance_Ice:
			key = EEntityDataFields.Resistance_Ice.ToString();
			break;
		case EEntityDataFields.BaseResistance_Light:
			key = EEntityDataFields.Resistance_Light.ToString();
			break;
		case EEntityDataFields.BaseResistance_Lightning:
			key = EEntityDataFields.Resistance_Lightning.ToString();
			break;
		case EEntityDataFields.BaseResistance_Physical:
			key = EEntityDataFields.Resistance_Physical.ToString();
			break;
		case EEntityDataFields.BaseResistance_Poison:
			key = EEntityDataFields.Resistance_Poison.ToString();
			break;
		default:
			key = field.ToString();
			break;
		}

		if(m_dicData.ContainsKey(key)) {
			return m_dicData[key];
		}

		// A key that was never stored reads as zero.
		return 0.0f;
	}

	public void UpdateAttribute(EEntityDataFields field, float val) {
		string key = field.ToString();
		if(m_dicData.ContainsKey(key)) {
			// Values add up rather than replace, so applying the same bonus twice doubles it.
			m_dicData[key] = m_dicData[key] + val;
		}
		else {
			m_dicData[key] = val;
		}
	}

	public void RemoveAttributes() {
		// The keys are copied first, because assigning through the dictionary while enumerating
		// its Keys would invalidate the enumerator.
		List<string> keys = new List<string>(m_dicData.Keys);
		foreach(string key in keys) {
			m_dicData[key] = 0.0f;
		}
	}

	/// <summary>
	/// Returns the live dictionary, not a copy, so changes the caller makes alter this object.
	/// </summary>
	public Dictionary<string, float> GetData() {
		return m_dicData;
	}

	public void LoadJSON(Dictionary<string, object> data) {
		if(data == null) return;

		foreach(KeyValuePair<string, object> item in data) {
			string key = item.Key;
			// Each value is parsed from its string form and overwrites any total already held for
			// that key.
			float val = float.Parse(item.Value.ToString());
			m_dicData[key] = val;
		}
	}

	public Dictionary<string, object> SaveJSON() {
		// An empty map gives null, not an empty dictionary. Keys zeroed by RemoveAttributes still
		// count, so they are saved with value 0.
		if(m_dicData.Count <= 0) return null;

		Dictionary<string, object> dic = new Dictionary<string, object>();

		foreach(KeyValuePair<string, float> item in m_dicData) {
			dic[item.Key] = item.Value;
		}

		return dic;
	}

	void ReCalculate() {
		m_dicData.Clear();

		//on equip
		for(int i = 1; i < 6; ++i) {
			JItem equip = m_pUserProfile.GetEquipedItem(m_strCharacterID, i);
			if(equip == null) continue;

			if(equip.Info == null) continue;

			foreach(KeyValuePair<string, object> a in equip.Info.Attributes) {
				string key = a.Key;
				float val = float.Parse(a.Value.ToString());
				EEntityDataFields field = (EEntityDataFields)System.Enum.Parse(typeof(EEntityDataFields), key);
				UpdateAttribute(field, val);
			}
		}
	}
}
