/*
 * Draws one personal guild war report row. Init caches the time and star texts and the name and
 * avatar pieces under the "Attacker" and "Defender" children, fetching only those still null.
 * SetData then copies already formatted strings straight into the texts, so Init must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using JClientV2;

public class CUGUIGuildWarPersonalReport : MonoBehaviour
{
	private Text mTime;
	private Text mStar;
	
	private Text mAttackerName;
	private Text mDefenderName;
	
	private Image mAttackerAvatar;
	private Image mDefenderAvatar;
	
	public void Init()
	{
		if(mTime==null) mTime = CGameUtility.FindObjectChild(this.gameObject, "Time").GetComponent<Text>();
		if(mStar==null) mStar = CGameUtility.FindObjectChild(this.gameObject, "Star").GetComponent<Text>();
		
		GameObject obj;
		// If either attacker piece is missing, both are looked up again under "Attacker". The
		// defender block below works the same way.
		if(mAttackerName==null || mAttackerAvatar==null)
		{
			obj = CGameUtility.FindObjectChild(this.gameObject, "Attacker");
			mAttackerName = CGameUtility.FindObjectChild(obj, "Name").GetComponent<Text>();
			mAttackerAvatar = CGameUtility.FindObjectChild(obj, "Avatar").GetComponent<Image>();
		}
		
		if(mDefenderName==null || mDefenderAvatar==null)
		{
			obj = CGameUtility.FindObjectChild(this.gameObject, "Defender");
			mDefenderName = CGameUtility.FindObjectChild(obj, "Name").GetComponent<Text>();
			mDefenderAvatar = CGameUtility.FindObjectChild(obj, "Avatar").GetComponent<Image>();
		}
	}
	
	/// <summary>
	/// The strings are shown as they are, with no formatting or null checks here.
	/// </summary>
	public void SetData(string time, string attackerName, string defenderName, string star)
	{
		mTime.text = time;
		mAttackerName.text = attackerName;
		mDefenderName.text = defenderName;
		mStar.text = star;
	}
}
