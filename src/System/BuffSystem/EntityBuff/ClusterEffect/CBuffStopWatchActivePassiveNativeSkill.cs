/*
 * Runs a stopwatch set from the configured waiting time alongside a 999-second buff countdown. The
 * buff stops when the countdown finishes; once the stopwatch reports done, each update writes a
 * log line.
 */
using System.Collections.Generic;
using JCore;
using UnityEngine;

public class CBuffStopWatchActivePassiveNativeSkill : CBuffBase
{
    private JTimer m_pStopWatch;
    private float m_fWaitingTime;
    private int m_nSkillID;

    public CBuffStopWatchActivePassiveNativeSkill(CCharacter character, int id, Dictionary<string, object> values)
      : base(character, id, values)
    {
      // Created in the constructor rather than in InitBuff, so it exists before any configuration
      // is read.
      this.m_pStopWatch = new JTimer();
    }

    public override void InitBuff()
    {
      this.m_nSkillID = int.Parse(this.Values["NextSkillID"].ToString());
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
      // The stop check does not return, so the stopwatch check below still runs on that update.
      if (this.buffTimer.IsDone())
        this.eState = CBuffBase.EBuffState.Stop;
      if (!this.m_pStopWatch.IsDone())
        return;
      UnityEngine.Debug.Log((object) "[CBuffStopWatchActivePassiveNativeSkill] UpdateBuff(): To active passive native skill.");
    }

    public override void StopBuff()
    {
    }

    public override void DestroyBuff()
    {
    }
}
