/*
 * Reports a gift ID as valid only when it is absent from the last loaded dictionary. Before any
 * load, or after loading null, every ID is valid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class JGlobalGift
{
	private Dictionary<string, System.Object> mRawData;

	public JGlobalGift ()
	{
	}

	public bool IsGlobalGiftValid(string id)
	{
		if (mRawData == null)
			return true;
		return mRawData.ContainsKey (id) == false;
	}


	public void LoadJSON( Dictionary<string, System.Object> data )
	{
		if(data == null)
		{
			this.mRawData = null;
		}
		this.mRawData = data;
	}
}
