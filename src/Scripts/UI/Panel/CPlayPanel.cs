/*
 * Drives the in-battle HUD: the timer, piece counter, boss health bar, skill buttons, quit and
 * auto buttons, ultimate-power face, loading background and position warnings. OnInit caches the
 * children of the prefab under "Canvas" and picks a loading background from the match's game mode.
 * OnEnter and OnInvisible register and unregister the same controls with CUGUIManager, and they
 * also attach and detach the button handlers. OnUpdateUGUI runs on each UI update to expire
 * warning effects, refresh the boss bar and map Escape to quit. Other code drives the panel
 * through public methods such as SetBoss, SetWarning, SetQuit and HideGraphics.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JCore;
using DG.Tweening;

public class CPlayPanel : CUGUIBase
{
    //ui go
    private Text mTime;
    private Text mPiece;
    private Text mFPS;
    private Text mVersion;
    private Text mStackCount;

    private Image mBossAvatar;
    private Image mBossHP;
    private Image mCommandFill;
    private Image mUltimatePower;
    private CUGUIButtonBasic mQuit;
    private CUGUIButtonBasic mAuto;

    private CUGUIButtonBasicWithSlider mSkill_1;
    private CUGUIButtonBasicWithSlider mSkill_2;
    private CUGUIButtonBasicWithSlider mSkill_3;
    private CUGUIButtonBasicWithSlider mSkill_4;
    private CUGUIButtonBasicWithSlider mSkill_5;

	/// <summary>
	/// Public field. SetBackgroundLoading and HideBackground look it up again whenever it is null.
	/// </summary>
	public Image mLoadingBackground;
    private GameObject mWarningGroup;

    /// <summary>
    /// A single effect shared by every SetWarning call. It is created on first use and moved
    /// between warning positions.
    /// </summary>
    private GameObject mWarningEffect;
    /// <summary>
    /// Set through SetQuit. When it is null, quitting falls back to CMatchManager.Quit.
    /// </summary>
    private System.Action mActionQuit;
    private Animator mAnimCommand;
    /// <summary>
    /// The boss whose health drives the boss bar. Null means no boss is tracked, and SetBoss may
    /// then accept a new one.
    /// </summary>
    private CCharacter mBoss;
    /// <summary>
    /// Countdown for the single SetWarning effect; each SetWarning call with a known position
    /// restarts it.
    /// </summary>
    private JTimer mWarningTimer;

	//Auto
	private bool mIsAuto;

	//luu warning effect
	private Dictionary<string, GameObject> mWarningEffectDic;

	//luu thong tin warning timer
	private Dictionary<string, JTimer> mWarningTimerDic;

    //constructor
    public CPlayPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
    {

    }

    public override void OnInit()
    {
        // The panel is found under the scene's "Canvas" by PrefabName rather than created, so the
        // prefab must already be in the scene.
        ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);
        mQuit = CGameUtility.FindObjectChild(ParentPanel, "Quit").GetComponent<CUGUIButtonBasic>();
		mAuto = CGameUtility.FindObjectChild(ParentPanel, "Auto").GetComponent<CUGUIButtonBasic>();

        GameObject time = CGameUtility.FindObjectChild(ParentPanel, "Time");
        mTime = CGameUtility.FindObjectChild(time, "Text").GetComponent<Text>();
        GameObject piece = CGameUtility.FindObjectChild(ParentPanel, "Piece");
        mPiece = CGameUtility.FindObjectChild(piece, "Text").GetComponent<Text>();

		GameObject boss = CGameUtility.FindObjectChild(ParentPanel, "Boss");
		mBossAvatar = CGameUtility.FindObject(boss, "Avatar").GetComponent<Image>();
		mBossHP = CGameUtility.FindObject(boss, "Fill").GetComponent<Image>();
        mSkill_1 = CGameUtility.FindObjectChild(ParentPanel, "SkillV2_1").GetComponent<CUGUIButtonBasicWithSlider>();
        mSkill_2 = CGameUtility.FindObjectChild(ParentPanel, "SkillV2_2").GetComponent<CUGUIButtonBasicWithSlider>();
        mSkill_3 = CGameUtility.FindObjectChild(ParentPanel, "SkillV2_3").GetComponent<CUGUIButtonBasicWithSlider>();
        mSkill_4 = CGameUtility.FindObjectChild(ParentPanel, "SkillV2_4").GetComponent<CUGUIButtonBasicWithSlider>();
        mSkill_5 = CGameUtility.FindObjectChild(ParentPanel, "SkillV2_5").GetComponent<CUGUIButtonBasicWithSlider>();
        mFPS = CGameUtility.FindObjectChild(ParentPanel, "FPS").GetComponent<Text>();
        mVersion = CGameUtility.FindObjectChild(ParentPanel, "Version").GetComponent<Text>();
        mAnimCommand = CGameUtility.FindObjectChild(ParentPanel, "Command").GetComponent<Animator>();
        mStackCount = CGameUtility.FindObjectChild(mAnimCommand.gameObject, "Stack").GetComponent<Text>();
        mCommandFill = CGameUtility.FindObjectChild(mAnimCommand.gameObject, "CommandFill").GetComponent<Image>();
        mUltimatePower = CGameUtility.FindObjectChild(ParentPanel, "UltimatePower").GetComponent<Image>();
		mLoadingBackground = CGameUtility.FindObjectChild(ParentPanel, "LoadingBackground").GetComponent<Image>();
        mWarningGroup = CGameUtility.FindObjectChild(ParentPanel, "Warning");

        mFPS.gameObject.SetActive(false);
        mVersion.gameObject.SetActive(false);
        // Prefixes are tested in order and the first match wins. A mode that matches none of them
        // keeps the prefab's own background. "Hook" modes use a plain sprite tinted with a fixed
        // color instead of a loading picture.
        if (CMatchManager.Instance.GameMode.StartsWith("Multi"))
        {
            SetBackgroundLoading("BG_Loading_05");
        }
        else if (CMatchManager.Instance.GameMode.StartsWith("Assault"))
        {
            SetBackgroundLoading("BG_Loading_02");

        }
        else if (CMatchManager.Instance.GameMode.StartsWith("GuildWar"))
        {
            SetBackgroundLoading("BG_Loading_04");
        }
        else if (CMatchManager.Instance.GameMode.StartsWith("Moba_"))
        {
            SetBackgroundLoading("BG_Loading_05");
        }
        else if (CMatchManager.Instance.GameMode.StartsWith("Campaign_"))
        {
            SetBackgroundLoading("BG_Loading_01");
        }
        else if (CMatchManager.Instance.GameMode.StartsWith("Hook"))
        {
            mLoadingBackground.sprite = CUGUIAssetManager.LoadAtlas_General("WhiteColor");
            mLoadingBackground.color = new Color(0.00f, 0.109375f, 0.125f);
        }
        else if (CMatchManager.Instance.GameMode.StartsWith("Arena"))
        {
            SetBackgroundLoading("BG_Loading_05");
        }
        else if (CMatchManager.Instance.GameMode.StartsWith("ReplayViewer"))
        {
            SetBackgroundLoading("BG_Loading_05");
        }
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mQuit.OnButtonClick.AddListener(OnClickQuit);
        mAuto.OnButtonClick.AddListener(OnClickAuto);
        // These nine registrations pair one-to-one with the removals in OnInvisible, so any
        // control added here must also be removed there.
        CUGUIManager.Instance.AddUGUIComponent(mSkill_1.gameObject);
        CUGUIManager.Instance.AddUGUIComponent(mSkill_2.gameObject);
        CUGUIManager.Instance.AddUGUIComponent(mSkill_3.gameObject);
        CUGUIManager.Instance.AddUGUIComponent(mSkill_4.gameObject);
        CUGUIManager.Instance.AddUGUIComponent(mSkill_5.gameObject);
        CUGUIManager.Instance.AddUGUIComponent(mCommandFill.gameObject);
        CUGUIManager.Instance.AddUGUIComponent(mStackCount.gameObject);
        CUGUIManager.Instance.AddUGUIComponent(mQuit.gameObject);
        CUGUIManager.Instance.AddUGUIComponent(mAnimCommand.gameObject);
        mVersion.text = AUTOGENERATED.BUILD_ID;
    }

    public override bool OnVisible()
    {
        // Each time the panel is shown, it rechecks whether Auto is available and switches auto
        // play off, which resets every owner hero's auto skill flag.
        _LoadButtonAutoAvailable();
        _SetAuto(false);
        return true;
    }

    public override bool OnInvisible()
    {
        CUGUIManager.Instance.RemoveUGUIComponent(mSkill_1.gameObject);
        CUGUIManager.Instance.RemoveUGUIComponent(mSkill_2.gameObject);
        CUGUIManager.Instance.RemoveUGUIComponent(mSkill_3.gameObject);
        CUGUIManager.Instance.RemoveUGUIComponent(mSkill_4.gameObject);
        CUGUIManager.Instance.RemoveUGUIComponent(mSkill_5.gameObject);
        CUGUIManager.Instance.RemoveUGUIComponent(mCommandFill.gameObject);
        CUGUIManager.Instance.RemoveUGUIComponent(mStackCount.gameObject);
        CUGUIManager.Instance.RemoveUGUIComponent(mQuit.gameObject);
        CUGUIManager.Instance.RemoveUGUIComponent(mAnimCommand.gameObject);
        mQuit.OnButtonClick.RemoveListener(OnClickQuit);
		mAuto.OnButtonClick.RemoveListener(OnClickAuto);
        // Clearing mBoss lets the next SetBoss call register a new boss.
        mBoss = null;
		mIsAuto = false;
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        // The keys are copied to a list first because entries are removed inside the loop, and
        // removing from a Dictionary while enumerating it throws. A finished timer removes its
        // entry only when the effect object is not null.
        if (mWarningTimerDic != null && mWarningTimerDic.Count > 0)
        {
			List<string> listKeys = mWarningTimerDic.Keys.ToList();
			foreach (var key in listKeys)
			{
				var timerWarning = mWarningTimerDic[key];
				var objWarning = mWarningEffectDic[key];
				timerWarning.Update(deltaTime);
				if (timerWarning.IsJustDone())
				{
					if (objWarning != null)
					{
						objWarning.SetActive(false);
						objWarning.GetComponent<Animator>().enabled = false;
						mWarningEffectDic.Remove(key);
						mWarningTimerDic.Remove(key);
					}
				}
			}
			
        }
        // When the countdown ends, the single warning effect is hidden and its Animator is
        // stopped. The object and timer are kept for the next SetWarning.
        if (mWarningTimer != null)
        {
            mWarningTimer.Update(deltaTime);
            if (mWarningTimer.IsJustDone())
            {
                if (mWarningEffect != null)
                {
                    mWarningEffect.SetActive(false);
                    mWarningEffect.GetComponent<Animator>().enabled = false;
                }
            }
        }
        //update boss HP
        if (mBoss != null)
        {
            // The fill is current health over the character data's HP; for example, 250 of 1000
            // gives 0.25. At exactly 0, the boss group is hidden and the boss is dropped.
            mBossHP.fillAmount = mBoss.GetHealth()/mBoss.GetCharacterData().GetHP();
            if (mBossHP.fillAmount == 0f)
            {
                mBossAvatar.transform.parent.gameObject.SetActive(false);
                mBoss = null;
            }
        }

        //Update keycode
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnClickQuit(null);
        }
    }

    private void OnClickQuit(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // The music volume is set to 0.5 before either quit path runs.
        CAudioManager.Instance.SetVolumeMusic2D(0.5f);
        if (mActionQuit != null) mActionQuit();
        else CMatchManager.Instance.Quit();
    }

    //---------------AUTO--------------------
    private void OnClickAuto(UnityEngine.EventSystems.PointerEventData arg0)
    {
		_SetAuto(!mIsAuto);
    }

    /// <summary>
    /// Hide battle graphics without hide UI
    /// </summary>
    public void HideGraphics()
    {
        // Deactivates every owner and enemy character GameObject, while HideAllUI handles the UI
        // part.
        this.HideAllUI();
        int count = CEntityManager.Instance.OwnerCharacters.Count;
        for (int i = 0; i < count; i++)
        {
            CCharacter entity = CEntityManager.Instance.OwnerCharacters[i];
            entity.UnityGameObject.SetActive(false);
        }
        count = CEntityManager.Instance.EnemyCharacters.Count;
        for (int i = 0; i < count; i++)
        {
            CCharacter entity = CEntityManager.Instance.EnemyCharacters[i];
            entity.UnityGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hide all UI except Command UI
    /// </summary>
    public void HideAllUI()
    {
        CGameUtility.FindObjectChild(ParentPanel, "CoinDropUI").SetActive(false);
        CGameUtility.FindObjectChild(ParentPanel, "ItemDropUI").SetActive(false);
        mTime.transform.parent.gameObject.SetActive(false);
        mPiece.transform.parent.gameObject.SetActive(false);
        mBossHP.transform.parent.parent.gameObject.SetActive(false);
        mFPS.gameObject.SetActive(false);
        mVersion.gameObject.SetActive(false);
        mStackCount.gameObject.SetActive(false);
        mCommandFill.transform.parent.gameObject.SetActive(false);
        mUltimatePower.gameObject.SetActive(false);
        mQuit.gameObject.SetActive(false);
		mAuto.gameObject.SetActive(false);
    }

    /// <summary>
    /// Action when cick quit
    /// </summary>
    /// <param name="action"></param>
    public void SetQuit(System.Action action)
    {
        mActionQuit = action;
        // Passing null hides the quit button, and any non-null action shows it.
        mQuit.gameObject.SetActive(mActionQuit != null);
    }

    /// <summary>
    /// Set time for timer object on playpanel
    /// </summary>
    /// <param name="text"></param>
    public void SetTime(string text = null)
    {
        // With no argument, the text is set to null.
        mTime.text = text;
    }

    /// <summary>
    /// Set piece in multi dash game
    /// </summary>
    /// <param name="text"></param>
    public void SetPiece(string text)
    {
        // Shows the counter's parent again, since HideAllUI may have hidden it.
        mPiece.transform.parent.gameObject.SetActive(true);
        mPiece.text = text;
    }

    /// <summary>
    /// Set for LordTower
    /// </summary>
    /// <param name="character"></param>
    public void SetBoss(CCharacter character)
    {
        // Ignored while a boss is already tracked; a later call takes effect only after the first
        // boss's bar reaches 0 or the panel is hidden. The avatar is looked up by the boss
        // GameObject's name and stays unchanged if no character info matches.
        if (mBoss == null)
        {
            mBoss = character;
            mBossAvatar.transform.parent.gameObject.SetActive(true);
            JCharacterInfo characterInfo = CDataManager.Instance.GetCharacterInfo(mBoss.UnityGameObject.name);
            if (characterInfo != null)
            {
                mBossAvatar.sprite = CUGUIAssetManager.LoadAvatar(characterInfo.AvatarID);
            }
        }
    }


    /// <summary>
    /// Call when ultimate power hero
    /// </summary>
    /// <param name="idCharacter"></param>
    public void ShowCharacterFace(string idCharacter)
    {
        mUltimatePower.sprite = CUGUIAssetManager.LoadHeroIcon(idCharacter);
        // Fades the face to full alpha over one second. SetUpdate(true) makes the DOTween tween
        // ignore Time.timeScale, so it keeps running while the game is paused or slowed.
        mUltimatePower.DOFade(1, 1).SetUpdate(true);
    }

    /// <summary>
    /// Call after ultimate power hero
    /// </summary>
    public void HideCharacterFace()
    {
        // Fades the face back to transparent over one second, also independent of Time.timeScale.
        mUltimatePower.DOFade(0, 1).SetUpdate(true);
    }

    /// <summary>
    /// Set background loading from 1 picture
    /// </summary>
    /// <param name="bgName"></param>
    public void SetBackgroundLoading(string bgName)
    {
        // Looks the image up again when the field is null, so the method works even if the field
        // has not been set.
        if (mLoadingBackground == null)
        {
            mLoadingBackground = CGameUtility.FindObjectChild(ParentPanel, "LoadingBackground").GetComponent<Image>();
        }
        mLoadingBackground.sprite = CUGUIAssetManager.LoadBGLoading(bgName);
    }

    public void HideBackground(float time)
    {
        if (mLoadingBackground == null)
        {
            mLoadingBackground = CGameUtility.FindObjectChild(ParentPanel, "LoadingBackground").GetComponent<Image>();
        }
        // Fades to transparent over time seconds, independent of Time.timeScale.
        mLoadingBackground.DOFade(0, time).SetUpdate(true);
    }

    /// <summary>
    /// Load button auto can available 
    /// </summary>
    private void _LoadButtonAutoAvailable()
    {
        // The Auto button is shown only for a campaign node where the player already holds at
        // least 3 stars. A node with 2 stars, a node with no profile entry, or a match without
        // campaign info all hide it.
        if (CDataManager.Instance.CampaignMatchInfo != null)
        {
            JCampaignNode campaignNode = JUserProfile.Instance.Campaign.GetNode(CDataManager.Instance.CampaignMatchInfo.NodeInfo._ID);
            if (campaignNode != null && campaignNode.Star >= 3)
            {
                mAuto.gameObject.SetActive(true);
            }
            else
            {
                mAuto.gameObject.SetActive(false);
            }
        }
        else
        {
            mAuto.gameObject.SetActive(false);
        }
    }

    private void _SetAuto(bool isAuto)
    {
        mIsAuto = isAuto;
        if (isAuto == true)
        {
            mAuto.ChangeButtonImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_autoOn"));
        }
        else
        {
            mAuto.ChangeButtonImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_autoOff"));
        }
        // The new state is pushed to every hero currently in OwnerHeroes.
        List<CCharacter> heroes = CEntityManager.Instance.OwnerHeroes;
        for (int i = 0; i < heroes.Count; i++)
        {
            heroes[i].SetAutoPlaySkill(mIsAuto);
        }
    }

    public void SetWarning(string pos = "left", float time = 3)
    {
        // The timer and effect are created lazily and then reused. Each call restarts the
        // countdown and moves the one effect to the child of the Warning group named pos, so a new
        // position replaces the previous warning. An unknown pos hides the effect and leaves the
        // timer untouched.
        if (mWarningTimer == null) mWarningTimer = new JTimer();
        if (mWarningEffect == null)
        {
            mWarningEffect = GameObject.Instantiate(CDlcUtility.GetPrefab("Prefabs/UGUI/FXPing", ".prefab")) as GameObject;
        }
        GameObject group = CGameUtility.FindObjectChild(mWarningGroup, pos);
        if (group != null)
        {
            mWarningTimer.SetCountDown(time);
            mWarningEffect.transform.SetParent(group.transform, false);
            mWarningEffect.transform.localPosition = Vector3.zero;
            mWarningEffect.SetActive(true);
            mWarningEffect.GetComponent<Animator>().enabled = true;
        }
        else
        {
            mWarningEffect.SetActive(false);
            mWarningEffect.GetComponent<Animator>().enabled = false;
        }
    }
	public void SetWarningV2(string pos = "left", float time =3 )
	{
		
		// Unlike SetWarning, each position gets its own effect and timer, so several positions can
		// warn at once. OnUpdateUGUI removes an entry from the dictionaries when its timer
		// finishes.
		if (mWarningTimerDic == null) mWarningTimerDic = new Dictionary<string, JTimer>();
		if (mWarningEffectDic == null) mWarningEffectDic = new Dictionary<string, GameObject>();
		if (!mWarningEffectDic.ContainsKey(pos))
		{
			GameObject warningEffect = GameObject.Instantiate(CDlcUtility.GetPrefab("Prefabs/UGUI/FXPing", ".prefab")) as GameObject;
			mWarningEffectDic.Add(pos,warningEffect);

			JTimer timerWarning = new JTimer();
			mWarningTimerDic.Add(pos,timerWarning);

			// An unknown pos removes the entries that were just added, so the dictionaries end up
			// as they were before the call.
			GameObject group = CGameUtility.FindObjectChild(mWarningGroup, pos);
			if (group != null)
			{
				timerWarning.SetCountDown(time);
				warningEffect.transform.SetParent(group.transform, false);
				warningEffect.transform.localPosition = Vector3.zero;
				warningEffect.SetActive(true);
				warningEffect.GetComponent<Animator>().enabled = true;
			}
			else
			{
				warningEffect.SetActive(false);
				warningEffect.GetComponent<Animator>().enabled = false;
				mWarningEffectDic.Remove(pos);
				mWarningTimerDic.Remove(pos);
			}
		}
		else
		{
			// A repeated call for a position that is still active does not restart its timer, so
			// the existing warning keeps its original countdown. The entry is dropped only if the
			// position's group can no longer be found.
			GameObject group = CGameUtility.FindObjectChild(mWarningGroup, pos);
			if(group == null && mWarningEffectDic.ContainsKey(pos))
			{
				GameObject warningEffect = mWarningEffectDic[pos];
				warningEffect.SetActive(false);
				warningEffect.GetComponent<Animator>().enabled = false;
				mWarningEffectDic.Remove(pos);
				mWarningTimerDic.Remove(pos);
			}
		}

	}
}
