/*
 * Queues an auto-cast skill with a configured animation state after every waiting interval, for as
 * long as the 999-second buff countdown runs. UpdateBuff advances both timers, re-arms the
 * stopwatch whenever it finishes, and adds the cast with no particle list.
 */
using MOBA;
using System.Collections.Generic;
using JCore;

public class CBuffStopWatchActivePassiveSkill : CBuffBase
{
    private int m_nAnimState;
    private JTimer m_pStopWatch;
    private float m_fWaitingTime;

    public CBuffStopWatchActivePassiveSkill(CCharacter character, int id, Dictionary<string, object> values)
      : base(character, id, values)
    {
      this.m_pStopWatch = new JTimer();
    }

    public override void InitBuff()
    {
      this.m_nAnimState = int.Parse(this.Values["AnimState"].ToString());
      this.m_fWaitingTime = float.Parse(this.Values["WaitingTime"].ToString());
    }

    public override void InstanceBuff()
    {
      this.buffTimer.SetCountDown(999f);
      this.m_pStopWatch.SetCountDown(this.m_fWaitingTime);
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
      this.buffTimer.Update(deltaTime);
      this.m_pStopWatch.Update(deltaTime);
      // Stop is set without returning, so a cast can still be queued on the final update.
      if (this.buffTimer.IsDone())
        this.eState = CBuffBase.EBuffState.Stop;
      if (!this.m_pStopWatch.IsDone())
        return;
      // Re-arming before queuing makes the casts repeat; with a waiting time of 4, for example,
      // they come at about 4, 8 and 12 seconds.
      this.m_pStopWatch.SetCountDown(this.m_fWaitingTime);
      this.Character.AutoCastComponent.AddAutoCastItem(EAutoCastType.Skill, (sbyte) this.m_nAnimState, (List<string>) null);
    }

    public override void StopBuff()
    {
    }

    public override void DestroyBuff()
    {
    }
}
