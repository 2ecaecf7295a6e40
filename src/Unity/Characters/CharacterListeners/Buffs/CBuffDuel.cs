/*
 * Forces two characters, Values["Target"] and Values["TargetToAttack"], to target each other for
 * the bufftime countdown, with a signal particle on each. UpdateBuff re-applies both targets every
 * update and flags a stop when the timer finishes or the target dies or is silenced. The OnKilled
 * handler on TargetToAttack flags a stop when that character is killed. StopBuff removes both
 * particles and the handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CBuffDuel : CBuffBase
{
    private float fBuffTime;
    private ushort nCasterID;
    private ushort nTargetID;
    private ushort nTargetToAttackID;
    private CCharacter pCaster;
    private CCharacter pTarget;
    private CCharacter pTargetToAttack;
    private string strParticleSignal = string.Empty;

    public CBuffDuel(CCharacter character, Int32 id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        // The time key is the lowercase "bufftime". ParticleSignal is optional and defaults to
        // empty, in which case no particle is shown.
        fBuffTime = float.Parse(Values["bufftime"].ToString());
        nCasterID = ushort.Parse(Values["Caster"].ToString());
        nTargetID = ushort.Parse(Values["Target"].ToString());
        nTargetToAttackID = ushort.Parse(Values["TargetToAttack"].ToString());

        strParticleSignal = string.Empty;
        if (Values.ContainsKey("ParticleSignal"))
        {
            strParticleSignal = Values["ParticleSignal"].ToString();
        }

        pCaster = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
        pTarget = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;
        pTargetToAttack = CEntityManager.Instance.FindEntityByUDID(nTargetToAttackID) as CCharacter;
    }

    public override void InstanceBuff()
    {
        SpawnParticle(strParticleSignal, pTarget);
        SpawnParticle(strParticleSignal, pTargetToAttack);

        Vector3 vActionPosition = (pTarget.GetPosition() + pTargetToAttack.GetPosition()) / 2;

        buffTimer.SetCountDown(fBuffTime);

        // ถ้าตัวผู้ท้าดวล ตาย หรือ หมดสติ ให้จบบัพ
        pTargetToAttack.OnKilled += OnStopBuff;
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        // ระยะเวลาที่ต้องรอ
        buffTimer.Update(deltaTime);

        // คำนวณเวลาที่จะสร้าง หรือ ทำลาย บัพ
        if (buffTimer.IsJustDone())
        {
            // None of the stop checks return early, so both targets are still re-applied on the
            // update that ends the duel.
            eState = EBuffState.Stop;
        }

        // ตัวที่โดนดวลตาย ก็ให้หยุดบัพ
        if (!pTarget.IsAlive())
        {
            eState = EBuffState.Stop;
        }

        // โดนสะกด
        if (pTarget.IsSilent())
        {
            eState = EBuffState.Stop;
        }

        // Both targets are set again on every update, so the pair keeps attacking each other even
        // if something else changes their target.
        pTarget.SetTargetEntity(pTargetToAttack);
        pTargetToAttack.SetTargetEntity(pTarget);
    }

    public override void StopBuff()
    {
        // Remove ParticleEffect
        UnSpawnParticle(strParticleSignal, pTarget);
        UnSpawnParticle(strParticleSignal, pTargetToAttack);

        // หยุด หรือ ยกเลิก การดวล
        pTargetToAttack.OnKilled -= OnStopBuff;
    }

    public override void DestroyBuff()
    {

    }

    /// <summary>
    /// Handler for pTargetToAttack.OnKilled; it only flags the stop and leaves the cleanup to
    /// StopBuff.
    /// </summary>
    void OnStopBuff(CEntity character)
    {
        eState = EBuffState.Stop;
    }

    /// <summary>
    /// Expects the form "profile-loop"; for example, "5-2" gives profile 5 with loop value 2. Empty
    /// strings are ignored, and strings without '-' only log a warning.
    /// </summary>
    private void SpawnParticle(string idparticle, CCharacter target)
    {
        if (idparticle.Length > 0)
        {
            var idPart = idparticle.Split('-');
            if (idPart.Length > 1)
            {
                var profileID = ushort.Parse(idPart[0]);
                var loopValue = ushort.Parse(idPart[1]);
                target.ActionSpawnParticle(profileID, loopValue);
            }
            else
            {
                Debug.LogWarning("[CBuffDuel] SpawnParticle(). ParticleID: " + idparticle);
            }
        }
    }

    /// <summary>
    /// Undoes SpawnParticle by parsing the same string, so both calls must receive the same value
    /// for a particle to be removed.
    /// </summary>
    private void UnSpawnParticle(string idparticle, CCharacter target)
    {
        if (idparticle.Length > 0)
        {
            var idPart = idparticle.Split('-');
            if (idPart.Length > 1)
            {
                var profileID = ushort.Parse(idPart[0]);
                var loopValue = ushort.Parse(idPart[1]);
                target.ActionUnspawnParticleByIDProfile(profileID, loopValue);
            }
            else
            {
                Debug.LogWarning("[CBuffDuel] UnSpawnParticle(). ParticleID: " + idparticle);
            }
        }
    }
}
