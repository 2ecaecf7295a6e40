/*
 * Produces a character's health change per update and applies life steal. Calculate returns the
 * queued TotalHPHeal plus the character's HP regen once per second, then clears the queue. Heal
 * scales its value by healing power, while Reduce queues its value as given. Normal and AoE-normal
 * hits received by this character heal the attacker by a share of the damage.
 */
using JCore;
using MOBA;
public class CHealthCompoment
{
    CCharacter m_pCharacter = null;
    JTimer m_HealthRegenTimer = new JTimer();
    public CHealthCompoment(CCharacter pCharacter)
    {
        m_pCharacter = pCharacter;
        HealthRegen = 0;
        DefaultHealth = 1;
        m_HealthRegenTimer.SetCountDown(1f);
        if (m_pCharacter != null)
            m_pCharacter.OnReceiveDamage += OnReceiveDamage;
    }
    //================= Properties
    public CEntity Healer { get; private set; }
    public int HealthRegen { get; set; }
    public int DefaultHealth { get; set; }
    public int TotalHPHeal { get; private set; }
    public int Calculate(float dt)
    {
        int result = TotalHPHeal;
        TotalHPHeal = 0;
        m_HealthRegenTimer.Update(dt);
        if (m_HealthRegenTimer.IsJustDone())
        {
            CCharacterData data = m_pCharacter.GetCharacterData();
            HealthRegen = (int)data.GetHPRegen();

            result += HealthRegen;
            m_HealthRegenTimer.SetCountDown(1f);
        }
        return result;
    }

    public void Heal(CEntity healer, int value, out int recivedHealth)
    {
        Healer = healer;
        CCharacterData data = m_pCharacter.GetCharacterData();
        // With value 100 and healing power 0.25, the character receives 100 + 25 = 125.
        recivedHealth = (int)(value + value * (data.GetHealingPower()));
        TotalHPHeal += recivedHealth;
    }
    public void Reduce(CEntity healer, int value, out int recivedHealth)
    {
        Healer = healer;
        CCharacterData data = m_pCharacter.GetCharacterData();
        // No healing power is applied here; the value is queued unchanged.
        recivedHealth = (value);
        TotalHPHeal += recivedHealth;
    }

    void OnReceiveDamage(CEntity attacker, ushort damage, EHitType hitType)
    {
        //just apply for noraml attack'  damage
        bool isApply = false;
        isApply |= (hitType == EHitType.Normal);
        isApply |= (hitType == EHitType.AoeNormal);
        if (!isApply) return;
        if (attacker == null) return;
        CCharacter character = attacker as CCharacter;
        // The as-cast yields null for an attacker that is not a CCharacter, and this call would
        // then throw before the data check.
        CCharacterData dataAttacker = character.GetCharacterData();
        if (dataAttacker == null) return;
        float lifeStealPercent = dataAttacker.GetLifeStealPower();
        byte isCritical = CGameUtility.LogicalRandomChance(dataAttacker.GetChanceCritical());
        // The byte from LogicalRandomChance multiplies the heal, so a 0 cancels it. Damage 200
        // with life steal 0.1 and a byte of 1 heals 20.
        int hp = (int)((float)damage * lifeStealPercent * isCritical);
        if (hp <= 0) return;
        //send to client to play hit particle
        character.ApplyHeal(character, hp);
        ushort particleId = 380;
        ushort nextProfileId = 0;
        character.ActionSpawnParticle(particleId, nextProfileId);
    }
}
