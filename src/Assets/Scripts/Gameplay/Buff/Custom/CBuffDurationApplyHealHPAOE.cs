/*
 * Heals every character found around a point at a regular interval for "bufftime" seconds.
 * InitBuff parses the timing, heal amount, range, scan mode and optional particles, and captures
 * the target's position. Each interval tick finds the characters in range of that point and heals
 * each by "HealHP" with the caster as source. It then spawns the per-target and area particles.
 */
using MOBA;

using UnityEngine;
using System.Collections.Generic;

public class CBuffDurationApplyHealHPAOE : CBuffBase 
{
    private JCore.JTimer pIntervalTimer;
    private float fIntervalTime;
    private float fBuffTime;


    private ushort nCasterID = 0;
    private ushort nTargetID = 0;

    private CCharacter pCaster;
    private CCharacter pTarget;

    private ushort nRange = 0;
    private ushort nScanMode = 0;
    /// <summary>
    /// A flat heal per character per tick, not scaled by how many characters are found.
    /// </summary>
    private ushort nHealHP = 0;

    private string strParticleAOE = string.Empty;
    private string strParticleHeal = string.Empty;

    /// <summary>
    /// Split of "ParticleAOE" on '-'; null when the key is absent, which skips the area particle.
    /// </summary>
    private string[] pParticleAOE = null;

    private bool isFollow              = false;
    private Vector3 vActionPosition       = Vector3.zero;
    
    public CBuffDurationApplyHealHPAOE(CCharacter character, int id, System.Collections.Generic.Dictionary<string, object> values)
        : base(character, id, values)
	{
        pIntervalTimer = new JCore.JTimer();
    }

    public override void InitBuff()
    {
        fIntervalTime = float.Parse(this.Values["intervaltime"].ToString());
        fBuffTime = float.Parse(this.Values["bufftime"].ToString());
        nCasterID = ushort.Parse(this.Values["Caster"].ToString());
        nTargetID = ushort.Parse(this.Values["Target"].ToString());

        nHealHP = ushort.Parse(this.Values["HealHP"].ToString());
        nRange = ushort.Parse(this.Values["Range"].ToString());
        nScanMode = ushort.Parse(this.Values["ScanMode"].ToString());

        strParticleAOE = string.Empty;
        strParticleHeal = string.Empty;

        if (this.Values.ContainsKey("ParticleAOE"))
        {
            strParticleAOE = this.Values["ParticleAOE"].ToString();
        }

        if (this.Values.ContainsKey("ParticleHeal"))
        {
            strParticleHeal = this.Values["ParticleHeal"].ToString();
        }

        pCaster = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
        pTarget = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;
        if (!strParticleAOE.Equals(string.Empty))
        {
            pParticleAOE = strParticleAOE.Split('-');
        }

        // The target must resolve here; its position at this moment is the centre of every tick
        // unless isFollow is true.
        vActionPosition = pTarget.GetPosition();
    }

    public override void InstanceBuff()
    {
        // A zero countdown so the first heal is not delayed by one interval.
        pIntervalTimer.SetCountDown(0.0f);
        buffTimer.SetCountDown(this.fBuffTime);
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        pIntervalTimer.Update(deltaTime);
        if (pIntervalTimer.IsJustDone())
        {
            if (isFollow == true)
            {
                vActionPosition = pTarget.GetPosition();
            }

            // A new list each tick, so characters that enter or leave range between ticks are
            // picked up or dropped.
            List<CCharacter> pTargetListFriendlyCC = new List<CCharacter>();
            CGameUtility.FindTargetAOE(pCaster, pTargetListFriendlyCC, null, vActionPosition, (EScanMode)nScanMode, nRange);

            for (int j = 0; j < pTargetListFriendlyCC.Count; j++)
            {
                pTargetListFriendlyCC[j].ApplyHeal(pCaster, nHealHP);
                if (strParticleHeal.Length > 0)
                {
                    // "ParticleHeal" is split for each healed character. "12-3" gives particle id
                    // 12 and despawn duration 3, and both parts must parse as ushort.
                    string[] split = strParticleHeal.Split('-');

                    if (split.Length > 1)
                    {
                        ushort nParticleID = ushort.Parse(split[0]);
                        ushort nDurationDespawn = ushort.Parse(split[1]);
                        pTargetListFriendlyCC[j].ActionSpawnParticle(nParticleID, nDurationDespawn);
                    }
                    else
                    {
                        // A value without '-' spawns nothing and logs this warning once per healed
                        // character per tick.
                        Debug.LogWarning("[CBuffChannelingApplyHealHPWithAOE] To apply heal. Caster: " + pCaster.Name + "_" + pCaster.UDID + ". ParticleID: " + strParticleHeal);
                    }
                }
            }

            if (pParticleAOE != null && pParticleAOE.Length > 1)
            {
                // The area particle spawns at the action point after the heals, once per tick.
                GameObject pTempParticle = CPoolerManager.Instance.UseParticle(vActionPosition, pParticleAOE[0], int.Parse(pParticleAOE[1]), false);
            }

            pIntervalTimer.SetCountDown(this.fIntervalTime);
        }

        buffTimer.Update(deltaTime);
        if (buffTimer.IsJustDone())
        {
            eState = CBuffBase.EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {

    }

    public override void DestroyBuff()
    {

    }
}
