/*
 * Gives the holder a stat bonus proportional to how many enemy characters are alive, active and
 * below a health percentage. Once a second, UpdateBuff counts the qualifying entries in
 * CEntityManager.Instance.EnemyCharacters and sets the modifier to modifyValue times that count. A
 * pass-piece event resets the bonus to 0 until the next count, and StopBuff zeroes it when the
 * buff timer ends.
 */
using UnityEngine;
using System.Collections.Generic;
using static JNetworkLayer.JSerializeProperties;
using JCore;
using MOBA;

public class CBuffModifyDataStatByPercentHPEnemyLost : CBuffBase
{
    private EEntityDataFields dataField = new EEntityDataFields();
    private float modifyValue;
    private float percentHPLost;
    private IPropertyModifier modifier;
    private string particle;
    private JTimer intervalTime;
    private ushort count;
    private List<CCharacter> listEnemy;
    public CBuffModifyDataStatByPercentHPEnemyLost(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    { }

    public override void InitBuff()
    {
        GetParticle("modifyparticle");
        dataField = (EEntityDataFields)(int.Parse(Values["datafield"].ToString()));
        modifyValue = float.Parse(Values["modifyvalue"].ToString());
        percentHPLost = float.Parse(Values["percenthplost"].ToString());
        particle = Values["particle"].ToString();
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        modifier = Character.GetPropertyModifier(dataField.ToString());
        // The bonus starts at 0 and is set by the first count, one second later.
        modifier.SetValue(0);        
        listEnemy = CEntityManager.Instance.EnemyCharacters;
        intervalTime = new JTimer();
        intervalTime.SetCountDown(1.0f);
        Character.OnPassPiece += new System.Action(OnPassPiece);
    }

    private void OnPassPiece()
    {
        if(modifier != null)
        {
             modifier.SetValue(0);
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
        intervalTime.Update(deltaTime);
        if(intervalTime.IsJustDone())
        {
            // The count restarts from 0 on every tick, so it reflects only the enemies that
            // qualify right now.
            count = 0;
            for(int i = 0; i < listEnemy.Count; i ++)
            {
                // Health above 0 leaves out dead enemies, and health below percentHPLost picks the
                // wounded ones; both bounds are strict. Example: percentHPLost 30 with enemies at
                // 0, 20, 30 and 50 counts only the one at 20, and only if its game object is
                // active.
                if(listEnemy[i].GetHealthPercentage() > 0 && listEnemy[i].GetHealthPercentage() < percentHPLost && listEnemy[i].UnityGameObject.activeSelf)
                {
                    count ++;
                }
            }
            // The count overwrites the bonus rather than adding to it, so the bonus drops when
            // enemies heal or die. Example: modifyValue 4 and three qualifying enemies give 12.
            modifier.SetValue(modifyValue * count);
            intervalTime.SetCountDown(1.0f);
        }
        
    }

    public override void StopBuff()
    {
        StopParticle();
        Character.OnPassPiece -= new System.Action(OnPassPiece);
        if (modifier != null)
        {
            modifier.SetValue(0);
            modifier = null;
        }
    }

    public override void DestroyBuff()
    {

    }
}
