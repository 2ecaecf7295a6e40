/*
 * Charms the owning character for a set time: unless it is already charmed, it shows a signal
 * particle, adds silence and charm counts, and keeps forcing its attack target to a character
 * picked at random with the AllAllianceAliveWithOutMC scan mode. InitBuff parses Values and
 * InstanceBuff applies the effect. UpdateBuff re-applies the chosen target every update, and the
 * OnAttack handler picks a new one after each attack. StopBuff hands back the counts it received
 * and clears the target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CBuffCharm : CBuffBase
{
  
    private float m_fBuffTime = 0;
    /// <summary>
    /// The values returned by AddSilentCount and AddCharmCount are kept so StopBuff passes the same
    /// amounts back. They stay 0 when InstanceBuff skipped the effect.
    /// </summary>
    private int m_nSilentCount;
    private int m_nCharmCount;
    private ushort m_nCasterID;
    private ushort m_nTargetToAttackID;
    private CCharacter m_pCaster;
    private CCharacter m_pTargetToAttack;
    private string m_strParticleSignal = string.Empty;

    public CBuffCharm(CCharacter character, Int32 id, Dictionary<string, object> values)
        : base(character, id, values)
    {
        m_fBuffTime = 0;
        m_nSilentCount = 0;
        m_nCharmCount = 0;
        m_strParticleSignal = string.Empty;
        m_nCasterID = 0;
        m_nTargetToAttackID = 0;
        m_pCaster = null;
        m_pTargetToAttack = null;
    }

    public override void InitBuff()
    {
        // Values must hold BuffTime, Caster and ParticleSignal. A missing key makes the dictionary
        // indexer throw, and a non-numeric value makes Parse throw.
        m_fBuffTime = float.Parse(Values["BuffTime"].ToString());
        m_nCasterID = ushort.Parse(Values["Caster"].ToString());
        m_strParticleSignal = string.Empty;
        m_strParticleSignal = Values["ParticleSignal"].ToString();
        m_pCaster = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;

    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(m_fBuffTime);
        // This is subscribed before the charm check, so the unsubscribe in StopBuff is balanced in
        // both branches.
        Character.OnAttack += OnAttack;

        // ถ้ากำลังโดนจิตอยู่ เราจะไม่เข้าไปปลุกปั่น
        if (Character.IsCharm())
        {
            eState = EBuffState.Stop;
        }
        else
        {
            SpawnParticle(m_strParticleSignal, Character);
            m_nSilentCount = Character.AddSilentCount();
            m_nCharmCount = Character.AddCharmCount();
            m_pTargetToAttack = CGameUtility.FindTargetRandom(Character, null, Character.GetPosition(), MOBA.EScanMode.AllAllianceAliveWithOutMC, 1000, 0);

        }

    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);

        // คำนวณเวลาที่จะสร้าง หรือ ทำลาย บัพ
        if (buffTimer.IsJustDone() || Character.IsAlive() == false)
        {
            eState = EBuffState.Stop;
            return;
        }

        // กำหนดลูกฟาดเป้าหมาย
        Character.SetTargetEntity(m_pTargetToAttack);
    }

    public override void StopBuff()
    {
        // m_nCharmCount is still 0 when InstanceBuff found the character already charmed, so that
        // case skips removing a particle it never spawned.
        if (m_nCharmCount > 0)
        {
            UnSpawnParticle(m_strParticleSignal, Character);
        }

        Character.RemoveSilentCount(m_nSilentCount);
        Character.RemoveCharmCount(m_nCharmCount);
        Character.OnAttack -= OnAttack;
        // Clears the forced target so the character is not left locked on the last random pick.
        Character.SetTargetEntity(null);
    }

    public override void DestroyBuff()
    {

    }

    void OnAttack(CEntity character, MOBA.EHitType hitType)
    {
        // Each attack picks a fresh random target, which the next UpdateBuff applies.
        m_pTargetToAttack = CGameUtility.FindTargetRandom(Character, null, Character.GetPosition(), MOBA.EScanMode.AllAllianceAliveWithOutMC, 1000, 0);
    }

    /// <summary>
    /// Expects the form "profile-loop"; for example, "12-1" spawns profile 12 with loop value 1. An
    /// empty string does nothing, a string without '-' only logs a warning, and non-numeric parts
    /// make ushort.Parse throw.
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
