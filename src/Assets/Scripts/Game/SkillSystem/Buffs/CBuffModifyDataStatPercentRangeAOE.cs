/*
 * Applies a percentage-based stat bonus to characters found around the holder when the buff
 * starts, and keeps it on each of them only while they stand within range of that starting point.
 * InstanceBuff fixes the point, computes one flat value from the holder's own stat, scans for
 * targets once and stores each target's modifier in m_dicModifier. UpdateModifier then sets each
 * stored modifier to that value, or to 0, by distance every 0.1 seconds. The buff can also play a
 * start sound at the caster and a particle at the point, and StopBuff zeroes and removes every
 * stored modifier and releases both.
 */
using System;
using System.Collections.Generic;
using JCore;
using static JNetworkLayer.JSerializeProperties;
using MOBA;
using UnityEngine;

public class CBuffModifyDataStatPercentRangeAOE : CBuffBase
{
    private string strParticleAOE = string.Empty;
    private string strSoundStart = string.Empty;
    private ushort nCasterID = 0;
    /// <summary>
    /// Found by the "Caster" id in InitBuff and used only to place and name the start sound.
    /// </summary>
    private CCharacter pCaster = null;

    private float m_fBuffTime = 0;
    private float m_fModifyPercent = 0;
    private float m_fModifyValue = 0;
    private ushort m_nRange = 0;
    private float m_fIntervalTime = 0;

    private ushort m_nScanMode = 0;

    /// <summary>
    /// Centre for all distance checks, fixed at the holder's position when the buff starts.
    /// </summary>
    private Vector3 vActionPosition = Vector3.zero;
    private JTimer m_pIntervalTimer = null;
    private EEntityDataFields m_eField;

    private AudioSource pSoundStart = null;
    private string[] pParticleAOE = null;

    /// <summary>
    /// Targets found by the single scan, mapped to the modifier taken from each of them.
    /// </summary>
    private Dictionary<CCharacter, IPropertyModifier> m_dicModifier = null;
    private GameObject goParticleAOE = null;
    public CBuffModifyDataStatPercentRangeAOE(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
        // Distance checks repeat every 0.1 seconds.
        m_fIntervalTime = 0.1f;
        m_pIntervalTimer = new JTimer();
        m_dicModifier = new Dictionary<CCharacter, IPropertyModifier>();
    }

    public override void InitBuff()
    {
        nCasterID = ushort.Parse(Values["Caster"].ToString());
        pCaster = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;      
        m_fBuffTime = float.Parse(Values["BuffTime"].ToString());
        m_eField = (EEntityDataFields)(ushort.Parse(Values["DataField"].ToString()));
        m_fModifyPercent = float.Parse(Values["ModifyPercent"].ToString());
        m_nRange = ushort.Parse(Values["Range"].ToString());
        m_nScanMode = ushort.Parse(Values["ScanMode"].ToString());

        if (Values.ContainsKey("SoundStart"))
        {
            strSoundStart = Values["SoundStart"].ToString();
        }
        if (Values.ContainsKey("ParticleAOE"))
        {
            strParticleAOE = Values["ParticleAOE"].ToString();
        }
        if (!strParticleAOE.Equals(string.Empty))
        {
            // pParticleAOE stays null when the "ParticleAOE" key is missing or empty; otherwise it
            // holds the parts on either side of '-', and the second part is parsed as an int when
            // the particle is used.
            pParticleAOE = strParticleAOE.Split('-');
        }
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(m_fBuffTime);
        // The first countdown is zero instead of m_fIntervalTime, so the first distance check is
        // not held back by a full interval.
        m_pIntervalTimer.SetCountDown(0f);
        vActionPosition = Character.GetPosition();

        // The value comes from the holder's stat, not each target's, and stays fixed for the
        // buff's life. Example: a holder stat of 400 with ModifyPercent 15 gives 60 to every
        // target in range.
        m_fModifyValue = float.Parse(Character.GetPropertyValue(m_eField).ToString()) * m_fModifyPercent / 100;
        List<CCharacter> pScanTarget = new List<CCharacter>();
        // Targets are gathered only here, so characters that arrive near the point later never
        // receive the bonus.
        CGameUtility.FindTargetAOE(Character.Team, vActionPosition, (EScanMode)m_nScanMode, pScanTarget, 1000, 0);
        for (int i = 0; i < pScanTarget.Count; i++)
        {
            IPropertyModifier pModifier = pScanTarget[i].GetPropertyModifier(m_eField.ToString());
            // Dictionary.Add throws on a duplicate key, so each scanned character must appear only
            // once in the scan result.
            m_dicModifier.Add(pScanTarget[i], pModifier);
        }
        if (strSoundStart.Length > 0)
        {
            string sModelName = pCaster.GetCharacterData()._Model;
            pSoundStart = CAudioManager.Instance.PlaySFX3D(CDataManager.SFX_HERO_BASE_PATH + sModelName + "/", strSoundStart, pCaster.CharController.transform,false);
        }
        if (pParticleAOE != null && pParticleAOE.Length > 1)
        {
            goParticleAOE = CPoolerManager.Instance.UseParticle(vActionPosition, pParticleAOE[0], int.Parse(pParticleAOE[1]),false);
        }
    }

    public override void UpgradeBuff()
    {

    }


    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        if (buffTimer.IsJustDone() || !Character.IsAlive())
        {
            eState = EBuffState.Stop;
            // Returning skips the distance pass, so modifiers are not rewritten once the stop has
            // been decided.
            return;
        }
        UpdateModifier(deltaTime);
    }

    public override void StopBuff()
    {
        foreach (KeyValuePair<CCharacter, IPropertyModifier> kv in m_dicModifier)
        {
            CCharacter pRemoveCharacter = kv.Key;
            IPropertyModifier pModifier = kv.Value;
            // Every stored modifier is zeroed and removed, whatever its distance.
            pModifier.SetValue(0);
            pRemoveCharacter.RemovePropertyModifier(m_eField.ToString(), pModifier);
            pModifier = null;
        }
        if (pSoundStart != null)
        {
            pSoundStart.Stop();
        }
        if (goParticleAOE != null)
        {
            CPoolerManager.Instance.ReturnParticle(goParticleAOE);
        }
    }
    
    private void UpdateModifier(float dt)
    {
        m_pIntervalTimer.Update(dt);
        if (m_pIntervalTimer.IsJustDone())
        {
            // The timer is re-armed before the pass, so checks keep the 0.1-second rhythm.
            m_pIntervalTimer.SetCountDown(m_fIntervalTime);
            foreach (KeyValuePair<CCharacter, IPropertyModifier> kv in m_dicModifier)
            {
                CCharacter pCharacter = kv.Key;
                IPropertyModifier pModifier = kv.Value;
                float distance = Vector3.Distance(vActionPosition, pCharacter.GetPosition());

                // Range is compared with the straight-line distance from the fixed start point,
                // not the holder's current position, and a target at exactly Range keeps the
                // bonus.
                if (distance > m_nRange)
                {
                    pModifier.SetValue(0);
                }
                else
                {
                    pModifier.SetValue(m_fModifyValue);
                }
            }
        }
    }
}
