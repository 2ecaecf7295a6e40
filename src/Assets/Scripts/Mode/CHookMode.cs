/*
 * Runs a scripted demo match as a singleton stepped once per FixedUpdate call. The match moves
 * through two state machines. A loading machine (mMatchLoading) runs one stage per call. Stages
 * that take more than one call keep their progress in mLoadingTarget, mLoadingFrame and
 * mLoadingQuantity, and set mLoadingTarget back to -1 when they finish so the next stage starts
 * fresh. A playing machine (mMatchPlaying) then walks both teams in and plays bubble-talk dialogue
 * that pauses the simulation. It fires a fixed timeline of moves, ultimates and deaths keyed on
 * simulation time, then shows a closing storyline and opens a menu panel. StartMatch must be
 * called first, and Begin is what moves play out of its idle Storyline state.
 */
using System.Collections.Generic;
using System;

using MOBA;
using JCore;

using UnityEngine;
using UnityEngine.UI;

public class CHookMode
{
    // -----------------------------------------
    // loading
    private EMatchLoading   mMatchLoading;
    /// <summary>
    /// Step counter inside the current loading stage. Depending on the stage it starts at 1 or 0.
    /// </summary>
    private int             mLoadingFrame;
    /// <summary>
    /// Set to -1 when no stage is running. Each multi-call loader sets it on its first call, either
    /// as a real limit or just as a "started" marker, and resets it to -1 when done.
    /// </summary>
    private int             mLoadingTarget;
    /// <summary>
    /// Index of the next item or character to process in batched loaders. Each call advances it by
    /// up to 5.
    /// </summary>
    private int             mLoadingQuantity;

    /// <summary>
    /// Fetched in the Ending loading stage. Used to hide the play UI and its background.
    /// </summary>
    private CPlayPanel      mPlayPanel;
    /// <summary>
    /// Comes from the user-input entity created in LoadUserInput. _Ultimate queues skill commands
    /// through it.
    /// </summary>
    private CInputController mInputController;

    /// <summary>
    /// The left bubble shows TeamA speakers and the right bubble shows all others. Clicking either
    /// one advances the talk queue.
    /// </summary>
    private CBubbleTalk     mBubbleTalkLeft;
    private CBubbleTalk     mBubbleTalkRight;

    /// <summary>
    /// Preload lists gathered per character in _LoadCharacter. They are later fed in batches to
    /// CPoolerManager by the Particle, LineRenderer and FSM stages.
    /// </summary>
    private List<CPoolerManager.PreloadItem>    mListFSM;
    private List<CPoolerManager.PreloadItem>    mListParticle;
    private List<CPoolerManager.PreloadItem>    mListText;
    private List<CPoolerManager.PreloadItem>    mListLineRenderer;
    private List<CPoolerManager.PreloadItem>    mListCharacterSounds;

    // -----------------------------------------
    // playing
    private EMatchPlaying   mMatchPlaying;

    /// <summary>
    /// A null value means the current playing state has not done its one-time setup. Beginning and
    /// Entering create the timer on their first call and Beginning clears it when leaving.
    /// </summary>
    private JTimer          mTimerPlaying;
    private Animator        mCameraAnimator;
    private Text            mStoryline;

    private CHookCameraEvent mHookCameraEvent;
    private CHookSkybox     mHookSkybox;
    private CHookStoryline  mHookStoryline;

    /// <summary>
    /// Holds only the most recently built move action. Each _Move call overwrites it.
    /// </summary>
    private CAction         mAction;

    /// <summary>
    /// Three parallel lists form the talk queue: speaker, text and time share an index, and index 0
    /// is the next line shown.
    /// </summary>
    private List<CCharacter> mListTalkCharacter;
    private List<string>    mListTalkContent;
    private List<float>     mListTalkTime;

    /// <summary>
    /// Position in the scripted timeline. UpdateMatch starts from the default 0, takes the mStep
    /// &lt;= 1 branch, and walks up to 45. UpdateStoryline then reuses the field, so its mStep
    /// &lt;= 100 branch catches 45 and moves on to 110 and 120.
    /// </summary>
    private int             mStep;
    private int             mCountDownTalk;
    /// <summary>
    /// Milliseconds accumulated in the OnEndMatch state. _End resets it to 0.
    /// </summary>
    private int             mStorylineTime;
    /// <summary>
    /// Becomes true once the entrance walk has been stopped. UpdateStarting then switches from
    /// waiting to starting the first talk.
    /// </summary>
    private bool            mIsMoved;
    /// <summary>
    /// True while a talk bubble is on screen. The Playing state skips the simulation while it is
    /// set.
    /// </summary>
    private bool            mIsPause;

    // -----------------------------------------
    // common
    private EMatchState     mMatchState;
    /// <summary>
    /// Created lazily by Instance. StartMatch also assigns it, so whichever object starts a match
    /// becomes the singleton.
    /// </summary>
    private static CHookMode mInstance = null;

    //////////////////////////////////////////////////
    // loading
    //////////////////////////////////////////////////
    // 1
    private bool LoadConfig()
    {
        // Config takes three calls, one file per call. With target 3, frames 1, 2 and 3 each load
        // something. After the third call the frame is 4, which is greater than 3, so the stage
        // returns true and clears the target.
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = 3;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame == 1)
        {
            // common setting, such as resolution, frame-rate
            CDataManager.Instance.LoadGameplayConfig();
        }
        else
            if (mLoadingFrame == 2)
            {
                // skills setting, such as skill name, attack range
                CDataManager.Instance.LoadSkillConfig();
            }
            else
                if (mLoadingFrame == 3)
                {
                    // Logic-node data is loaded last because it is keyed by the node ID held in
                    // the already-loaded match info.
                    CDataManager.Instance.LoadLogicNode(CDataManager.Instance.HookMatchInfo.NodeID);
                }

        ++mLoadingFrame;
        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;

