/*
 * Grows a stat bonus as the holder's own health falls below a trigger percentage, in steps of
 * percentValue, and shows one of three particle effects depending on how low health is.
 * InstanceBuff spawns all three effects and keeps their ids. UpdateBuff fetches the effects' game
 * objects on a later frame and then toggles them every frame. UpgradeBuff supplies the base HP
 * that the percentage is measured against, so it must run before UpdateBuff computes one. StopBuff
 * removes the three effects and the modifier.
 */
using UnityEngine;
using System.Collections.Generic;
using static JNetworkLayer.JSerializeProperties;
using JCore;
using MOBA;

public class CBuffModifyDataStatByPercentHPLost : CBuffBase
{
    private EEntityDataFields dataField = new EEntityDataFields();
    /// <summary>
    /// Remaining-health percentage, on a 0-100 scale, below which the bonus starts.
    /// </summary>
    private float percentTrigger;
    /// <summary>
    /// Number of percentage points that make up one step of modifyValue.
    /// </summary>
    private float percentValue;
    private float modifyValue;

    /// <summary>
    /// HP value read in UpgradeBuff; it stays 0 until that call.
    /// </summary>
    private float defaultHP;
    private float currentHP;
    private float percentHPLost;
    private float currentHPPercent;
    private float value;

    private GameObject buffParticleLevel1;
    private GameObject buffParticleLevel2;
    private GameObject buffParticleLevel3;
    /// <summary>
    /// Each array holds the two '-' separated parts of a config string; both parts are parsed as
    /// ushort when the effect is spawned and again when it is removed.
    /// </summary>
    private string[] buffParticleLevel1Value;
    private string[] buffParticleLevel2Value;
    private string[] buffParticleLevel3Value;
    /// <summary>
    /// Ids returned by ActionSpawnParticle, used to fetch each effect's game object.
    /// </summary>
    private ushort udidParticle1;
    private ushort udidParticle2;
    private ushort udidParticle3;

    private IPropertyModifier modifier;
    public CBuffModifyDataStatByPercentHPLost(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    { }

    public override void InitBuff()
    {
        dataField = (EEntityDataFields)(int.Parse(Values["datafield"].ToString()));
        percentTrigger = float.Parse(Values["percenttrigger"].ToString());
        percentValue = float.Parse(Values["percentvalue"].ToString());
        modifyValue = float.Parse(Values["modifyvalue"].ToString());
        buffParticleLevel1Value = Values["buffparticlelevel1"].ToString().Split('-');
        buffParticleLevel2Value = Values["buffparticlelevel2"].ToString().Split('-');
        buffParticleLevel3Value = Values["buffparticlelevel3"].ToString().Split('-');
    }

    public override void InstanceBuff()
    {        
        modifier = Character.GetPropertyModifier(dataField.ToString());

        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));

        udidParticle1 = Character.ActionSpawnParticle(ushort.Parse(buffParticleLevel1Value[0]),ushort.Parse(buffParticleLevel1Value[1]));
        udidParticle2 = Character.ActionSpawnParticle(ushort.Parse(buffParticleLevel2Value[0]), ushort.Parse(buffParticleLevel2Value[1]));
        udidParticle3 = Character.ActionSpawnParticle(ushort.Parse(buffParticleLevel3Value[0]), ushort.Parse(buffParticleLevel3Value[1]));
    }

    public override void UpgradeBuff()
    {
        // The HP property is converted through its string form to a float, and this is the 100%
        // reference for the calculations below.
        defaultHP = float.Parse(Character.GetPropertyValue(EEntityDataFields.HP).ToString());
    }


    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        if (buffTimer.IsJustDone())
        {
            eState = EBuffState.Stop;
        }

        if (modifier != null)
        {
            currentHP = Character.GetHealth();
            // Percentage of HP lost, on a 0-100 scale. Example: defaultHP 1000 and current HP 700
            // give 30 lost and 70 remaining.
            percentHPLost = ((defaultHP - currentHP) * 100) / defaultHP;
            currentHPPercent = 100 - percentHPLost;
          
            if (currentHPPercent < percentTrigger)
            {
                // The int cast applies only to the difference and truncates it to whole points
                // before the division by percentValue, so the quotient itself is not rounded.
                // Example: trigger 80, remaining 63.5, percentValue 5, modifyValue 2: 16.5
                // truncates to 16, 16 / 5 = 3.2, and 3.2 × 2 gives 6.4.
                value = (int)(percentTrigger - currentHPPercent) / percentValue * modifyValue;                
                modifier.SetValue(value);
            }
            else
            {
                // At or above the trigger, the bonus is cleared rather than left at its last
                // value.
                modifier.SetValue(0);
            }

            // A UnityEngine.Object converts to false when it is null or destroyed, so this branch
            // waits until all three effects have been found.
            if (buffParticleLevel1 && buffParticleLevel2 && buffParticleLevel3)
            {
                // Thresholds 20 and 50 are fixed, while the mildest level uses percentTrigger;
                // each band turns on exactly one effect. Example with trigger 80: 70 shows level
                // 1, 40 shows level 2, 10 shows level 3, and 85 shows none.
                if (currentHPPercent < 20)
                {
                    buffParticleLevel1.SetActive(false);
                    buffParticleLevel2.SetActive(false);
                    buffParticleLevel3.SetActive(true);
                }
                else if (currentHPPercent < 50)
                {
                    buffParticleLevel1.SetActive(false);
                    buffParticleLevel2.SetActive(true);
                    buffParticleLevel3.SetActive(false);
                }
                else if (currentHPPercent < percentTrigger)
                {
                    buffParticleLevel1.SetActive(true);
                    buffParticleLevel2.SetActive(false);
                    buffParticleLevel3.SetActive(false);
                }
                else
                {
                    buffParticleLevel1.SetActive(false);
                    buffParticleLevel2.SetActive(false);
                    buffParticleLevel3.SetActive(false);
                }
            }
            else
            {
                // The lookup repeats every frame until all three objects are non-null, which
                // covers effects that appear after the spawn call.
                buffParticleLevel1 = Character.GetParticleGameobject(udidParticle1);
                buffParticleLevel2 = Character.GetParticleGameobject(udidParticle2);
                buffParticleLevel3 = Character.GetParticleGameobject(udidParticle3);
            }
        }        
    }

    public override void StopBuff()
    {
        // Effects are removed using the same two parsed values that spawned them.
        Character.ActionRemoveParticleCountByIDProfile(ushort.Parse(buffParticleLevel1Value[0]), ushort.Parse(buffParticleLevel1Value[1]));
        Character.ActionRemoveParticleCountByIDProfile(ushort.Parse(buffParticleLevel2Value[0]), ushort.Parse(buffParticleLevel2Value[1]));
        Character.ActionRemoveParticleCountByIDProfile(ushort.Parse(buffParticleLevel3Value[0]), ushort.Parse(buffParticleLevel3Value[1]));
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
}
