/*
 * Grants the owning character a bonus to one stat, sized as a percent of that stat's value when
 * the buff starts. The buff ends when its countdown finishes or when either the caster or the
 * target character is killed. InitBuff parses the config and resolves both characters, and
 * InstanceBuff needs them to subscribe to their deaths, so it must run after InitBuff. StopBuff
 * undoes both subscriptions, then zeroes and removes the modifier.
 */
using System.Collections.Generic;

using MOBA;

using static JNetworkLayer.JSerializeProperties;

public class CBuffModifyDataStatPercentUntilAllDie : CBuffBase
{
    private CCharacter m_pCaster;
    private CCharacter m_pTarget;

    private float m_fBuffTime;

    private float m_fModifyPercent;
    private float value;
    
    private EEntityDataFields m_eDataField;

    private IPropertyModifier modifier;

    public CBuffModifyDataStatPercentUntilAllDie(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }


    public override void InitBuff()
    {
        GetParticle("modifyparticle");

        ushort nCasterID = ushort.Parse(Values["Caster"].ToString());
        ushort nTargetID = ushort.Parse(Values["Target"].ToString());

        m_fBuffTime = float.Parse(Values["bufftime"].ToString());
        m_fModifyPercent = float.Parse(Values["modifypercent"].ToString());
        m_eDataField = (EEntityDataFields)(byte)int.Parse(Values["datafield"].ToString());

        m_pCaster = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
        m_pTarget = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;
    }

    public override void InstanceBuff()
    {
        PlayParticle(null);

		buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));

        // One handler serves both deaths, so whichever character dies first ends the buff.
        m_pCaster.OnKilled += OnCharacterKilled;
        m_pTarget.OnKilled += OnCharacterKilled;

        modifier = Character.GetPropertyModifier(m_eDataField.ToString());
        if (modifier != null)
        {
            // The bonus is fixed here from the stat at start time: a stat of 200 with
            // modifypercent 15 gives 200 * 15 / 100 = 30, and later changes to the stat do not
            // resize it.
            value = float.Parse(Character.GetPropertyValue(m_eDataField).ToString());
            value = value * m_fModifyPercent / 100;
            modifier.SetValue(value);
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
        }
    }

    public override void StopBuff()
    {
        StopParticle(null);
        m_pCaster.OnKilled -= OnCharacterKilled;
        m_pTarget.OnKilled -= OnCharacterKilled;

        if (modifier != null)
        {
            // Zeroing before removal clears the bonus, and clearing the field makes a repeated
            // StopBuff skip this block.
            modifier.SetValue(0);
            Character.RemovePropertyModifier(m_eDataField.ToString(), modifier);
            modifier = null;
        }
    }

    public override void DestroyBuff()
    {
        
    }

    /// <summary>
    /// The killed entity is ignored; this only flags the buff to stop, and the teardown is in
    /// StopBuff.
    /// </summary>
    private void OnCharacterKilled(CEntity obj)
    {
        eState = EBuffState.Stop;
    }
}
