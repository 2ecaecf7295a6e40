/*
 * Heals the buff holder by a fixed amount each time an enemy character dies during the buff's
 * lifetime. InstanceBuff hooks OnKilled on every character in the entity manager's enemy list.
 * StopBuff unhooks them from that same list once bufftime has elapsed.
 */
using MOBA;
using System.Collections.Generic;
using UnityEngine;

public class CBuffHealHPWhenEnemyDie : CBuffBase
{
    #region Constructor
    private string particle;
    private int heal;

    private List<CCharacter> listEnemy;

    public CBuffHealHPWhenEnemyDie(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        GetParticle("buffparticle");

        heal = int.Parse(Values["heal"].ToString());
        particle = Values["particle"].ToString();
    }

    public override void InstanceBuff()
    {
        PlayParticle();

        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));

        // The manager's list reference is kept so that StopBuff walks the same list object;
        // enemies added after this loop are not hooked.
        listEnemy = CEntityManager.Instance.EnemyCharacters;
        for (int i = 0; i < listEnemy.Count; ++i)
        {
            listEnemy[i].OnKilled += OnKilled;
        }
    }

    private void OnKilled(CEntity obj)
    {
        // An empty particle string skips the effect. Otherwise the text before the first '-' and
        // the integer parsed after it are passed to UseParticle.
        if (!particle.Equals(string.Empty))
        {
            CPoolerManager.Instance.UseParticle(Character, particle.Split('-')[0], int.Parse(particle.Split('-')[1]));
        }

        Character.ApplyHeal(Character, heal);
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

        for (int i = 0; i < listEnemy.Count; ++i)
        {
            listEnemy[i].OnKilled -= OnKilled;
        }
    }

    public override void DestroyBuff()
    {
    }
    #endregion
}