            return true;
        }
        else
        {
            return false;
        }
    }

    // 2
    private bool LoadMap()
    {
        // Only requests the path-finding singleton for this named node graph. The stage always
        // completes in one call.
        PathFindSystem.GetInstance("NodeGraph_ArenaScene01");
        
        return true;
    }

    //3
    #region private bool LoadMyTeam()
    private CCharacter _LoadCharacter(ushort index, CNodeCharacterInfo info, ETeam team)
    {
        // Character data is fetched before the entity exists because its model is needed to create
        // the entity.
        CCharacterData data = CDataManager.Instance.GetCharacterData(info.Base.ID, true);

        //
        CCharacter character = (CCharacter)CEntityManager.Instance.CreateObject(EEntityType.Character, info.Base.ID, string.Empty, false, true, true, index, data.GetModel());

        // record team
        character.SetTeam(team);

        // A very large HP is set on the data before it is handed to the character. Scripted deaths
        // use _Suicide, which sets health straight to 0, instead of damage.
        float HP = 10000000;
        data.SetHP(HP);
        character.SetCharacterData(data);
        // The target point is set equal to the spawn position. UpdateStarting measures distance
        // between these two to decide when the entrance walk has arrived.
        character.SetPosition(info.Base.Position);
        character.SetTargetPoint(info.Base.Position);
        character.SetAutoPlaySkill(false);

        character.ApplyLevelUp(info.Base.Level, info.Base.Star);
        character.SetSkillLevelData(info.Base.ListSkillLevel);

        // Every character turns to face the world origin.
        character.UnityGameObject.transform.LookAt(Vector3.zero);

        // 讓雷達可以辨識敵我:
        character.CharController.RadaComponent.CurrentTeam = character.GetTeam();    // 不能用Initialize
        

        //
        List<CPoolerManager.PreloadItem> particles = CDataManager.Instance.GetPreloadParticles(info.Base.ID);
        // Per-character assets are merged into the shared lists. The pool then preloads each of
        // them in the later loading stages.
        List<CPoolerManager.PreloadItem> lineRenderers = CDataManager.Instance.GetPreloadLineRenderer(info.Base.ID);
        List<CPoolerManager.PreloadItem> sounds = new List<CPoolerManager.PreloadItem>();

        CDataManager.Instance.MergePreloadList(mListParticle, particles);
        CDataManager.Instance.MergePreloadList(mListLineRenderer, lineRenderers);
        CDataManager.Instance.MergePreloadList(mListFSM, CDataManager.Instance.GetPreloadFSM(info.Base.ID));

        CPoolerManager.PreloadItem temp;
        temp = new CPoolerManager.PreloadItem();
        // Heroes use their full ID for the sound preload entry. Other characters use the part
        // before the first '_', so an ID such as A_B gives A.
        temp.ID = (character.IsHero() ? info.Base.ID : info.Base.ID.Split('_')[0]);
        sounds.Add(temp);

        CDataManager.Instance.MergePreloadList(mListCharacterSounds, sounds);

        return character;
    }

    private bool LoadMyTeam()
    {
        // Loads one TeamA character per call. With 5 configured characters, frames 1 to 5 load
        // indexes 0 to 4, and the next check (frame 6 > 5) finishes the stage. With 0 characters
        // the stage finishes on its first call without loading any.
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = CDataManager.Instance.HookNodeConfig.MyCharacters.Length;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame <= mLoadingTarget)
        {
            int index = mLoadingFrame - 1;
            CNodeCharacterInfo info = CDataManager.Instance.HookNodeConfig.MyCharacters[index];
            // The config order becomes the OwnerCharacters order. UpdateMatch addresses characters
            // by index up to 4, so it expects at least five per team.
            CCharacter character = _LoadCharacter((ushort)index, info, ETeam.TeamA);

            //
            CEntityManager.Instance.OwnerCharacters.Add(character);
            // A filled-chase UI element is taken from the pool for the character and hidden right
            // away.
            GameObject fillageChase = CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
            fillageChase.SetActive(false);

            JShadowManager.Instance.CreateShadow(character);
        }

        mLoadingFrame++;
        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            return true;
        }

        return false;
    }
    #endregion 

    #region private bool LoadEnemyTeam()
    /// <summary>
    /// Same one-per-call pattern as LoadMyTeam. Characters are added to EnemyCharacters as TeamB.
    /// </summary>
    private bool LoadEnemyTeam()
    {
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = CDataManager.Instance.HookNodeConfig.EnemyCharacters.Length;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame <= mLoadingTarget)
        {
            int index = mLoadingFrame - 1;
            CNodeCharacterInfo info = CDataManager.Instance.HookNodeConfig.EnemyCharacters[index];
            CCharacter character = _LoadCharacter((ushort)index, info, ETeam.TeamB);


            //
            CEntityManager.Instance.EnemyCharacters.Add(character);
            GameObject fillageChase = CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
            fillageChase.SetActive(false);

            JShadowManager.Instance.CreateShadow(character);
        }

        mLoadingFrame++;
        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            return true;
        }

        return false;
    }
    #endregion 
    #region private bool LoadSkill()
    private bool LoadSkill()
    {
        // Without any skill component data there is nothing to attach, so the stage ends at once.
        if (CDataManager.Instance.ListSkillComponentData == null ||
           CDataManager.Instance.ListSkillComponentData.Count == 0)
        {
            return true;
        }

        int LoadCharacterNumber = 5;

        // On the first call the pooler singleton is touched and a target of Count / 5 batches is
        // set. With 12 characters the target is 2: frames 0, 1 and 2 handle characters 0-4, 5-9
        // and 10-11, and the fourth call finishes the stage.
        if (mLoadingTarget == -1)
        {
            CPoolerSkill.GetInstance();

            mLoadingTarget = CEntityManager.Instance.Characters.Count / LoadCharacterNumber;
            mLoadingFrame = 0;
            mLoadingQuantity = 0;
        }
        else
        {
            mLoadingFrame++;
        }

        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            mLoadingQuantity = 0;
            return true;
        }

        // The batch end is clamped to the character count, so the last batch may be short or
        // empty.
        int count = mLoadingQuantity + LoadCharacterNumber;

        if (count > CEntityManager.Instance.Characters.Count)
        {
            count = CEntityManager.Instance.Characters.Count;
        }

        for (int i = mLoadingQuantity; i < count; i++)
        {
            CCharacter character = CEntityManager.Instance.Characters[i];
            if (character == null)
            {
                continue;
            }

            CCharacterController characterController = character.CharController;
            if (characterController == null)
            {
                continue;
            }

            List<uint> SkillID = character.GetCharacterData().GetSkillID();
            for (int j = 0; j < SkillID.Count; j++)
            {
                // A null slot is added for each skill ID so that slot j in SkillComponentDataList
                // matches SkillID[j]. Any component whose SkillID matches is then passed to
                // SetSkillComponent for that slot, and a slot with no match stays null.
                character.SkillComponentDataList.Add(null);

                for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++)
                {
                    if (CDataManager.Instance.ListSkillComponentData[k].SkillID == SkillID[j])
                    {
                        character.SetSkillComponent(j, CDataManager.Instance.ListSkillComponentData[k]);
                    }
                }
            }

            mLoadingQuantity++;
        }

        return false;
    }
    #endregion 
    
    #region private bool LoadPassiveSkill()
    /// <summary>
    /// Uses the same batching as LoadSkill, five characters per call, and gives each character with
    /// a controller InitPassiveSkill(0). It exits at once on the same empty-skill-data check.
    /// </summary>
    private bool LoadPassiveSkill()
    {
        if (CDataManager.Instance.ListSkillComponentData == null ||
           CDataManager.Instance.ListSkillComponentData.Count == 0)
        {
            return true;
        }

        int LoadCharacterNumber = 5;

        if (mLoadingTarget == -1)
        {
            mLoadingTarget = CEntityManager.Instance.Characters.Count / LoadCharacterNumber;
            mLoadingFrame = 0;
            mLoadingQuantity = 0;
        }
        else
        {
            mLoadingFrame++;
        }

        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            mLoadingQuantity = 0;
            return true;
        }

        int count = mLoadingQuantity + LoadCharacterNumber;

        if (count > CEntityManager.Instance.Characters.Count)
        {
            count = CEntityManager.Instance.Characters.Count;
        }

        for (int i = mLoadingQuantity; i < count; i++)
        {
            CCharacter character = CEntityManager.Instance.Characters[i];
            if (character == null)
            {
                continue;
            }

            CCharacterController characterController = character.CharController;
            if (characterController == null)
            {
                continue;
            }
            characterController.InitPassiveSkill(0);

            mLoadingQuantity++;
        }

        return false;
    }
    #endregion 
    
    #region private bool LoadProjectile()
    private bool LoadProjectile()
    {
        // Touches the projectile pooler and queries projectile entry 0, both as info and as
        // entity, before play. Completes in one call.
        CPoolerProjectile.GetInstance();

        JParticleUtility.GetInfoProjectile(0);
        JParticleUtility.GetEntityProjectile("0");

        return true;
    }
    #endregion 
    
    private bool LoadUGUI()
    {
        // Replaces the empty list created in the Beginning stage with the data manager's UGUI
        // preload list, which LoadTexts then consumes.
        mListText = CDataManager.Instance.GetPreloadUGUI();

        return true;
    }

    //6
    private bool LoadParticles()
    {
        // A target of 1 is only a "started" marker here. Progress is kept in mLoadingQuantity,
        // which steps 0, 5, 10 and so on. The stage ends on the first call where PreloadParticles
        // returns false.
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int loadParticlesNumber = 5;

        if (!CPoolerManager.Instance.PreloadParticles(mListParticle, mLoadingQuantity, loadParticlesNumber))
        {
            JAutoQualitySetting.EEnviromentParticles level = JAutoQualitySetting.GetInstance().QualityEnviromentParticlesLevel;
            // At the Level3 environment-particle quality, the scene object named "Effect" is
            // turned off after preloading.
            if (level == JAutoQualitySetting.EEnviromentParticles.Level3)
            {
                GameObject effect = GameObject.Find("Effect");
                if (effect != null)
                {
                    effect.SetActive(false);
                }
            }

            mLoadingTarget = -1;
            return true;
        }

        this.mLoadingQuantity += loadParticlesNumber;

        return false;
    }

    private bool LoadTexts()
    {
        if (mLoadingTarget == -1)
        {
            // The AP text list is loaded once, on the stage's first call, before any text batch is
            // preloaded.
            CDataManager.Instance.LoadListTextAP();
            
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int LoadTextsNumber = 5;

        if (!CPoolerManager.Instance.PreloadTexts(mListText, mLoadingQuantity, LoadTextsNumber))
        {
            // Floating text is switched off when text loading ends. The OnEndMatch state turns it
            // back on.
            CPoolerManager.Instance.isShowText = false;

            mLoadingTarget = -1;
            return true;
        }

        this.mLoadingQuantity += LoadTextsNumber;

        return false;
    }

    private bool LoadBubbleTalks()
    {
        // A missing canvas is only logged. The bubbles are still created and parented to it.
        GameObject localCanvas = GameObject.Find("CanvasOnTop");

        if (localCanvas == null)
        {
            Debug.LogError("missing CanvasOnTop");
        }

        // left
        GameObject go = GameObject.Instantiate<GameObject>(CDlcUtility.GetPrefab("Prefabs/PlayScene/BubbleTalk_Left", ".prefab") as GameObject);
        // An existing CBubbleTalk on the prefab is reused, or one is added. It is then
        // initialised, wired to _OnClickTalk and hidden.
        mBubbleTalkLeft = go.GetComponent<CBubbleTalk>();
        if (mBubbleTalkLeft == null)
        {
            mBubbleTalkLeft = go.AddComponent<CBubbleTalk>();
        }
        mBubbleTalkLeft.Init();
        mBubbleTalkLeft.SetAction(_OnClickTalk);
        mBubbleTalkLeft.Hide();
        // Passing false keeps the prefab's local layout instead of keeping its world position
        // under the canvas.
        go.transform.SetParent(localCanvas.transform, false);

        // right
        go = GameObject.Instantiate<GameObject>(CDlcUtility.GetPrefab("Prefabs/PlayScene/BubbleTalk_Right", ".prefab") as GameObject);
        mBubbleTalkRight = go.GetComponent<CBubbleTalk>();
        if (mBubbleTalkRight == null)
        {
            mBubbleTalkRight = go.AddComponent<CBubbleTalk>();
        }
        mBubbleTalkRight.Init();
        mBubbleTalkRight.SetAction(_OnClickTalk);
        mBubbleTalkRight.Hide();
        go.transform.SetParent(localCanvas.transform, false);

        return true;
    }

    private bool LoadStoryline()
    {
        GameObject localCanvas = GameObject.Find("CanvasOnTop");

        if (localCanvas == null)
        {
            Debug.LogError("missing CanvasOnTop");
        }

        // The storyline overlay is created and initialised now but left inactive. _End activates
        // it.
        GameObject go = GameObject.Instantiate<GameObject>(CDlcUtility.GetPrefab("Prefabs/Tutorials/Hook_Storyline", ".prefab") as GameObject);
        mHookStoryline = go.GetComponent<CHookStoryline>();
        if (mHookStoryline == null)
        {
            mHookStoryline = go.AddComponent<CHookStoryline>();
        }
        mHookStoryline.Init();

        go.gameObject.SetActive(false);
        go.transform.SetParent(localCanvas.transform, false);

        return true;
    }
    
    //7
    #region private bool LoadLineRenderers()
    private bool LoadLineRenderers()
    {
        // Same batched pattern as LoadParticles, five line renderers per call, until the pool's
        // preload returns false.
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int loadLineRenderersNumber = 5;

        if (!CPoolerManager.Instance.PreloadLineRenderers(mListLineRenderer, mLoadingQuantity, loadLineRenderersNumber))
        {
            mLoadingTarget = -1;
            return true;
        }

        this.mLoadingQuantity += loadLineRenderersNumber;

        return false;
    }
	#endregion

    /// <summary>
    /// Same batched pattern, five FSM entries per call, until PreloadFSM returns false.
    /// </summary>
    private bool LoadFSM()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int LoadFSMNumber = 5;

        if (!CPoolerManager.Instance.PreloadFSM(mListFSM, mLoadingQuantity, LoadFSMNumber))
        {
            mLoadingTarget = -1;
            return true;
        }

        this.mLoadingQuantity += LoadFSMNumber;

        return false;
    }
    
    //8.
    #region private bool LoadAudio()
    private bool LoadAudio()
    {
        // Two calls. Frame 1 clears music and starts the match BGM, and frame 2 clears SFX and
        // voice clips.
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = 2;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame == 1)
        {    
            CAudioManager.Instance.ClearAllMusicClip();

            // The BGM field may hold several names separated by '|'. Only the first is played.
            string[] bgm = CDataManager.Instance.HookMatchInfo.BGM.Split('|');
            if (bgm.Length >= 1)
            {
                CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, bgm[0], 1f, 0f, false, "", "");
            }
        }
        else
        if (mLoadingFrame == 2)
        {
            CAudioManager.Instance.ClearAllSFXClip();
            CAudioManager.Instance.ClearAllVoiceClip();
        }

        mLoadingFrame++;
        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            return true;
        }

        return false;
    }
    #endregion 
    
    //9
    private bool LoadUserInput()
    {
        //
        // preload user input recorder
        CInput input = (CInput)CEntityManager.Instance.CreateObject(EEntityType.UserInput, "input", "", true, true, false);
        // The input controller is kept for _Ultimate, which queues skill commands through it.
        if (input != null)
        {
            mInputController = input.UnityGameObject.GetComponent<CInputController>();
        }
        // Control is disabled here with DisableControl(true).
        mInputController.DisableControl(true);

        // preload prefab of effects
        List<CPoolerManager.PreloadItem> particles = CDataManager.Instance.GetPreloadParticles("default");

        // merge - it important
        CDataManager.Instance.MergePreloadList(mListParticle, particles);

        return true;
    }

    private void _UpdateLoading()
    {
        // Runs one stage per call. The stage enum advances only when its loader returns true, so
        // batched stages repeat over several calls before moving on.
        switch (mMatchLoading)
        {
            case EMatchLoading.Beginning:
                // The random seed is set from the match info before any loading happens.
                CGameUtility.SetRandomSeed(CDataManager.Instance.HookMatchInfo.RandomSeed);

                // Fresh preload lists for this match. _LoadCharacter merges into them during the
                // team stages.
                mListFSM = new List<CPoolerManager.PreloadItem>();
                mListParticle = new List<CPoolerManager.PreloadItem>();
                mListText = new List<CPoolerManager.PreloadItem>();
                mListLineRenderer = new List<CPoolerManager.PreloadItem>();
                mListCharacterSounds = new List<CPoolerManager.PreloadItem>();

                // Both counters start at -1 so the first loader takes its setup branch.
                mLoadingFrame = -1;
                mLoadingTarget = -1;

                // Any 2D or 3D sound effects still playing are stopped before the new match loads.
                CAudioManager.Instance.StopAllSFX2D();
                CAudioManager.Instance.StopAllSFX3D(null);

                // 1
                mMatchLoading = EMatchLoading.Config;
                break;

            case EMatchLoading.Config:
                if (LoadConfig())
                {
                    // 2
                    mMatchLoading = EMatchLoading.Map;
                } break;

            case EMatchLoading.Map:
                if (LoadMap())
                {
                    // 3
                    mMatchLoading = EMatchLoading.CharTeamA;
                } break;

            case EMatchLoading.CharTeamA:
                if (LoadMyTeam())
                {
                    // 4
                    mMatchLoading = EMatchLoading.CharTeamB;
                } break;

            case EMatchLoading.CharTeamB:
                if (LoadEnemyTeam())
                {
                    // 5
                    mMatchLoading = EMatchLoading.Skill;
                } break;

            case EMatchLoading.Skill:
                if (LoadSkill())
                {
                    // 6
                    mMatchLoading = EMatchLoading.PassiveSkill;
                } break;

            case EMatchLoading.PassiveSkill:
                if (LoadPassiveSkill())
                {
                    // 7
                    mMatchLoading = EMatchLoading.UGUI;
                } break;

            case EMatchLoading.UGUI:
                if (LoadUGUI())
                {
                    // 7
                    mMatchLoading = EMatchLoading.Projectile;
                } break;

            case EMatchLoading.Projectile:
                if (LoadProjectile())
                {
                    // 8
                    mMatchLoading = EMatchLoading.Particle;
                } break;

            case EMatchLoading.Particle:
                if (LoadParticles())
                {
                    // 9
                    mMatchLoading = EMatchLoading.Text;
                } break;

            case EMatchLoading.Text:
                if (LoadTexts())
                {
                    // 10
                    mMatchLoading = EMatchLoading.BubbleTalk;
                } break;

            case EMatchLoading.BubbleTalk:
                if (LoadBubbleTalks())
                {
                    mMatchLoading = EMatchLoading.Storyline;
                }
                break; 
            
            case EMatchLoading.Storyline:
                if (LoadStoryline())
                {
                    mMatchLoading = EMatchLoading.LineRenderer;
                }
                break;

            case EMatchLoading.LineRenderer:
                if (LoadLineRenderers())
                {
                    //11
                    mMatchLoading = EMatchLoading.FSM;
                } break;

            case EMatchLoading.FSM:
                if (LoadFSM())
                {
                    //12
                    mMatchLoading = EMatchLoading.Audio;
                } break;

            case EMatchLoading.Audio:
                if (LoadAudio())
                {
                    //13
                    mMatchLoading = EMatchLoading.UserInput;
                } break;

            case EMatchLoading.UserInput:
                if (LoadUserInput())
                {
                    //14
                    mMatchLoading = EMatchLoading.Ending;
                } break;

            // The final stage places the camera, hides the play panel's UI and arms the playing
            // machine at Beginning. Switching mMatchState makes the next FixedUpdate call go to
            // _UpdatePlaying.
            case EMatchLoading.Ending:
                {
                    // 15
                    AdjustCamera();

                    mPlayPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
                    mPlayPanel.HideAllUI();

                    mMatchPlaying = EMatchPlaying.Beginning;

                    //
                    mMatchState = EMatchState.Playing;
                } break;
        }
    }
    private void AdjustCamera()
    {
        // The main camera's grandparent object is moved, not the camera itself. The camera
        // animator also lives on that grandparent.
        Camera.main.transform.parent.transform.parent.localPosition = CDataManager.Instance.GameplayConfig.Only1PieceCameraPosition;

        // The field-of-view key is built from the quality Ratio. The FOV changes only when the
        // gameplay config has that field, and float.Parse throws if its text is not a number.
        string fieldName = string.Format("CameraFOW_Moba_{0}", JAutoQualitySetting.GetInstance().Ratio);
        if (CDataManager.Instance.GameplayConfig.IsFieldExit(fieldName))
        {
            float fow = float.Parse(CDataManager.Instance.GameplayConfig.GetField(fieldName));
            Camera.main.fieldOfView = fow;
        }
    }
    //////////////////////////////////////////////////
    // playing
    public bool IsPause
    {
        get { return mIsPause; }
    }
    /// <summary>
    /// Runs while the teams walk in. It waits for both leaders to arrive, stops everyone, then
    /// starts the first dialogue and enters Playing.
    /// </summary>
    private void UpdateStarting(float dt)
    {
        // moving
        if (!mIsMoved)
        {
            // Only the first owner and the first enemy are checked, each within 5 units of its
            // target point. Then every character on both teams is ordered to move to its current
            // position, which halts it, and set to Idle.
            if (Vector3.Distance(CEntityManager.Instance.OwnerCharacters[0].GetPosition(), CEntityManager.Instance.OwnerCharacters[0].GetTargetPoint()) <= 5 &&
                Vector3.Distance(CEntityManager.Instance.EnemyCharacters[0].GetPosition(), CEntityManager.Instance.EnemyCharacters[0].GetTargetPoint()) <= 5)
            {
                Vector3 pos = Vector3.zero;
                for (int i = 0; i < CEntityManager.Instance.OwnerCharacters.Count; i++)
                {
                    pos = CEntityManager.Instance.OwnerCharacters[i].UnityGameObject.transform.position;
                    _Move(CEntityManager.Instance.OwnerCharacters[i], pos);

                    CEntityManager.Instance.OwnerCharacters[i].CharController.SetAnimState(EAnimState.Idle);
                }

                for (int i = 0; i < CEntityManager.Instance.EnemyCharacters.Count; i++)
                {
                    pos = CEntityManager.Instance.EnemyCharacters[i].UnityGameObject.transform.position;
                    _Move(CEntityManager.Instance.EnemyCharacters[i], pos);

                    CEntityManager.Instance.EnemyCharacters[i].CharController.SetAnimState(EAnimState.Idle);
                }

                mIsMoved = true;
            }
        }
        else
        {
            // talk 1
            _AddTalk(CEntityManager.Instance.EnemyCharacters[0], CLanguageManager.LoadKey("_hook_script1"), 0.5f);
            _AddTalk(CEntityManager.Instance.OwnerCharacters[0], CLanguageManager.LoadKey("_hook_script2"), 0.5f);
            _Talk();

            //
            mMatchPlaying = EMatchPlaying.Playing;
        }
    }
    /// <summary>
    /// Fixed timeline in simulated milliseconds. Each call checks only the branch for the current
    /// mStep. When its time is reached the branch acts once and sets the next step. For example,
    /// with mStep 0 and curTime 500, enemy 4 moves and mStep becomes 3, after which nothing happens
    /// until curTime reaches 1400.
    /// </summary>
    private void UpdateMatch(int curTime)
    {
        if (mStep <= 1)
        {
            if (curTime >= 500)
            {
                _Move(CEntityManager.Instance.EnemyCharacters[4], new Vector3(76, 0, -53));
                mStep = 3;
            }
        }
        else
        if (mStep == 3)
        {
            if (curTime >= 1400)
            {
                _Move(CEntityManager.Instance.OwnerCharacters[2], new Vector3(-100, 0, -150));
                mStep = 5;
            }
        }
        else
        if (mStep == 5)
        {
            if (curTime >= 1900)
            {
                // _Ultimate fills the character's fury and queues its skill, so this triggers a
                // cast on the next simulation steps.
                _Ultimate(CEntityManager.Instance.OwnerCharacters[2]);
                mStep = 7;
            }
        }
        else
        if (mStep == 7)
        {
            if (curTime >= 5000)
            {
                _Move(CEntityManager.Instance.EnemyCharacters[1], new Vector3(-150, 0, -35));
                mStep = 9;
            }
        }
        else
        if (mStep == 9)
        {
            if (curTime >= 5000)
            {
                _Move(CEntityManager.Instance.EnemyCharacters[1], new Vector3(-150, 0, -35));
                mStep = 11;
            }
        }
        else
        if (mStep == 11)
        {
            if (curTime >= 9500)
            {
                // talk 2
                _AddTalk(CEntityManager.Instance.EnemyCharacters[3], CLanguageManager.LoadKey("_hook_script3"), 0.5f);
                _AddTalk(CEntityManager.Instance.OwnerCharacters[4], CLanguageManager.LoadKey("_hook_script4"), 0.5f);
                // This talk pauses the match clock. The next thresholds, from 10100 on, count
                // simulation time and so resume only after the dialogue is dismissed.
                _Talk();

                mStep = 13;
            }
        }
        else
        if (mStep == 13)
        {
            if (curTime >= 10100)
            {
                _Ultimate(CEntityManager.Instance.EnemyCharacters[3]);
                mStep = 15;
            }
        }
        else
        if (mStep == 15)
        {
            if (curTime >= 10600)
            {
                _Ultimate(CEntityManager.Instance.OwnerCharacters[4]);
                mStep = 17;
            }
        }
        else
        if (mStep == 17)
        {
            if (curTime >= 11000)
            {
                _Ultimate(CEntityManager.Instance.EnemyCharacters[1]);
                mStep = 19;
            }
        }
        else
        if (mStep == 19)
        {
            if (curTime >= 11500)
            {
                _Move(CEntityManager.Instance.EnemyCharacters[2], new Vector3(-20, 0, -190));
                _Move(CEntityManager.Instance.OwnerCharacters[3], new Vector3(70, 0, 60));
                mStep = 21;
            }
        }
        else
        if (mStep == 21)
        {
            if (curTime >= 12000)
            {
                // Shake intensity 50 lasts from 12000 until step 23 resets it to 1 at 13400.
                _StartShake(50);
                mStep = 23;
            }
        }
        else
        if (mStep == 23)
        {
            if (curTime >= 13400)
            {
                _StopShake();

                // Switching the camera animator's State to 1 changes the camera shot mid-fight.
                _SetCamera(1);

                mStep = 25;
            }
        }
        else
        if (mStep == 25)
        {
            if (curTime >= 13600)
            {
                _Ultimate(CEntityManager.Instance.EnemyCharacters[2]);
                mStep = 27;
            }
        }
        else
        if (mStep == 27)
        {
            if (curTime >= 15000)
            {
                // These characters die by having their health set to 0, not through combat damage.
                _Suicide(CEntityManager.Instance.OwnerCharacters[2]);
                _Suicide(CEntityManager.Instance.OwnerCharacters[4]);

                mStep = 29;
            }
        }
        else
        if (mStep == 29)
        {
            if (curTime >= 16900)
            {
                // return chaser
                _Move(CEntityManager.Instance.EnemyCharacters[2], CEntityManager.Instance.EnemyCharacters[2].GetPosition());
                mStep = 31;
            }
        }
        else
        if (mStep == 31)
        {
            if (curTime >= 18000)
            {
                _Ultimate(CEntityManager.Instance.EnemyCharacters[4]);
                mStep = 33;
            }
        }
        else
        if (mStep == 33)
        {
            if (curTime >= 19700)
            {
                _Ultimate(CEntityManager.Instance.OwnerCharacters[3]);
                mStep = 35;
            }
        }
        else
        if (mStep == 35)
        {
            if (curTime >= 22300)
            {
                _Suicide(CEntityManager.Instance.EnemyCharacters[1]);
                _Suicide(CEntityManager.Instance.EnemyCharacters[2]);
                _Suicide(CEntityManager.Instance.EnemyCharacters[3]);
                mStep = 37;
            }
        }
        else
        if (mStep == 37)
        {
            if (curTime >= 22300)
            {
                _Suicide(CEntityManager.Instance.EnemyCharacters[1]);
                _Suicide(CEntityManager.Instance.EnemyCharacters[2]);
                _Suicide(CEntityManager.Instance.EnemyCharacters[3]);
                mStep = 38;
            }
        }
        else
        if (mStep == 38)
        {
            if (curTime >= 22400)
            {
                _Suicide(CEntityManager.Instance.EnemyCharacters[4]);
                _Suicide(CEntityManager.Instance.OwnerCharacters[1]);
                _Suicide(CEntityManager.Instance.OwnerCharacters[3]);
                mStep = 39;
            }
        }
        else
        if (mStep == 39)
        {
            if (curTime >= 26000)
            {
                // Called with the default, this sets Time.timeScale to 1.
                _SetSpeed();

                _AddTalk(CEntityManager.Instance.EnemyCharacters[0], CLanguageManager.LoadKey("_hook_script5"), 0.5f);
                _AddTalk(CEntityManager.Instance.OwnerCharacters[0], CLanguageManager.LoadKey("_hook_script6"), 0.5f);
                _Talk();

                mStep = 40;
            }
        }
        else
        if (mStep == 40)
        {
            if (curTime >= 26100)
            {
                // camera
                _SetCamera(12);
                mStep = 41;
            }
        }
        else
        if (mStep == 41)
        {
            if (curTime >= 26300)
            {
                _Ultimate(CEntityManager.Instance.EnemyCharacters[0]);
                mStep = 43;
            }
        }
        else
        if (mStep == 43)
        {
            if (curTime >= 26500)
            {
                // Step 45 has no branch, so the timeline does nothing further until _End moves
                // play to OnEndMatch.
                _Ultimate(CEntityManager.Instance.OwnerCharacters[0]);
                mStep = 45;
            }
        }
    }

    private void UpdateStoryline(int curTime)
    {
        // Driven by mStorylineTime rather than simulation time. At 500 ms the closing text is set
        // with a time of 2f, and at 2500 ms play moves on to WaitToEnding.
        if (mStep <= 100)
        {
            if (curTime >= 500)
            {
                mHookStoryline.SetLastText(CLanguageManager.LoadKey("_hook_script7"), 2f);

                mStep = 110;
            }
        }
        else
        if (mStep == 110)
        {
            if (curTime >= 2500)
            {
                mMatchPlaying = EMatchPlaying.WaitToEnding;

                mStep = 120;
            }
        }
    }

    /// <summary>
    /// The Beginning state ends in Storyline, which does nothing. Calling this is what starts the
    /// entrance walk.
    /// </summary>
    public void Begin()
    {
        mMatchPlaying = EMatchPlaying.Entering;
    }

    private void _Move(CCharacter character, Vector3 pos)
    {
        // The action payload is the target x, y and z as floats plus a trailing zero byte. The
        // character queues it with AddAction.
        mAction = CAction.Create(EAction.CHARACTER_MOVE);
        mAction.Write(pos.x);
        mAction.Write(pos.y);
        mAction.Write(pos.z);
        mAction.Write((byte)0);
        character.AddAction(mAction);
    }
    private void _Ultimate(CCharacter character)
    {
        // Fury is set to the full value from the character data before the skill command is
        // queued.
        character.SetFury(character.GetCharacterData().GetFury());
        mInputController.AddPlaySkillCommand(character, 0, 1);
    }
    private void _Suicide(CCharacter character)
    {
        // Death here is a direct health assignment of 0.
        character.SetHealth(0);
    }

    /// <summary>
    /// Only enqueues a line. Nothing is shown until _Talk or a bubble click runs _OnClickTalk.
    /// </summary>
    private void _AddTalk(CCharacter character, string content, float second = 0)
    {
        mListTalkCharacter.Add(character);
        mListTalkContent.Add(content);
        mListTalkTime.Add(second);
    }

    /// <summary>
    /// Shows the first queued line, which has the same effect as a click on a bubble.
    /// </summary>
    public void _Talk()
    {
        _OnClickTalk();
    }

    private void _OnClickTalk()
    {
        if (mListTalkCharacter.Count > 0)
        {
            CCharacter tempCharacter = mListTalkCharacter[0];
            string tempContent = mListTalkContent[0];
            float tempTime = mListTalkTime[0];

            if (tempCharacter.GetTeam() == ETeam.TeamA)
            {
                mBubbleTalkRight.Hide();

                mBubbleTalkLeft.SetText(tempCharacter.UnityGameObject.name, tempContent, tempTime);
                mBubbleTalkLeft.Show();
            }
            else
            {
                mBubbleTalkLeft.Hide();

                mBubbleTalkRight.SetText(tempCharacter.UnityGameObject.name, tempContent, tempTime);
                mBubbleTalkRight.Show();
            }

            mListTalkCharacter.RemoveAt(0);
            mListTalkContent.RemoveAt(0);
            mListTalkTime.RemoveAt(0);

            // Pausing stops the Playing state from stepping the simulation. Setting the camera
            // animator's speed to 0 freezes the camera animation as well.
            mIsPause = true;
            mHookCameraEvent.gameObject.GetComponent<Animator>().speed = 0;
        }
        else
        {
            mBubbleTalkLeft.Hide();
            mBubbleTalkRight.Hide();

            mIsPause = false;
            mHookCameraEvent.gameObject.GetComponent<Animator>().speed = 1;
        }
    }

    public CHookSkybox GetSkybox()
    {
        return mHookSkybox;
    }

    public void _SetSpeed(float speed = 1)
    {
        // Time.timeScale is Unity's global value and affects everything that uses scaled time, not
        // just this mode.
        Time.timeScale = speed;
    }
    public void _SetCamera(int state)
    {
        // Drives transitions through the camera animator's integer parameter "State".
        mCameraAnimator.SetInteger("State", state);
    }
    public void _StartShake(ushort intensity)
    {
        CMatchManager.Instance.ShakeIntensity = intensity;
    }
    public void _StopShake()
    {
        // An intensity of 1 is the value used to end a shake.
        CMatchManager.Instance.ShakeIntensity = 1;
    }

    public void _End()
    {
        // The storyline clock restarts at 0 and the overlay is shown. UpdateStoryline reads its
        // thresholds from this clock.
        mStorylineTime = 0;
        mHookStoryline.gameObject.SetActive(true);
        mMatchPlaying = EMatchPlaying.OnEndMatch;
    }

    ////////////////////////////////////////////////////////////////
    // actions

    private void _UpdatePlaying(float dt)
    {
        // mMatchPlaying moves from Beginning to Storyline, waits there for Begin, then goes
        // through Entering, Playing, OnEndMatch via _End, WaitToEnding and finally Done.
        switch (mMatchPlaying)
        {
            case EMatchPlaying.Beginning:
                // The first call does the one-time setup. Later calls run the 0.75 s countdown and
                // then move to Storyline.
                if (mTimerPlaying == null)
                {
                    mTimerPlaying = new JTimer();

                    mListTalkCharacter = new List<CCharacter>();
                    mListTalkContent = new List<string>();
                    mListTalkTime = new List<float>();

                    // camera
                    mCameraAnimator = Camera.main.transform.parent.transform.parent.gameObject.GetComponent<Animator>();
                    // The camera rig's Animator is enabled here for the scripted shots, and later
                    // set by _SetCamera.
                    mCameraAnimator.enabled = true;

                    mHookCameraEvent = mCameraAnimator.gameObject.GetComponent<CHookCameraEvent>();
                    if (mHookCameraEvent == null)
                    {
                        mHookCameraEvent = mCameraAnimator.gameObject.AddComponent<CHookCameraEvent>();
                    }
                    // Gives the camera-event component a back reference to this mode, so its code
                    // can call the public methods here.
                    mHookCameraEvent.mHookMode = this;

                    // skybox
                    mHookSkybox = Camera.main.GetComponent<CHookSkybox>();
                    // The LUT from the skybox component is copied into the main camera's color
                    // effect.
                    Camera.main.gameObject.GetComponent<AmplifyColorEffect>().LutTexture = mHookSkybox.mLut;

                    // language
                    GameObject canvas = CGameUtility.FindObject(mCameraAnimator.gameObject, "Canvas_Hook");
                    // Each direct child of Canvas_Hook that has a Text has its current text
                    // treated as a language key and replaced with the translation. Deeper
                    // descendants are not visited.
                    for (int i = 0; i < canvas.transform.childCount; i++)
                    {
                        Text text = canvas.transform.GetChild(i).GetComponent<Text>();
                        if (text != null)
                        {
                            string key = CLanguageManager.LoadKey(text.text);
                            text.text = key;
                        }
                    }

                    // 
                    mIsMoved = false;
                    mIsPause = false;

                    mPlayPanel.HideBackground(1f);

                    //
                    mTimerPlaying.SetCountDown(0.75f);
                    _SetCamera(11);
                }
                else
                {
                    mTimerPlaying.Update(dt);

                    if (mTimerPlaying.IsJustDone())
                    {
                        mTimerPlaying = null;
                        mMatchPlaying = EMatchPlaying.Storyline;
                    }
                }
                break;
            
            case EMatchPlaying.Storyline:
                break;
        
            case EMatchPlaying.Entering:
                // Here the timer only marks that setup has run. It is never counted down in this
                // state.
                if (mTimerPlaying == null)
                {
                    mTimerPlaying = new JTimer();

                    // move to top
                    Vector3 pos = Vector3.zero;
                    for (int i = 0; i < CEntityManager.Instance.OwnerCharacters.Count; i++)
                    {
                        pos = CEntityManager.Instance.OwnerCharacters[i].UnityGameObject.transform.position;
                        // Owners move MoveAtStarting units toward +x and enemies the same distance
                        // toward -x, so the teams approach each other.
                        pos.x += CDataManager.Instance.HookNodeConfig.MoveAtStarting;
                        _Move(CEntityManager.Instance.OwnerCharacters[i], pos);
                    }

                    for (int i = 0; i < CEntityManager.Instance.EnemyCharacters.Count; i++)
                    {
                        pos = CEntityManager.Instance.EnemyCharacters[i].UnityGameObject.transform.position;
                        pos.x -= CDataManager.Instance.HookNodeConfig.MoveAtStarting;
                        _Move(CEntityManager.Instance.EnemyCharacters[i], pos);
                    }

                    // camera
                    _SetCamera(2);
                }
                else
                {
                    // The simulation is stepped with a zero delta while UpdateStarting checks
                    // whether the walkers have arrived.
                    CMOBA.Instance.FixedUpdate(0);
                    UpdateStarting(dt);
                }
                break;

            case EMatchPlaying.Playing:
                // Nothing advances while a talk bubble is up.
                if (!mIsPause)
                {
                    CMOBA.Instance.FixedUpdate(dt);

                    int curTime = (int)CMOBA.Instance.GetSimulateTime();
                    // The simulated time is truncated to whole milliseconds and the timeline runs
                    // only on exact multiples of 100. For example 1400 reaches UpdateMatch but
                    // 1437 does not, so a step fires at the first multiple of 100 the clock lands
                    // on at or after its threshold.
                    if (curTime % 100 == 0)
                    {
                        UpdateMatch(curTime);
                    }
                }
                break;
                
            case EMatchPlaying.OnEndMatch:
                // Adds dt converted to whole milliseconds. With dt = 0.02 that is 20 ms per call,
                // so every fifth call lands on a multiple of 100 and runs UpdateStoryline.
                mStorylineTime += ((int)(dt * 1000));
                if (mStorylineTime % 100 == 0)
                {
                    CPoolerManager.Instance.isShowText = true;
                    UpdateStoryline(mStorylineTime);
                }
                break;
       
            case EMatchPlaying.WaitToEnding:
                // The state is set to Done first so the panel switch below happens only once.
                mMatchPlaying = EMatchPlaying.Done;

                // A profile with Tutorial 1, level 1, no experience and no heroes is sent to the
                // starting-hero choice. Every other profile goes to the main menu.
                if (JUserProfile.Instance.Tutorial == 1 &&
                    JUserProfile.Instance.Level == 1 &&
                    JUserProfile.Instance.Exp == 0 && 
                    JUserProfile.Instance.ListHero.Count == 0)
                {
                    CUGUIManager.Instance.ShowPanelOfScene("StartingHeroPanel");
                }
                else
                {
                    CUGUIManager.Instance.ShowPanelOfScene("MainMenuPanel");
                }
                break;

            case EMatchPlaying.Done:
                break;
        }
    }

    ////////////////////////////////////////////////////////////////
    // common

    public EMatchState State {
        get { return mMatchState; }
        set { mMatchState = value; }
    }

    ////////////////////////////////////////////////////////////////
    // modes

    public static CHookMode Instance
    {
        get
        {
            // Created on first access with no other setup. StartMatch must still be called before
            // FixedUpdate does anything.
            if (mInstance == null)
            {
                mInstance = new CHookMode();
            }

            return mInstance;
        }
    }

    public void StartMatch()
    {
        // Makes this object the singleton and resets loading to Beginning. The next FixedUpdate
        // starts loading from scratch.
        mInstance = this;

        // start a new match
        mMatchLoading = EMatchLoading.Beginning;
        mMatchState = EMatchState.Loading;
    }

    public void FixedUpdate(float dt)
    {
        // Only the Playing and Loading states do work. Any other match state leaves the mode idle.
        switch (mMatchState)
        {
            case EMatchState.Playing:
                _UpdatePlaying(dt);
                break;

            case EMatchState.Loading:
                _UpdateLoading();
                break;
        }
    }
}
