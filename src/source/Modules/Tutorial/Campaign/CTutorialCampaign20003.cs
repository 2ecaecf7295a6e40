/*
 * Drives ultimate reminders and select-target prompts for one campaign through two step counters.
 * Repeated calls advance the counters by reading the current piece index and time from the
 * campaign mode. Characters are chosen by GetCharacterMaxX over the owner heroes and the current
 * piece's enemies. The tutorial manager is then given the expected action, the target and a swipe
 * between the two characters. Only the first target prompt returns true, after opening a tutorial
 * scene and setting an attack condition on the input controller.
 */
using MOBA;
using UnityEngine;

public class CTutorialCampaign20003 : CTutorialCampaign {
    private CCampaignMode mCampaignMode;
    private CInputController mInputController;
    private float mUltimateRemindTime;
    private int mUltimateStep;
    private int mTargetStep;

    public CTutorialCampaign20003(CCampaignMode campaignMode, CInputController inputController) {
        mCampaignMode = campaignMode;
        mInputController = inputController;
        mUltimateStep = 1;
        mTargetStep = 1;
    }

    public bool CheckUltimate() {
        // Resets the ultimate sequence early in each piece, so pieces 1 and 3 can each give one
        // reminder.
        if (mCampaignMode.CurrentPieceTime <= 1000.0f) {
            mUltimateStep = 1;
        }

        if (mCampaignMode.CurrentPieceIndex == 1) {
            if (mUltimateStep == 1) {
                // In piece 1 there is no time gate and no health check. The first owner hero is
                // highlighted as soon as its fury reaches the value from its character data.
                CCharacter character = CEntityManager.Instance.OwnerHeroes[0];
                if (character != null && character.GetFury() >= character.GetCharacterData().GetFury()) {
                    CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_PLAY_SKILL, 0);
                    CTutorialManager.Instance.ShowUltimatePosition(character.UDID);
                    mUltimateStep = 2;
                }
            }
        } else if (mCampaignMode.CurrentPieceIndex == 3 && mCampaignMode.CurrentPieceTime >= 6000.0f) {
            if (mUltimateStep == 1 && CTutorialManager.Instance.GetCharacterMaxFury(CEntityManager.Instance.OwnerHeroes) != null) {
                // For example, a hero found at time 6000 arms the reminder for 7000.
                mUltimateRemindTime = mCampaignMode.CurrentPieceTime + 1000.0f;
                mUltimateStep = 2;
            } else if (mUltimateStep == 2 && mCampaignMode.CurrentPieceTime >= mUltimateRemindTime) {
                CCharacter character = CTutorialManager.Instance.GetCharacterMaxFury(CEntityManager.Instance.OwnerHeroes);
                CCharacter target = CTutorialManager.Instance.GetCharacterMaxX(CEntityManager.Instance.GetEnemies(mCampaignMode.CurrentPieceIndex), null);
                // The highlight needs both the hero and the chosen enemy alive. The step becomes 3
                // either way, so a failed check is not retried in this piece.
                if (character != null && character.GetHealth() > 0 && target != null && target.GetHealth() > 0) {
                    CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_PLAY_SKILL, 0);
                    CTutorialManager.Instance.ShowUltimatePosition(character.UDID);
                }
                mUltimateStep = 3;
            }
        }
        return false;
    }

    public bool CheckMove() {
        return false;
    }

    public bool CheckTarget() {
        // Reaching piece 3 jumps ahead to step 3, so the piece-3 reminder runs even if the piece-2
        // prompt was never shown.
        if (mTargetStep < 3 && mCampaignMode.CurrentPieceIndex == 3) {
            mTargetStep = 3;
        }

        if (mTargetStep == 1) {
            if (mCampaignMode.CurrentPieceIndex == 2 && mCampaignMode.CurrentPieceTime >= 750.0f) {
                // The step is set before the null checks, so the piece-2 prompt is tried only
                // once. Step 2 has no branch of its own and waits for the jump above.
                mTargetStep = 2;
                CCharacter character = CTutorialManager.Instance.GetCharacterMaxX(CEntityManager.Instance.OwnerHeroes, null);
                CCharacter target = CTutorialManager.Instance.GetCharacterMaxX(CEntityManager.Instance.GetEnemies(mCampaignMode.CurrentPieceIndex), "c5");
                if (character != null && target != null) {
                    CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_SELECT_TARGET, character.UDID);
                    CTutorialManager.Instance.SetTarget(target);
                    CTutorialManager.Instance.ShowSwipeDirection(character.GetPosition(), target.GetPosition());
                    CTutorialManager.Instance.ShowTutorialScene(CUGUIManager.Instance.FollowUI.transform.parent.gameObject, "Tut_Target");
                    mInputController.SetTutorialAttackCondition(true, character.UDID, target.UDID);
                    return true;
                }
            }
        } else if (mTargetStep == 3) {
            // Repeats the piece-2 selection as a reminder, with no tutorial scene or input
            // condition. It is retried on each call until both characters are found.
            if (mCampaignMode.CurrentPieceIndex == 3 && mCampaignMode.CurrentPieceTime >= 1000.0f) {
                CCharacter character = CTutorialManager.Instance.GetCharacterMaxX(CEntityManager.Instance.OwnerHeroes, null);
                CCharacter target = CTutorialManager.Instance.GetCharacterMaxX(CEntityManager.Instance.GetEnemies(mCampaignMode.CurrentPieceIndex), "c5");
                if (character != null && target != null) {
                    CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_SELECT_TARGET, 0);
                    CTutorialManager.Instance.SetTarget(target);
                    CTutorialManager.Instance.ShowSwipeDirection(character.GetPosition(), target.GetPosition());
                    mTargetStep = 4;
                }
            }
        } else if (mTargetStep == 4) {
            if (mCampaignMode.CurrentPieceIndex == 3 && mCampaignMode.CurrentPieceTime >= 3000.0f) {
                // At time 3000 in piece 3, the tutorial manager checks the select-target action,
                // which ends the sequence at step 5.
                CTutorialManager.Instance.CheckAction(EAction.CHARACTER_INPUT_SELECT_TARGET, 0);
                mTargetStep = 5;
            }
        }
        return false;
    }
}
