/*
 * Holds a labelled scale and particle scale read from config; absent keys leave the label null and
 * the scales 0, and both floats are parsed with the current culture.
 */
using UnityEngine;
using System.Collections.Generic;

public class JScaleInfo {
	private string mLabel;
	private float mScale;
	private float mParticleScale;

	public string _Label{
		get { return mLabel; }
	}
	
	public float Scale {
		get { return mScale; }
	}
	
	public float ParticleScale {
		get { return mParticleScale; }
	}

	public void LoadJSON(Dictionary<string, object> data) {
		if (data.ContainsKey("_Label")) {
			mLabel = data["_Label"].ToString();
		}
		if (data.ContainsKey("Scale")) {
			mScale = float.Parse(data["Scale"].ToString());
		}
		if (data.ContainsKey("ParticleScale")) {
			mParticleScale = float.Parse(data["ParticleScale"].ToString());
		}
	}
}
