/*
 * Periodically queues a skill auto-cast with a given animation state while the buff lasts. A
 * two-step loop alternates between counting down and firing. The loop starts in CountDown, so the
 * first attempt comes only after one full countdown. Each firing checks that the skill is active
 * before queuing and then restarts the countdown. The buff timer runs alongside the loop and only
 * decides when the buff stops.
 */
using JCore;
using System;
using System.Collections.Generic;

public class CBuffSetAnimStateCountdown : CBuffBase
{
    private int m_nSkillIndex;
    private ushort m_nAnimState;
    private float m_fBuffTime;
    private float m_fCountDown;
    private JTimer m_pCountDownTimer;

    private EStep m_eStep;

    public CBuffSetAnimStateCountdown(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
        // Created in the constructor, not in InitBuff, so it exists before InstanceBuff arms it.
        m_pCountDownTimer = new JTimer();
    }

    public override void InitBuff()
    {
        string strField = string.Empty;
        // Fields are parsed in order. If a key is missing or unparsable, parsing stops there:
        // earlier fields keep their values and later ones stay 0. SkillIndex is read as a ushort,
        // so it ranges from 0 to 65535.
        try
        {
            strField = "SkillIndex";
            m_nSkillIndex = ushort.Parse(Values["SkillIndex"].ToString());

            strField = "AnimState";
            m_nAnimState = ushort.Parse(Values["AnimState"].ToString());

            strField = "BuffTime";
            m_fBuffTime = float.Parse(Values["BuffTime"].ToString());

            strField = "CountDown";
            m_fCountDown = float.Parse(Values["CountDown"].ToString());
        }
        catch (Exception)
        {
            
        }
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(m_fBuffTime);
        // Starting in CountDown rather than Ready delays the first firing by m_fCountDown.
        m_eStep = EStep.CountDown;
        m_pCountDownTimer.SetCountDown(m_fCountDown);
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

        // The step loop still runs on the frame the buff timer expires.
        UpdateStep(deltaTime);
    }

    public override void StopBuff()
    {
    }

    public override void DestroyBuff()
    {
    }

    private void UpdateStep(float dt)
    {
        switch (m_eStep)
        {
            // Firing takes a frame of its own: CountDown switches to Ready when its timer
            // finishes, and the next update fires. With CountDown 2 and BuffTime 5, firings happen
            // at about 2 s and 4 s, each a frame later.
            case EStep.Ready:
                OnActive();
                m_eStep = EStep.CountDown;
                m_pCountDownTimer.SetCountDown(m_fCountDown);
                break;
            case EStep.CountDown:
                {
                    m_pCountDownTimer.Update(dt);
                    if(m_pCountDownTimer.IsDone())
                    {
                        m_eStep = EStep.Ready;
                    }

                    break;
                }
            default:
                break;
        }
    }

    private void OnActive()
    {
        // The item is queued only if the skill is active at that moment; otherwise this cycle is
        // skipped and the countdown restarts anyway.
        if (Character.IsSkillActive(m_nSkillIndex))
        {
            Character.AutoCastComponent.AddAutoCastItem(MOBA.EAutoCastType.Skill, m_nAnimState, null);
        }
    }

    private enum EStep : byte
    {
        Ready = 0,
        CountDown = 1,
    }
}
