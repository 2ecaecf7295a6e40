using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  How a floating battle text ("AP": block, miss, buff up/down ...) is shown
///  (Configs/Database/TextAP, keyed by Name).
/// </summary>
public class JTextAP
{
	private string mName;
	private string mIcon = string.Empty;
	private Color mColor = Color.white;
	private int mSize;
	private string mAnim = "TextUp";
	private string mFont = "ARIAL SDF";
	private string[] mEnumDataFieldArray = new string[0];

	public JTextAP()
	{
	}

	/// <summary>
	///  Localization key of the text, e.g. "_ap_txtBlock"
	/// </summary>
	public string Name
	{
		get { return mName; }
	}

	/// <summary>
	///  Status icon; its name holds "Increase" or "Decrease" for buffs and debuffs
	/// </summary>
	public string Icon
	{
		get { return mIcon; }
	}

	public Color Color
	{
		get { return mColor; }
	}

	public int Size
	{
		get { return mSize; }
	}

	public string Anim
	{
		get { return mAnim; }
	}

	public string Font
	{
		get { return mFont; }
	}

	/// <summary>
	///  The EEntityDataFields whose change shows this text
	/// </summary>
	public string[] EnumDataFieldArray
	{
		get { return mEnumDataFieldArray; }
	}

	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_Name"))
		{
			mName = data["_Name"].ToString();
		}
		if (data.ContainsKey("Icon"))
		{
			mIcon = data["Icon"].ToString();
			if (mIcon == "null")
			{
				mIcon = string.Empty;
			}
		}
		if (data.ContainsKey("Color"))
		{
			Color color;
			if (ColorUtility.TryParseHtmlString(data["Color"].ToString(), out color))
			{
				mColor = color;
			}
		}
		if (data.ContainsKey("Size"))
		{
			mSize = int.Parse(data["Size"].ToString());
		}
		if (data.ContainsKey("Anim"))
		{
			mAnim = data["Anim"].ToString();
		}
		if (data.ContainsKey("Font"))
		{
			mFont = data["Font"].ToString();
		}
		if (data.ContainsKey("EnumDataField"))
		{
			string fields = data["EnumDataField"].ToString();
			if (fields == string.Empty || fields == "null")
			{
				mEnumDataFieldArray = new string[0];
			}
			else
			{
				mEnumDataFieldArray = fields.Split('|');
			}
		}
	}
}
