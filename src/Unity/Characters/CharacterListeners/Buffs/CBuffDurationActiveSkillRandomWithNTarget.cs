/*
 * Fires a chain of sub-skill casts and projectiles among characters near the target. InstanceBuff
 * gathers characters around Values["Target"] with the configured scan mode and range, shuffles
 * them and puts the target first. Each time the interval timer runs out, ActionActiveSkill casts
 * the sub-skill from the caster on the next living character and sends a projectile to it from the
 * previous one. The chain ends when the NTarget budget runs out, no living character is left, or
 * the buff time expires.
 */
using JCore;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CBuffDurationActiveSkillRandomWithNTarget : CBuffBase
{
    private ushort nCasterID;
    private ushort nTargetID;

    private CCharacter pCaster;
    private CCharacter pTarget;

    private string strSoundStart = string.Empty;
    private string strSubSkill = string.Empty;
    private JTimer pIntervalTimer;
    private float fIntervalTime;
    private float fBuffTime;
    private ushort nRange;
    private ushort nScanMode;
    private ushort nProjectileID;
    /// <summary>
    /// The hop budget is decremented before each firing, so NTarget 4 gives three casts and a
    /// missing key, which leaves 0, gives none.
    /// </summary>
    private int nNTarget;
    /// <summary>
    /// The index in lsTarget of the character the next projectile starts from; it begins at 0, the
    /// original target.
    /// </summary>
    private int nIndexTarget;
    private List<CCharacter> lsTarget;
    private List<ushort> lsIgnore;
    private Vector3 vActionPosition = Vector3.zero;
    private AudioSource pSoundStart = null;

    public CBuffDurationActiveSkillRandomWithNTarget(CCharacter character, Int32 id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        nCasterID = ushort.Parse(Values["Caster"].ToString());
        nTargetID = ushort.Parse(Values["Target"].ToString());

        pIntervalTimer = new JTimer();
        fIntervalTime = float.Parse(Values["IntervalTime"].ToString());

        fBuffTime = float.Parse(Values["BuffTime"].ToString());
        nRange = ushort.Parse(Values["Range"].ToString());
        nScanMode = ushort.Parse(Values["ScanMode"].ToString());
        nProjectileID = ushort.Parse(Values["ProjectileID"].ToString());
        strSubSkill = Values["SubSkill"].ToString();
        if (Values.ContainsKey("NTarget"))
        {
            nNTarget = int.Parse(Values["NTarget"].ToString());
        }
        if (Values.ContainsKey("SoundStart"))
        {
            strSoundStart = Values["SoundStart"].ToString();
        }
    }

    public override void InstanceBuff()
    {
        // Starts at zero rather than fIntervalTime, so the first hop does not wait a full
        // interval.
        pIntervalTimer.SetCountDown(0);
        buffTimer.SetCountDown(fBuffTime);

        pCaster = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
        pTarget = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;

        vActionPosition = pTarget.GetPosition();

        lsTarget = new List<CCharacter>();
        lsIgnore = new List<ushort>();
        // The target is excluded from the scan and inserted at index 0 after the shuffle, so the
        // chain starts from it.
        lsIgnore.Add(pTarget.UDID);
        CGameUtility.FindTargetAOE(pCaster, lsTarget, lsIgnore, vActionPosition, (MOBA.EScanMode)nScanMode, nRange, 0);
        ShuffleNTarget(lsTarget);

        lsTarget.Insert(0, pTarget);

        if (strSoundStart.Length > 0)
        {
            string sModel = pCaster.GetCharacterData()._Model;
            pSoundStart = CAudioManager.Instance.PlaySFX3D(CDataManager.SFX_HERO_BASE_PATH + sModel + "/", strSoundStart, pTarget.CharController.transform, true);
        }
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        if (buffTimer.IsJustDone())
        {
            eState = EBuffState.Stop;
            return;
        }

        pIntervalTimer.Update(deltaTime);
        if (pIntervalTimer.IsJustDone())
        {
            ActionActiveSkill();
            pIntervalTimer.SetCountDown(fIntervalTime);
        }

    }

    public override void StopBuff()
    {
        StopParticle();
        if (pSoundStart != null)
        {
            pSoundStart.Stop();
        }
    }

    public override void DestroyBuff()
    {

    }

    private void ActionActiveSkill()
    {
        --nNTarget;
        if (nNTarget < 1) { eState = EBuffState.Stop; return; }

        if (lsTarget == null) { eState = EBuffState.Stop; return; }

        if (lsTarget.Count == 0) { eState = EBuffState.Stop; return; }

        CCharacter pCurrentTarget = lsTarget[nIndexTarget];
        CCharacter pTargetToAttack = NextTarget(nIndexTarget);
        if (pTargetToAttack == null) { eState = EBuffState.Stop; return; }

        // ActiveSkill swallows parse and cast exceptions, so the projectile below is still spawned
        // when the sub-skill string is malformed.
        ActiveSkill(pCaster, pTargetToAttack, strSubSkill);
        SpawnProjectile(pCurrentTarget.UDID, pTargetToAttack.UDID, nProjectileID, 1);
    }

    /// <summary>
    /// Walks forward from index with wrap-around, returns the first living character and updates
    /// nIndexTarget. With [A,B,C] and index 0, if B and C are dead it checks A last, returning A
    /// when it is alive or null when it is dead too.
    /// </summary>
    private CCharacter NextTarget(int index)
    {
        CCharacter pCurrentTarget = lsTarget[index];

        CCharacter pNextTarget = null;
        while (pCurrentTarget != pNextTarget)
        {
            ++index; index %= lsTarget.Count;
            pNextTarget = lsTarget[index];
            if (pNextTarget.IsAlive())
            {
                nIndexTarget = index;
                return pNextTarget;
            }
        }
        return null;
    }

    private void ActiveSkill(CCharacter caster, CCharacter target, string subSkill)
    {
        try
        {
            // SubSkill has the form "id-level"; for example, "301-2" casts skill 301 at level 2.
            string[] pSkillData = subSkill.Split('-');
            int nSkillID = int.Parse(pSkillData[0]);
            int nSkillLvl = int.Parse(pSkillData[1]);

            caster.ActiveSubSkill(nSkillID, nSkillLvl, target.UDID, null);

        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Performs Count random swaps of two positions, each picked as a random value modulo Count. An
    /// empty list runs no iterations, so there is no modulo by zero.
    /// </summary>
    private void ShuffleNTarget(List<CCharacter> lsTarget)
    {
        CCharacter pTemp = null;
        for (int i = 0; i < lsTarget.Count; ++i)
        {
            int nIndexRandom1 = CGameUtility.LogicalRandomInRange(0, 100) % lsTarget.Count;
            int nIndexRandom2 = CGameUtility.LogicalRandomInRange(0, 100) % lsTarget.Count;
            pTemp = lsTarget[nIndexRandom1];
            lsTarget[nIndexRandom1] = lsTarget[nIndexRandom2];
            lsTarget[nIndexRandom2] = pTemp;
        }
    }

    private void SpawnProjectile(ushort fromUDID, ushort toUDID, ushort projectileID, ushort dummyType = 2)
    {
        CProjectile projectile = CPoolerProjectile.Instance.SpawnProjectile(projectileID, fromUDID, toUDID, 0, 0, 0, 0, 0, 0, 0, 0, MOBA.EHitType.Miss, dummyType);
    }
}
