/*
 * Schedules ultimate reminders and swipe-to-move prompts for one campaign, each with its own step
 * counter. Repeated calls advance the counters by reading the current piece index and time from
 * the campaign mode. An ultimate reminder is delayed: finding a hero through GetCharacterMaxFury
 * arms a remind time, and the highlight appears on a later call. The move sequence shows a swipe
 * from a chosen character's target entity toward a fixed point, then later asks the tutorial
 * manager to check the move. Only the first move prompt makes a method return true.
 */
using MOBA;
using UnityEngine;

public class CTutorialCampaign20002 : CTutorialCampaign {
    private CCampaignMode mCampaignMode;
    private CInputController mInputController;
    /// <summary>
    /// Holds the piece time at which the armed reminder may show, set 1000 past the time the hero
    /// was found.
    /// </summary>
    private float mUltimateRemindTime;
    private int mUltimateStep;
    private int mMoveStep;

    public CTutorialCampaign20002(CCampaignMode campaignMode, CInputController inputController) {
        mCampaignMode = campaignMode;
        mInputController = inputController;
        mUltimateStep = 1;
        mMoveStep = 1;
    }

    public bool CheckUltimate() {
        // Resets the ultimate sequence early in every piece, so each qualifying piece gets its own
        // reminder.
        if (mCampaignMode.CurrentPieceTime <= 1000.0f) {
            mUltimateStep = 1;
        }

        if (mCampaignMode.CurrentPieceIndex == 1 && mCampaignMode.CurrentPieceTime >= 5000.0f) {
            if (mUltimateStep == 1 && CTutorialManager.Instance.GetCharacterMaxFury(CEntityManager.Instance.OwnerHeroes) != null) {
                // For example, if the hero is found at time 5000, the reminder shows on the first
                // call at or after 6000.
                mUltimateRemindTime = mCampaignMode.CurrentPieceTime + 1000.0f;
                mUltimateStep = 2;
            } else if (mUltimateStep == 2 && mCampaignMode.CurrentPieceTime >= mUltimateRemindTime) {
                CCharacter character = CTutorialManager.Instance.GetCharacterMaxFury(CEntityManager.Instance.OwnerHeroes);
                if (character != null) {
                    CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_PLAY_SKILL, 0);
                    CTutorialManager.Instance.ShowUltimatePosition(character.UDID);
                }
                // Moves to 3 even when no hero is found any more, so the reminder is not retried
                // until the next reset.
                mUltimateStep = 3;
            }
        } else if (mCampaignMode.CurrentPieceIndex == 2 && mCampaignMode.CurrentPieceTime >= 7500.0f) {
            if (mUltimateStep == 1 && CTutorialManager.Instance.GetCharacterMaxFury(CEntityManager.Instance.OwnerHeroes) != null) {
                mUltimateRemindTime = mCampaignMode.CurrentPieceTime + 1000.0f;
                mUltimateStep = 2;
            } else if (mUltimateStep == 2 && mCampaignMode.CurrentPieceTime >= mUltimateRemindTime) {
                CCharacter character = CTutorialManager.Instance.GetCharacterMaxFury(CEntityManager.Instance.OwnerHeroes);
                if (character != null) {
                    CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_PLAY_SKILL, 0);
                    CTutorialManager.Instance.ShowUltimatePosition(character.UDID);
                }
                mUltimateStep = 3;
            }
        }
        return false;
    }

    public bool CheckMove() {
        if (mMoveStep == 1) {
            if (mCampaignMode.CurrentPieceIndex == 2 && mCampaignMode.CurrentPieceTime >= 4500.0f) {
                // The character returned for the current piece's enemies and "c6" supplies,
                // through its target entity, the character the swipe starts from. If either is
                // null, the step stays at 1 and is retried on the next call.
                CCharacter emptySlot = CTutorialManager.Instance.GetCharacterMaxX(CEntityManager.Instance.GetEnemies(mCampaignMode.CurrentPieceIndex), "c6");
                if (emptySlot != null) {
                    CCharacter enemy = (CCharacter)emptySlot.GetTargetEntity();
                    if (enemy != null) {
                        Vector3 targetPosition = new Vector3(-120.0f, 0.0f, 90.0f);
                        // If that character already stands within 100 units of the default point,
                        // the alternate point is used. For example, a position of (-100, 0, 90) is
                        // 20 away, so the target becomes (-40, 0, -150).
                        if (Vector3.Distance(enemy.GetPosition(), targetPosition) < 100.0f) {
                            targetPosition = new Vector3(-40.0f, 0.0f, -150.0f);
                        }
                        CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_MOVE, enemy.UDID);
                        CTutorialManager.Instance.ShowSwipeDirection(enemy.GetPosition(), targetPosition);
                        CTutorialManager.Instance.ShowTutorialScene(CUGUIManager.Instance.FollowUI.transform.parent.gameObject, "Tut_Move");
                        // Registers the move condition on the input controller alongside the
                        // expected action set above, using the same character UDID and target
                        // point.
                        mInputController.SetTutorialMoveCondition(true, enemy.UDID, targetPosition, 500.0f);
                        mMoveStep = 2;
                        return true;
                    }
                }
            }
        } else if (mMoveStep == 2) {
            if (mCampaignMode.CurrentPieceIndex == 3 && mCampaignMode.CurrentPieceTime >= 4250.0f) {
                CCharacter emptySlot = CTutorialManager.Instance.GetCharacterMaxX(CEntityManager.Instance.GetEnemies(mCampaignMode.CurrentPieceIndex), "c6");
                if (emptySlot != null) {
                    CCharacter enemy = (CCharacter)emptySlot.GetTargetEntity();
                    if (enemy != null) {
                        Vector3 targetPosition = new Vector3(1050.0f, 0.0f, 50.0f);
                        if (Vector3.Distance(enemy.GetPosition(), targetPosition) < 100.0f) {
                            targetPosition = new Vector3(1050.0f, 0.0f, -140.0f);
                        }
                        // Unlike step 1, this reminder passes 0 as the expected action's id, opens
                        // no tutorial scene and sets no input condition.
                        CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_MOVE, 0);
                        CTutorialManager.Instance.ShowSwipeDirection(enemy.GetPosition(), targetPosition);
                        mMoveStep = 3;
                    }
                }
            }
        } else if (mMoveStep == 3) {
            if (mCampaignMode.CurrentPieceIndex == 3 && mCampaignMode.CurrentPieceTime >= 5750.0f) {
                // After time 5750 in piece 3, the tutorial manager is asked to check the move
                // action, which ends the sequence at step 4.
                CTutorialManager.Instance.CheckAction(EAction.CHARACTER_INPUT_MOVE, 0);
                mMoveStep = 4;
            }
        }
        return false;
    }

    public bool CheckTarget() {
        return false;
    }
}
