/*
 * Plays a buff particle for a set time and spawns up to three more particles on the character,
 * each after its own configured delay. InitBuff reads the three delays and the optional particle
 * names. InstanceBuff arms all the timers. UpdateBuff advances them and spawns the matching
 * particle when one completes.
 */
using System.Collections.Generic;
using JCore;

public class CBuffSpawnParticleByTime : CBuffBase
{
    private JTimer intervalTimer_1;
    private JTimer intervalTimer_2;
    private JTimer intervalTimer_3;
    private float intervalTime_1;
    private float intervalTime_2;
    private float intervalTime_3;
    private string particle_1;
    private string particle_2;
    private string particle_3;

    public CBuffSpawnParticleByTime(CCharacter character, int id, Dictionary<string, object> values)
      : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
      this.GetParticle("buffparticle");
      // The three delay keys are required; the dictionary indexer throws if any of them is
      // missing.
      this.intervalTime_1 = float.Parse(this.Values["intervaltime_1"].ToString());
      this.intervalTime_2 = float.Parse(this.Values["intervaltime_2"].ToString());
      this.intervalTime_3 = float.Parse(this.Values["intervaltime_3"].ToString());
      this.intervalTimer_1 = new JTimer();
      this.intervalTimer_2 = new JTimer();
      this.intervalTimer_3 = new JTimer();
      // Particle names default to empty and are replaced only when their key exists.
      this.particle_1 = string.Empty;
      this.particle_2 = string.Empty;
      this.particle_3 = string.Empty;
      if (this.Values.ContainsKey("particle_1"))
        this.particle_1 = this.Values["particle_1"].ToString();
      if (this.Values.ContainsKey("particle_2"))
        this.particle_2 = this.Values["particle_2"].ToString();
      if (!this.Values.ContainsKey("particle_3"))
        return;
      this.particle_3 = this.Values["particle_3"].ToString();
    }

    public override void InstanceBuff()
    {
      this.PlayParticle(null);
      // Each interval timer is armed once here and is not re-armed anywhere in this class.
      this.intervalTimer_1.SetCountDown(this.intervalTime_1);
      this.intervalTimer_2.SetCountDown(this.intervalTime_2);
      this.intervalTimer_3.SetCountDown(this.intervalTime_3);
      this.buffTimer.SetCountDown(float.Parse(this.Values["bufftime"].ToString()));
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
      // The interval timers advance before the buff timer, so a particle whose delay ends on the
      // same update as the buff is still spawned.
      this.intervalTimer_1.Update(deltaTime);
      if (this.intervalTimer_1.IsJustDone())
        CGameUtility.SpawnParticle(this.Character, this.particle_1);
      this.intervalTimer_2.Update(deltaTime);
      if (this.intervalTimer_2.IsJustDone())
        CGameUtility.SpawnParticle(this.Character, this.particle_2);
      this.intervalTimer_3.Update(deltaTime);
      if (this.intervalTimer_3.IsJustDone())
        CGameUtility.SpawnParticle(this.Character, this.particle_3);
      this.buffTimer.Update(deltaTime);
      if (!this.buffTimer.IsJustDone())
        return;
      this.eState = CBuffBase.EBuffState.Stop;
    }

    public override void StopBuff()
    {
      this.StopParticle(null);
    }

    public override void DestroyBuff()
    {
    }
}
