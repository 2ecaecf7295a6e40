/*
 * Drives ultimate-skill prompts for one campaign as a three-stage sequence held in mUltimateStep.
 * Repeated CheckUltimate calls read the current piece index and piece time from the campaign mode
 * and move the step forward. The first stage opens a tutorial scene and sets an input condition on
 * the input controller. The later stages only set the expected action and highlight a hero.
 * CheckMove and CheckTarget always return false here.
 */
using MOBA;
using UnityEngine;

public class CTutorialCampaign20001 : CTutorialCampaign {
    private CCampaignMode mCampaignMode;
    private CInputController mInputController;
    /// <summary>
    /// Starts at 1, and values 2, 3 and 4 record which prompt has already been issued. The step
    /// only ever moves forward, so each prompt fires at most once.
    /// </summary>
    private int mUltimateStep;

    public CTutorialCampaign20001(CCampaignMode campaignMode, CInputController inputController) {
        mCampaignMode = campaignMode;
        mInputController = inputController;
        mUltimateStep = 1;
    }

    public bool CheckUltimate() {
        if (mUltimateStep == 1) {
            if (mCampaignMode.CurrentPieceIndex == 2) {
                CCharacter character = CEntityManager.Instance.OwnerHeroes[0];
                // Fires only when the first owner hero is alive and its current fury has reached
                // the value from its character data. Otherwise the step stays at 1 and the check
                // repeats on the next call.
                if (character.GetHealth() > 0 && character.GetFury() >= character.GetCharacterData().GetFury()) {
                    CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_PLAY_SKILL, character.UDID);
                    CTutorialManager.Instance.ShowUltimatePosition(character.UDID);
                    CTutorialManager.Instance.ShowTutorialScene(CUGUIManager.Instance.FollowUI.transform.parent.gameObject, "Tut_Ulti");
                    mInputController.SetTutorialCastSkillCondition(true, character.UDID);
                    mUltimateStep = 2;
                    // This is the only path that returns true, and it is the one that opens the
                    // tutorial scene.
                    return true;
                }
            }
        } else if (mUltimateStep == 2) {
            // The count guard keeps the index 1 lookup below in range.
            if (mCampaignMode.CurrentPieceIndex == 3 && mCampaignMode.CurrentPieceTime >= 2000.0f && CEntityManager.Instance.OwnerHeroes.Count >= 2) {
                CCharacter character = CEntityManager.Instance.OwnerHeroes[1];
                if (character.GetHealth() > 0 && character.GetFury() >= character.GetCharacterData().GetFury()) {
                    CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_PLAY_SKILL, 0);
                    CTutorialManager.Instance.ShowUltimatePosition(character.UDID);
                    mUltimateStep = 3;
                }
            }
        } else if (mUltimateStep == 3) {
            if (mCampaignMode.CurrentPieceIndex == 3 && mCampaignMode.CurrentPieceTime >= 7000.0f) {
                CCharacter character = CEntityManager.Instance.OwnerHeroes[0];
                if (character.GetHealth() > 0 && character.GetFury() >= character.GetCharacterData().GetFury()) {
                    CTutorialManager.Instance.SetExpectedAction(EAction.CHARACTER_INPUT_PLAY_SKILL, 0);
                    CTutorialManager.Instance.ShowUltimatePosition(character.UDID);
                    mUltimateStep = 4;
                }
            }
        }
        return false;
    }

    public bool CheckMove() {
        return false;
    }

    public bool CheckTarget() {
        return false;
    }
}
