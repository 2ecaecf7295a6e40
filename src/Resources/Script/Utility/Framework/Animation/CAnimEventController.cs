/*
 * Schedules per-state animation callbacks for a character through CJobScheduler. Awake loads the
 * state configs for this object's controller and gives each its clip length. EnterState picks a
 * config by state name and registers one timed callback per listed function. UpdateEvents re-times
 * those callbacks after the animator speed changes, and ClearEvents unregisters them. The list of
 * registered items is kept index-aligned with the config's function list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CAnimEventController : MonoBehaviour
{
    private CCharacterController mCharacterController;
    private Animator mAnimator;
    private List<CAnimStateConfig> mListStateAnimEvent;
    private List<CallBackItem> mListCurCallBackItem;
    private CAnimStateConfig mCurStateAnim;
    void Awake()
    {
        mCharacterController = GetComponent<CCharacterController>();
        mAnimator = GetComponent<Animator>();
        mListCurCallBackItem = new List<CallBackItem>();
        LoadStateAnimData();
    }
    private void LoadStateAnimData()
    {
        RuntimeAnimatorController ac = mAnimator.runtimeAnimatorController;
        // Configs are looked up by the character controller's GameObject name, so renaming that
        // object changes which configs load.
        mListStateAnimEvent = CDataManager.Instance.GetAnimStateConfig(mCharacterController.gameObject.name);
        for (int i = 0; i < mListStateAnimEvent.Count; ++i)
        {
            CAnimStateConfig item = mListStateAnimEvent[i];
            float length = CDataManager.Instance.GetCharacterAnimationLength(item.ClipName);
            item.Length = length;
        }
    }
   
    public void EnterState(string stateName, int circleOffset = 0, Action endOfCircle = null, Action beginNewCircle = null)
    {
        if (mListStateAnimEvent == null)return;
        for (int i = 0; i < mListStateAnimEvent.Count; ++i)
        {
            // Only the first config whose StateName matches is used, and an unknown name leaves
            // the current state and its callbacks as they were.
            if (mListStateAnimEvent[i].StateName == stateName)
            {
                mCurStateAnim = mListStateAnimEvent[i];
                AddEvents(circleOffset, endOfCircle, beginNewCircle);
                break;
            }
            
        }
    }
    private void AddEvents(int circleOffset = 0, Action endOfCircle = null, Action beginNewCircle = null)
    {
        // Earlier items are dropped from the list without being unregistered, so ClearEvents has
        // to run before entering a new state for them to leave the scheduler.
        mListCurCallBackItem.Clear();
        Action action;
        float duration;
        float normalizedTime;
        float speed = mAnimator.speed;
        for (int i = 0; i < mCurStateAnim.ListFunctionName.Count; ++i)
        {
            action = mCharacterController.GetAnimationCallback(mCurStateAnim.ListFunctionName[i]);
            if (action == null)
            {
                // A null placeholder keeps later indexes lined up with ListNormalizedTime and
                // ListExtraArgs.
                mListCurCallBackItem.Add(null);
                continue;
            }
            // Clip length in seconds is scaled by 1/speed into milliseconds and truncated. For
            // example, length 1.5 at speed 2 gives 750, and a normalized time of 0.4 fires at 300.
            duration = (int)(mCurStateAnim.Length * ( 1.0f/speed) * 1000);
            normalizedTime = (int)(duration * mCurStateAnim.ListNormalizedTime[i]);
            CallBackItem cI = CJobScheduler.Instance.RegisterCallback((int)duration, (int)normalizedTime, action, true, mCurStateAnim.ListExtraArgs[i]);
            cI.UpdateCircleOffset(circleOffset);
            if (endOfCircle != null)
            {
                cI.OnCompleteCircle = endOfCircle;
            }
            if (beginNewCircle != null)
            {
                cI.OnBeginNewCircle = beginNewCircle;
            }
            mListCurCallBackItem.Add(cI);
        }
    }
    public void UpdateEvents(int circleOffset = 0)
    {
        if (mCurStateAnim == null)return;
        float duration, normalizedTime;
        float speed = mAnimator.speed;
        for (int i = 0; i < mCurStateAnim.ListFunctionName.Count && i < mListCurCallBackItem.Count; ++i)
        {
            if (mListCurCallBackItem[i] == null) continue;
            duration = (int)(mCurStateAnim.Length * (1.0f/speed) * 1000);
            normalizedTime = (int)(duration * mCurStateAnim.ListNormalizedTime[i]);
            
            CJobScheduler.Instance.UpdateCallback(mListCurCallBackItem[i],(int)duration,(int)normalizedTime, circleOffset);
        }
    }
    public void ClearEvents()
    {
        for (int i = 0; i < mListCurCallBackItem.Count; ++i)
        {
            if (mListCurCallBackItem[i] == null) continue;
            CJobScheduler.Instance.UnRegisterCallback(mListCurCallBackItem[i]);
        }
    }
}
