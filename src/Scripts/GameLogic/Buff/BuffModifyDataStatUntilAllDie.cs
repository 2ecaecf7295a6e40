/*
 * Adds a flat amount to one stat of the owning character until its countdown ends or until the
 * entity named by ownerudid or the owning character itself is killed. StopBuff removes both death
 * subscriptions, then zeroes and removes the modifier.
 */
using System.Collections.Generic;

using MOBA;

using static JNetworkLayer.JSerializeProperties;

public class CBuffModifyDataStatUntilAllDie : CBuffBase
{
    private EEntityDataFields dataField;
    private float modifyValue;

    private IPropertyModifier modifier;

    private CCharacter owner;


    public CBuffModifyDataStatUntilAllDie(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }


    public override void InitBuff()
    {
        GetParticle("modifyparticle");

        // The config number is narrowed to a byte before the enum cast, so values above 255 wrap.
        dataField = (EEntityDataFields)(byte)int.Parse(Values["datafield"].ToString());
        modifyValue = float.Parse(Values["modifyvalue"].ToString());

        // A direct cast, so an entity that is not a CCharacter throws here instead of yielding
        // null.
        owner = (CCharacter)CEntityManager.Instance.FindEntityByUDID(ushort.Parse(Values["ownerudid"].ToString()));
    }

    public override void InstanceBuff()
    {
        PlayParticle(null);

		buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));

        owner.OnKilled += OnCharacterKilled;
        Character.OnKilled += OnCharacterKilled;

        modifier = Character.GetPropertyModifier(dataField.ToString());
        if (modifier != null)
        {
            // Unlike the percent-based buffs, the bonus is the raw modifyvalue.
            modifier.SetValue(modifyValue);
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
        owner.OnKilled -= OnCharacterKilled;
        Character.OnKilled -= OnCharacterKilled;

        if (modifier != null)
        {
            modifier.SetValue(0);
            Character.RemovePropertyModifier(dataField.ToString(), modifier);
            modifier = null;
        }
    }

    public override void DestroyBuff()
    {
        
    }

    /// <summary>
    /// The killed entity is ignored; a death received by either subscription ends the buff.
    /// </summary>
    private void OnCharacterKilled(CEntity obj)
    {
        eState = EBuffState.Stop;
    }
}
