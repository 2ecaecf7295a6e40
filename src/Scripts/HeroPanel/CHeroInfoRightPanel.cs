/*
 * Shows the selected character in the hero screen's right-hand bar: name, title, level, power,
 * quality border, element icon and a 3D model placed under a dummy object. One index in CUserCache
 * selects the character across heroes first and then pets, and GetChosenChar turns it into a
 * character, clamping the stored index when it runs past the lists. Call OnInit first to look up
 * the UI. OnEnter then shows the bar, refreshes and wires the arrow and unsummon buttons, and
 * OnInvisible undoes the power subscription, the model and the listeners. Arrow clicks wrap the
 * index and then call the owning panel's RefreshAllBegin, RefreshAllEnd and LoadStar, while
 * unsummon sends an online action and moves to the next index afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CHeroInfoRightPanel
{
    //要销毁用，所以private
    GameObject goParentPanel = null;
    /// <summary>
    /// Root of the bar: SetActive toggles it, and its own Image is the quality border.
    /// </summary>
    GameObject goCharacterBar = null;
    /// <summary>
    /// Parent for the spawned model; GetModelDummy exposes it for the unsummon tween.
    /// </summary>
    GameObject goModelDummy = null;
    //繁衍出来的模型
    GameObject goModel = null;
    CUGUIButton btnNextHero = null;
    CUGUIButton btnPreviousHero = null;
    CUGUIButton btnUnSummon = null;
    Text txtLevel = null;
    Text txtName = null;
    Text txtPower = null;
    Text txtTitleName = null;
    Image imgQualityCharacter = null;
    Image imgElement = null;
    CHeroInfoPanel pInfoPanel = null;
    /// <summary>
    /// Holds the ID between OnUnsummon and _OnUnsummonComplete, so the completion handler removes
    /// the character that was sent, not whatever is selected later.
    /// </summary>
    string mUnsummonCharID = string.Empty;
    
    public CHeroInfoRightPanel(GameObject parent, CHeroInfoPanel infoPanel)
    {
        goParentPanel = parent;
        pInfoPanel = infoPanel;
    }
    
    /// <summary>
    /// Looks up the bar's children by name; level and power text sit on the first child of the
    /// LEVEL and POWER objects. Every other method uses these fields, so this must run first.
    /// </summary>
    public void OnInit()
    {
        goCharacterBar = CGameUtility.FindObject(goParentPanel, "CharacterBar");
        goModelDummy = CGameUtility.FindObject(goCharacterBar, "Model");
        
        btnNextHero = CGameUtility.FindObject(goCharacterBar, "Right").GetComponent<CUGUIButton>();
        btnPreviousHero = CGameUtility.FindObject(goCharacterBar, "Left").GetComponent<CUGUIButton>();
        btnUnSummon = CGameUtility.FindObject(goCharacterBar,"UnSummon").GetComponent<CUGUIButton>();
        
        txtLevel = CGameUtility.FindObject(goCharacterBar, "LEVEL").transform.GetChild(0).GetComponent<Text>();
        txtPower = CGameUtility.FindObject(goCharacterBar, "POWER").transform.GetChild(0).GetComponent<Text>();
        txtName = CGameUtility.FindObject(goCharacterBar, "Character's Name").GetComponent<Text>();
        imgQualityCharacter = goCharacterBar.GetComponent<Image>();
        imgElement = CGameUtility.FindObject(goCharacterBar, "imgElement").GetComponent<Image>();
        txtTitleName = CGameUtility.FindObject(goCharacterBar, "TitleName").GetComponent<Text>();
        
        
    }
    
    // 更换模型、名称，等级。
    // 调用时要注意 - 先改变 character id， 再refresh。否则，会莫名其妙地不刷新。
	public void _Refresh()
	{
        //因为模型是异步读的，每一次refresh都要ondestroy自己的模型才行
        //因为m_chosenIndex，这里一定是destroy之前的模型
        if(goModel != null)
        {
            GameObject.Destroy(goModel);
            goModel = null;
        }
        
        // GetChosenChar may rewrite the stored index. It returns null only when both lists are
        // empty; the old model is already gone and the labels keep their last values.
        JCharacter curCharacter = GetChosenChar();
        
        if (curCharacter == null)
            return;
        
        // Only pets can be unsummoned, so the button is shown just for them.
        if (curCharacter.IsPet())
            btnUnSummon.SetActive(true);
        else
            btnUnSummon.SetActive(false);
        //更新面板上的人物属性
        curCharacter.UpdatePower(false);

        imgElement.sprite = CUGUIAssetManager.LoadAvatarElement(curCharacter.LevelData._elemental);
        imgQualityCharacter.sprite = CUGUIAssetManager.LoadQuality("UnitQualityMini_" + curCharacter.Quality);
        JCharacterGradeInfo gradeInfo = CDataManager.Instance.GetCharacterGradeInfo(curCharacter.Grade);
		// Heroes get a grade suffix (Name with Grade 3 shows "Name +3"); pets show the bare name.
		// RefreshGrade repeats this rule.
		if(curCharacter.IsHero())
			txtName.text = curCharacter.Info.Name+" +"+curCharacter.Grade;
		else
			txtName.text = curCharacter.Info.Name;
        txtTitleName.text = curCharacter.Info.Title;
        txtLevel.text = curCharacter.Level.ToString();
        txtPower.text = curCharacter.Power.ToString();
       
        //更新人物模型
        
        curCharacter.OnPowerChange -= OnPowerOfCharacterChange;
        // Removing before adding keeps a single subscription when the same character is refreshed
        // again.
        curCharacter.OnPowerChange += OnPowerOfCharacterChange;
        
        // Pets load a shop prefab at "Prefabs/Characters/<model>_shop" synchronously and return
        // before the async hero path.
        if(curCharacter.IsPet())
        {
            //伙伴使用商城那边的简易Prefab
            CCharacterData data2 = CDataManager.Instance.GetCharacterData(curCharacter._ID, false);
            goModel = GameObject.Instantiate(CDlcUtility.GetPrefab("Prefabs/Characters/" + data2._Model + "_shop", ".prefab") as GameObject) as GameObject;
            if (goModel != null)
            {
                // Setting parent keeps the world position, so the prefab's own position read
                // beforehand is reapplied as its local offset under the dummy; rotation is zeroed
                // and the prefab scale restored.
                Transform parent = goModelDummy.transform;
                Vector3 scale = goModel.transform.localScale;
                Vector3 localPosition = goModel.transform.position;
                goModel.transform.parent = parent;
                goModel.transform.localPosition = localPosition;
                
                goModel.transform.localEulerAngles = Vector3.zero;
                goModel.transform.localScale = scale;
                goModel.SetActive(true);
            }
            SetNavigation(true);
            
            return;
        }
        
        
        // Runs when the async load finishes. It turns the arrows back on even if the asset is
        // null.
        System.Action<GameObject, object> OnLoadModel = delegate (GameObject asset, object extraData)
        {
            goModel = asset;
            if (goModel != null)
            {
                Transform parent = goModelDummy.transform;
                Vector3 scale = goModel.transform.localScale;
                Vector3 localPosition = goModel.transform.position;
                goModel.transform.parent = parent;
                goModel.transform.localPosition = localPosition;
                
                goModel.transform.localEulerAngles = Vector3.zero;
                goModel.transform.localScale = scale;
                goModel.SetActive(true);
                
            }
            SetNavigation(true);
            return;
        };
        
        int lod = (int)JAutoQualitySetting.GetInstance().QualityShopLOD;
        CSkinnedMeshUtility.Instance.LoadAcsync(lod, curCharacter._ID, CSkinManager.GetDefaultSkins(curCharacter._ID), true, true, "Default", OnLoadModel);
        // The arrows stay hidden while the load is pending, so the index cannot move until
        // OnLoadModel re-enables them.
        SetNavigation(false);
		//异步方式，loading的时候都没有模型显示，这样用户体验不好。……不过上一个模型显示也不好。
    }
    
    void SetNavigation(bool val)
    {
        btnNextHero.gameObject.SetActive(val);
        btnPreviousHero.gameObject.SetActive(val);
    }
    
    /// <summary>
    /// Updates only the border sprite and has no null check, so a character must exist.
    /// </summary>
    public void RefreshQualityBorder()
    {
        JCharacter curCharacter = GetChosenChar();
        imgQualityCharacter.sprite = CUGUIAssetManager.LoadQuality("UnitQualityMini_"+curCharacter.Quality);
        
    }

    public void RefreshGrade()
    {
        JCharacter curCharacter = GetChosenChar();
        if (curCharacter.IsHero())
            txtName.text = curCharacter.Info.Name + " +" + curCharacter.Grade;
        else
            txtName.text = curCharacter.Info.Name;
    }
    
    public void OnNextHeroClick(PointerEventData arg)
    {
        CAudioManager.Instance.StopAllSFX2D();
        CAudioManager.Instance.StopAllSFX3D();
        
        //加入淡出动画
        pInfoPanel.RefreshAllBegin();
        
        //下一个
        int total = JUserProfile.Instance.ListHero.Count + JUserProfile.Instance.ListPet.Count;
        int chosenIndex = CUserCache.MemCache_CharacterSelectionIndex;
        chosenIndex++;
        // Adding total before the modulo keeps the result non-negative: with 5 characters, index 4
        // gives 5+5=10, which becomes 0.
        chosenIndex += total;
        chosenIndex %= total;
        CUserCache.MemCache_CharacterSelectionIndex = chosenIndex;
        JAccount.Instance.UserProfile.UpdateHeroNotificationCheck();
        
        // Runs after the new index is stored, so the panel's refresh reads the new selection.
        pInfoPanel.RefreshAllEnd();
        pInfoPanel.LoadStar();
    }
        
    public void OnPreviousHeroClick(PointerEventData arg)
    {
        CAudioManager.Instance.StopAllSFX2D();
        CAudioManager.Instance.StopAllSFX3D();
        //加入淡出动画
        pInfoPanel.RefreshAllBegin();
        
        //上一个
        int total = JUserProfile.Instance.ListHero.Count + JUserProfile.Instance.ListPet.Count;
        int chosenIndex = CUserCache.MemCache_CharacterSelectionIndex;
        // Index 0 with 5 characters gives -1+5=4, which wraps to the last one.
        chosenIndex--;
        chosenIndex += total;
        chosenIndex %= total;
        CUserCache.MemCache_CharacterSelectionIndex = chosenIndex;
        JAccount.Instance.UserProfile.UpdateHeroNotificationCheck();
        
        pInfoPanel.RefreshAllEnd();
        pInfoPanel.LoadStar();
    }
    
    /// <summary>
    /// Re-reads the current selection instead of the sender, so the label always shows the selected
    /// character's power.
    /// </summary>
    void OnPowerOfCharacterChange()
    {
        if (txtPower == null)
            return;
        
        JCharacter curCharacter = GetChosenChar();
        txtPower.text = curCharacter.Power.ToString();
    }
    /// <summary>
    /// Adds listeners on each call; OnInvisible removes all of them, so the two calls must stay
    /// paired.
    /// </summary>
    public void OnEnter()
    {
        SetActive(true);
        _Refresh();
        
        btnNextHero.OnButtonClick.AddListener(OnNextHeroClick);
        btnPreviousHero.OnButtonClick.AddListener(OnPreviousHeroClick);
        
        btnUnSummon.OnButtonClick.AddListener(OnClickUnSummon);
    }
    
    /// <summary>
    /// Unsubscribes only from the currently selected character, then detaches the dummy's children
    /// before destroying the model.
    /// </summary>
    public void OnInvisible()
    {
        JCharacter curCharacter = GetChosenChar();
        curCharacter.OnPowerChange -= OnPowerOfCharacterChange;
        goModelDummy.transform.DetachChildren();
        
        GameObject.Destroy(goModel);
        goModel = null;
        
        btnPreviousHero.OnButtonClick.RemoveAllListeners();
        btnNextHero.OnButtonClick.RemoveAllListeners();
        btnUnSummon.OnButtonClick.RemoveAllListeners();
    }
    public int GetChosenCharacterIndex()
    {
        //现在里面都是比较新的人物，没有什么太旧的人物……在此情况下，以index为依据比较稳。
        return CUserCache.MemCache_CharacterSelectionIndex;
    }

    /// <summary>
    /// Heroes come first, then pets. With 3 heroes and 2 pets, index 4 gives pet 1, and index 7 is
    /// clamped to pet 1 with the stored index rewritten to 4. With no pets, any index past the
    /// heroes resets to 0.
    /// </summary>
    public JCharacter GetChosenChar()
    {
        if (CUserCache.MemCache_CharacterSelectionIndex < JUserProfile.Instance.ListHero.Count)
        {
            return JUserProfile.Instance.ListHero[CUserCache.MemCache_CharacterSelectionIndex];
        }
        else
        {
            if (JUserProfile.Instance.ListPet.Count > 0)
            {
                int id = CUserCache.MemCache_CharacterSelectionIndex - JUserProfile.Instance.ListHero.Count;

                if(id >= JUserProfile.Instance.ListPet.Count)
                {
                    id = JUserProfile.Instance.ListPet.Count - 1;
                    CUserCache.MemCache_CharacterSelectionIndex = JUserProfile.Instance.ListHero.Count + id;
                }
                
                return JUserProfile.Instance.ListPet[id];
            }
            else
            {
                if (JUserProfile.Instance.ListHero.Count > 0)
                {
                    CUserCache.MemCache_CharacterSelectionIndex = 0;
                    return JUserProfile.Instance.ListHero[0];
                }
                else
                {
                    return null;
                }

            }
        }
    }
    /// <summary>
    /// Dereferences the character without a check, as do the grade helpers below, so a selection
    /// must exist.
    /// </summary>
    public JCharacterInfo GetChosenCharInfo()
    {

        return GetChosenChar().Info;
    }

    public int GetChosenCharCurrentGrade()
    {
        return GetChosenChar().Grade;
    }
    
    /// <summary>
    /// Item IDs for the character's current grade; GetItemListByGrade takes any grade.
    /// </summary>
    public string[] GetCurrentGradeItemList()
    {
        return GetChosenCharInfo().GetGradeItemIDs(GetChosenCharCurrentGrade());
    }
    public string[] GetItemListByGrade(int grade)
    {
        return GetChosenCharInfo().GetGradeItemIDs(grade);
    }
    
    //for Unsummon tween
    public GameObject GetModelDummy()
    {
        return goModelDummy;
    }
    
    public GameObject GetModel()
    {
        return goModel;
    }
    
    public void SetActive(bool value)
    {
        goCharacterBar.SetActive(value);
    }
    
    /// <summary>
    /// Asks for confirmation and shows the soul amount from StarInfo.UnSummonSoul. The first button
    /// has no action; the second calls OnClickYesSummon.
    /// </summary>
    void OnClickUnSummon(PointerEventData  arg0)
    {
        JCharacter curCharacter = GetChosenChar();
        if (curCharacter != null)
        {
            CDialog2ButtonsPopup popup = CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup") as CDialog2ButtonsPopup;
            popup.SetContent(CLanguageManager.LoadKey("_ch_titleUnsummon"), string.Format(CLanguageManager.LoadKey("_ch_contentUnsummon"), curCharacter.StarInfo.UnSummonSoul), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
            popup.SetAction(null, OnClickYesSummon);
            

        }
    }
    
    //----------------------------------------------------------------
    //事件处理(OnClick, OnChange)
    void OnClickYesSummon()
    {
        // The selection is read again at confirm time.
        OnUnsummon(GetChosenChar()._ID);
    }
    //对外接口
    internal void OnUnsummon(string charID)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup");
        mUnsummonCharID = charID;
        
        JOnlineAction oa = new JOnlineAction();
        oa.Action = EOnlineAction.CharacterUnsummon;
        oa.Data["charID"] = charID;
        JAccount.Instance.AddOnlineAction(oa);
        JAccount.Instance.FlushAction(_OnUnsummonComplete);
    }
    
    
    /// <summary>
    /// The character is removed locally only when the last flush response exists and its Error is
    /// 0.
    /// </summary>
    void _OnUnsummonComplete(bool s)
    {
        CUGUIManager.Instance.HideLoading();
        
        JClientV2.JResponse resp = JAccount.Instance.LastFlushActionResponse;
        
        if (resp != null && resp.Error == 0)
        {
           JUserProfile.Instance.RemoveCharacter(mUnsummonCharID);
           
           CDialog1ButtonPopup alertPopup = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup") as CDialog1ButtonPopup;
           alertPopup.SetContent(CLanguageManager.LoadKey("_ch_titleUnsummonSuccessful"), CLanguageManager.LoadKey("_ch_contentUnsummonSuccessful"), CLanguageManager.LoadKey("_main_btnClose"));
           alertPopup.SetEffect(true, false); 
        }
        
        // Runs on both success and failure, moving the selection and triggering the panel refresh.
        OnNextHeroClick(null);
    }
}
