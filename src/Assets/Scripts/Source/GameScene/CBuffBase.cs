/*
 * Base buff that each concrete buff derives from. The constructor stores the buff's value
 * dictionary and reads the common keys: cache id, buff or debuff type, and caster. It also loads
 * the default particle list, creates the buff timer and assigns a unique instance ID. A subclass
 * overrides the empty lifecycle hooks, which go through Init, Instance, Update, Stop and Destroy;
 * setting eState to Stop is how a subclass reports that it is finished. The shared helpers spawn
 * and remove the particles listed in hh, and they add or remove a status icon and floating text,
 * except when the passive value is "1".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JCore;
using MOBA;

public class CBuffBase
{
	#region Enum Type
	public enum EBuffState
	{
		Init,
		Instance,
		Update,
		Upgrade,
		Stop,
		Destroy
	}
	
	public enum EBuffType
	{
		Buff,
		Debuff
	}
	#endregion
	
	#region Varialbe
	protected ushort nBuffID;
	protected ushort nCacheBuffID;
	protected int nBuffType;
	
	protected CCharacter Character;
	protected CCharacter Caster;

	private Dictionary<string, object> dicValues;
	
    /// <summary>
    /// Particle entries, each an array from one comma-separated item split on '-'; PlayParticle and
    /// StopParticle use only elements 0 and 1.
    /// </summary>
    protected List<string[]> hh;
	
	protected EBuffState eState;
	protected EBuffType eType;

    protected Sprite IconStatus;
    protected byte enumIcon;
	
	internal JTimer buffTimer;
	#endregion
	
	public CBuffBase(CCharacter character, int id, Dictionary<string, object> values)
	{
		nBuffType = id;
		Character = character;
		dicValues = values;
		
		if (values.ContainsKey("cacheudid"))
		{
			nCacheBuffID = Convert.ToUInt16(dicValues["cacheudid"].ToString());
		}
		
		if (values.ContainsKey("bufftype"))
		{	
			// Only the exact string "1" marks a debuff; any other value, or a missing key, makes
			// the buff a Buff.
			if (dicValues["bufftype"].ToString().Equals("1"))
			{
				eType = EBuffType.Debuff;
			}
			else
			{
				eType = EBuffType.Buff;
			}
		}
		else
		{
			eType = EBuffType.Buff;
		}
		
		if (values.ContainsKey("Caster"))
		{
			// Explicit cast, so the found entity must be a CCharacter; a missing Caster key leaves
			// Caster null.
			Caster = (CCharacter)CEntityManager.Instance.FindEntityByUDID(Convert.ToUInt16(values["Caster"].ToString()));
		}
		else
		{
			Caster = null;
		}

        hh = new List<string[]>();
        // Fills hh from the "particle" key; a subclass can call GetParticle again with another key
        // to replace it.
        GetParticle("particle");

		eState = CBuffBase.EBuffState.Init;
		buffTimer = new JTimer();

		// Draws from a static counter shared by every buff type.
		nBuffID = NextUDID;
	}
	
	#region Generate UDID for every buff instances
	/// <summary>
	/// Counter shared by all buff instances; pre-increment makes the first ID 1, and in the default
	/// unchecked context it wraps to 0 after 65535.
	/// </summary>
	protected static ushort s_InstanceCount = 0;
	public static ushort NextUDID
	{
		get
		{
			return ++s_InstanceCount;
		}
	}
	#endregion
	
	#region Buff ID
	public ushort BuffID
	{
		get
		{
			return nBuffID;
		}
	}
		
	public ushort CacheBuffID
	{
		get
		{
			return nCacheBuffID;
		}
	}
	
	public int BuffType
	{
		get
		{
			return nBuffType;
		}
	}
	#endregion
	
	#region Buff Values
	public Dictionary<string, object> Values
	{
		get
		{
			return dicValues;
		}
	}
	#endregion
	
	#region Read/Write Buff State
	public EBuffState State
	{
		get
		{
			return eState;
		}
		set
		{
			eState = value;
		}
	}
	#endregion
	
	#region Read Buff Type
	public EBuffType Type
	{
		get
		{
			return eType;
		}
	}
	#endregion
	
	#region Init Buff
	public virtual void InitBuff()
	{
	}
	#endregion
	
	#region Instance Buff
	public virtual void InstanceBuff()
	{
	}
	#endregion
	
	#region Upgrade Buff
	public virtual void UpgradeBuff()
	{
	}
	#endregion
	
	#region Update Buff
	public virtual void UpdateBuff(float deltaTime)
	{
	}
	#endregion
	
	#region Stop Buff
	public virtual void StopBuff()
	{	
	}
	#endregion
	
	#region Destroy Buff
	public virtual void DestroyBuff()
	{
	}
	#endregion
	
    #region Reset Buff
    public virtual void ResetBuff()
    {
    }
    #endregion
	
	public void GetParticle(string key)
	{
        // Clears first, so each call replaces the list, and a missing key leaves it empty.
        hh.Clear();

		if (dicValues.ContainsKey(key))
		{
			// For example "10-3,11-4" gives [["10","3"],["11","4"]].
			string[] array = dicValues[key].ToString().Split(',');
			for (int i = 0; i < array.Length; ++i)
			{
                string[] array2 = array[i].Split('-');
				hh.Add(array2);
			}
		}
	}

	public void PlayParticle(CCharacter character = null)
	{
        // Defaults to the character that owns the buff; with no character at all, nothing is
        // spawned.
        if (character == null)
        {
            character = this.Character;
        }

        if (character == null)
        {
            return;
        }

        for (int i = 0; i < hh.Count; ++i)
        {
            if (hh[i] == null)
            {
                continue;
            }

            // Entries with fewer than two parts cannot supply both IDs and are skipped.
            if (hh[i].Length <= 1)
            {
                continue;
            }

            // Both parts must parse as ushort, or Convert.ToUInt16 throws.
            ushort particleID = Convert.ToUInt16(hh[i][0]);
            ushort buffKey = Convert.ToUInt16(hh[i][1]);

            character.ActionSpawnParticle(particleID, buffKey);
        }
    }

    /// <summary>
    /// Mirrors PlayParticle over the current hh, so a GetParticle call in between would make it
    /// remove entries other than the ones that were played.
    /// </summary>
    public void StopParticle(CCharacter character = null)
    {
        if (character == null)
        {
            character = this.Character;
        }

        if (character == null)
        {
            return;
        }

        for (int i = 0; i < hh.Count; ++i)
        {
            if (hh[i] == null)
            {
                continue;
            }

            if (hh[i].Length <= 1)
            {
                continue;
            }

            ushort particleID = Convert.ToUInt16(hh[i][0]);
            ushort buffKey = Convert.ToUInt16(hh[i][1]);
            		
			character.ActionRemoveParticleCountByIDProfile(particleID, buffKey);
		}
	}
	
	#region Set Status Icon
	public void AddIconStatus(string name, float value)
	{
        // Passive buffs show no status icon.
        if (dicValues.ContainsKey("passive") && dicValues["passive"].ToString().Equals("1"))
        {
            return;
        }

		JTextAP ap;
		// The sign of the value selects which text entry is used for the same name: zero or more
		// picks the true variant, and a negative value picks the false one.
		if (value >= 0f)
		{
			ap = CDataManager.Instance.GetTextAPByEnum(name, true);
		}
		else
		{
			ap = CDataManager.Instance.GetTextAPByEnum(name, false);
		}

        if (ap == null || ap.Icon == null || ap.Icon.Equals(string.Empty))
        {
            return;
        }

        // The name must be a number from 0 to 255; it is stored with the icon so that
        // RemoveAllIconStatus can undo only the most recent add.
        enumIcon = byte.Parse(name);
        string iconName = ap.Icon;

        // The replay manager is told about the icon before the icon is loaded and shown.
        CReplayManager.Instance.OnStatusIconAdd(Character.UDID, enumIcon);
        IconStatus = CUGUIAssetManager.LoadIconStatus(iconName);
		Character.FilledChase.AddStatusIcon(IconStatus, enumIcon);
	}

    /// <summary>
    /// Same as the overload above, but it targets the given entity and does nothing if that entity
    /// is not a CCharacter.
    /// </summary>
    public void AddIconStatus(CEntity entity, string name, float value)
    {
        CCharacter character = entity as CCharacter;

        if (character == null)
        {
            return;
        }

        if (dicValues.ContainsKey("passive") && dicValues["passive"].ToString().Equals("1"))
        {
            return;
        }

        JTextAP ap;
        if (value >= 0f)
        {
            ap = CDataManager.Instance.GetTextAPByEnum(name, true);
        }
        else
        {
            ap = CDataManager.Instance.GetTextAPByEnum(name, false);
        }

        if (ap == null || ap.Icon == null || ap.Icon.Equals(string.Empty))
        {
            return;
        }

        enumIcon = byte.Parse(name);
        string iconName = ap.Icon;

        CReplayManager.Instance.OnStatusIconAdd(character.UDID, enumIcon);
        IconStatus = CUGUIAssetManager.LoadIconStatus(iconName);
        character.FilledChase.AddStatusIcon(IconStatus, enumIcon);
    }
	
	public void RemoveAllIconStatus()
	{
        if (dicValues.ContainsKey("passive") && dicValues["passive"].ToString().Equals("1"))
        {
            return;
        }

        // Uses the enum and sprite saved by the last AddIconStatus call on this buff.
        CReplayManager.Instance.OnStatusRemove(Character.UDID, enumIcon);
		Character.FilledChase.RemoveStatusIcon(IconStatus);
	}

    public void RemoveAllIconStatus(CEntity entity)
    {
        CCharacter character = entity as CCharacter;

        if (character == null)
        {
            return;
        }

        if (dicValues.ContainsKey("passive") && dicValues["passive"].ToString().Equals("1"))
        {
            return;
        }

        CReplayManager.Instance.OnStatusRemove(character.UDID, enumIcon);
        character.FilledChase.RemoveStatusIcon(IconStatus);
    }

	public void SetText(string name, float value)
	{
		if (dicValues.ContainsKey("passive") && dicValues["passive"].ToString().Equals("1"))
		{
			return;
		}
		
		JTextAP ap;
		if (value >= 0f)
		{
			ap = CDataManager.Instance.GetTextAPByEnum(name, true);
		}
		else
		{
			ap = CDataManager.Instance.GetTextAPByEnum(name, false);
		}
		
		// Text entries with no name or a size of zero are not shown.
		if (ap == null || ap.Name == null || ap.Size == 0)
		{
			return;
		}
		
		string text = ap.Name;
		Color clr = ap.Color;
		int siz = ap.Size;
		string anm = ap.Anim;
		string fnt = ap.Font;
		
		// The name is a language key, resolved through CLanguageManager before it is displayed.
		Character.AutoCastComponent.AddStatusText(Character, "Text", CLanguageManager.LoadKey(text), clr, siz, anm, fnt);
	}
	#endregion
}
