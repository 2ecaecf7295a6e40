/*
 * Raises one stat on every character in the entity manager's owner list by a fixed step each time
 * any of them is killed, until the buff timer runs out. InstanceBuff takes a property modifier
 * from each listed character, sets it to zero and subscribes OnKilled to that character's death
 * event. OnKilled adds modifyValue to one shared running total and writes that total into every
 * modifier. OnPassPiece on the buff holder resets the total to zero, and StopBuff unsubscribes,
 * zeroes and removes every modifier.
 */
using UnityEngine;
using System.Collections.Generic;
using static JNetworkLayer.JSerializeProperties;
using JCore;
using MOBA;

public class CBuffModifyDataStatAllTeamWhenTeammateDie : CBuffBase
{
    private EEntityDataFields dataField = new EEntityDataFields();
    private float modifyValue;
    /// <summary>
    /// Running total shared by all modifiers: it starts at 0 and grows by modifyValue per death.
    /// Example: with modifyValue 5, after two deaths every teammate's modifier holds 10.
    /// </summary>
    private float tmpModifyValue;
    /// <summary>
    /// One slot per entry in CEntityManager.Instance.OwnerCharacters, in list order; every loop
    /// indexes it by list position, so the list must keep its count and order between InstanceBuff
    /// and StopBuff.
    /// </summary>
    private IPropertyModifier[] modifier;
    private string particle;

    public CBuffModifyDataStatAllTeamWhenTeammateDie(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    { }

    public override void InitBuff()
    {
        GetParticle("modifyparticle");
        dataField = (EEntityDataFields)(int.Parse(Values["datafield"].ToString()));
        modifyValue = float.Parse(Values["modifyvalue"].ToString());
        particle = Values["particle"].ToString(); 
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        modifier = new IPropertyModifier[CEntityManager.Instance.OwnerCharacters.Count];
        tmpModifyValue = 0;
        for (int i = 0; i < CEntityManager.Instance.OwnerCharacters.Count; i++)
        {
            // Removing before adding keeps a single subscription per character if InstanceBuff
            // runs again, since removing a delegate that was never added has no effect.
            CEntityManager.Instance.OwnerCharacters[i].OnKilled -= new System.Action<CEntity>(OnKilled);
            CEntityManager.Instance.OwnerCharacters[i].OnKilled += new System.Action<CEntity>(OnKilled);
            modifier[i] = CEntityManager.Instance.OwnerCharacters[i].GetPropertyModifier(dataField.ToString());
            if(modifier[i] != null)
            {
                modifier[i].SetValue(tmpModifyValue);
            }            
        }
        // Same remove-then-add pattern, so a repeated InstanceBuff does not make one pass-piece
        // event reset the total twice.
        Character.OnPassPiece -= new System.Action(OnPassPiece);
        Character.OnPassPiece += new System.Action(OnPassPiece);
    }

    private void OnPassPiece()
    {
        // Only the total is reset; the death subscriptions stay, so later deaths build it up again
        // from 0.
        tmpModifyValue = 0;
        for (int i = 0; i < CEntityManager.Instance.OwnerCharacters.Count; i++)
        {
            if (modifier[i] != null)
            {
                modifier[i].SetValue(tmpModifyValue);
            }
        }
    }
    private void OnKilled(CEntity obj)
    {
        // The total rises once per death, not once per character, and is then copied to every
        // modifier.
        tmpModifyValue += modifyValue;
        for (int i = 0; i < CEntityManager.Instance.OwnerCharacters.Count; i++)
        {
            if (modifier[i] != null)
            {
                if(!particle.Equals(string.Empty))
                {
                    // The particle string holds two parts separated by '-': the first is passed as
                    // the particle name and the second is parsed as an int, and the effect plays
                    // on each character whose modifier exists.
                    CPoolerManager.Instance.UseParticle(CEntityManager.Instance.OwnerCharacters[i], particle.Split('-')[0], int.Parse(particle.Split('-')[1]));
                }
                modifier[i].SetValue(tmpModifyValue);                
            }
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
        StopParticle();
        Character.OnPassPiece -= new System.Action(OnPassPiece);
        for (int i = 0; i < CEntityManager.Instance.OwnerCharacters.Count;i++)
        {
            CEntityManager.Instance.OwnerCharacters[i].OnKilled -= new System.Action<CEntity>(OnKilled);
            if (modifier[i] != null)
            {
                // Each modifier is zeroed before removal, then its slot is cleared so it is not
                // touched again.
                modifier[i].SetValue(0);
                CEntityManager.Instance.OwnerCharacters[i].RemovePropertyModifier(dataField.ToString(), modifier[i]);
                modifier[i] = null;
            }
        }
    }

    public override void DestroyBuff()
    {

    }
}
