/*
 * Gives the owning character a stat bonus that grows by modifyvalue for each enemy death and
 * resets to zero whenever the character raises OnPassPiece. InstanceBuff starts the bonus at zero
 * and subscribes to the OnKilled event of every character in the enemy list at that moment, so
 * enemies added later are not counted. StopBuff zeroes the bonus and unsubscribes from the enemies
 * held in listEnemy and from OnPassPiece.
 */
using System;
using System.Collections.Generic;

using MOBA;

using static JNetworkLayer.JSerializeProperties;

public class CBuffModifyDataStatWhenEnemyDie : CBuffBase
{
    private EEntityDataFields dataField;
    private float modifyValue;
    private float tmpModifyValue;

    private IPropertyModifier modifier;

    private string particle;

	private List<CCharacter> listEnemy;

    

    public CBuffModifyDataStatWhenEnemyDie(CCharacter character, int id, 
	                                           Dictionary<string, object> values)
        : base(character, id, values)
    {

    }


    public override void InitBuff()
    {
        GetParticle("modifyparticle");

        dataField = (EEntityDataFields)(byte)int.Parse(Values["datafield"].ToString());
        modifyValue = float.Parse(Values["modifyvalue"].ToString());

        particle = Values["particle"].ToString();
    }

    public override void InstanceBuff()
    {
        PlayParticle(null);

		buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));

		this.tmpModifyValue = 0;
        modifier = Character.GetPropertyModifier(dataField.ToString());
		// The bonus starts at zero; only kills raise it.
		modifier.SetValue(tmpModifyValue);

		this.listEnemy = CEntityManager.Instance.EnemyCharacters;
		for (int i = 0; i < listEnemy.Count; i++)
		{
			this.listEnemy[i].OnKilled += OnKilled;
		}

	    this.Character.OnPassPiece += OnPassPiece;
	}

    private void OnPassPiece()
    {
        // Passing a piece discards all stacks gathered so far.
        this.tmpModifyValue = 0;
        if (this.modifier != null)
        {
            this.modifier.SetValue(this.tmpModifyValue);
        }
    }

    private void OnKilled(CEntity obj)
    {
        // Stacks per kill: with modifyvalue 5, three enemy deaths give 15 until the next pass
        // resets it.
        tmpModifyValue += modifyValue;
        if (modifier != null)
        {
			// The text before the first '-' is the particle name, and the text between the first
			// and second '-' is parsed as an int.
			if (! particle.Equals(string.Empty))
			{
				CPoolerManager.Instance.UseParticle(Character, particle.Split('-')[0], 
                                             int.Parse(particle.Split('-')[1]));
			}

            modifier.SetValue(tmpModifyValue);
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

        if (modifier != null)
        {
            modifier.SetValue(0);
            modifier = null;
        }



        for (int i = 0; i < listEnemy.Count; i++)
        {
            this.listEnemy[i].OnKilled -= OnKilled;
        }
        this.Character.OnPassPiece -= OnPassPiece;
    }

    public override void DestroyBuff()
    {

    }
}
