/*
 * Binds a hero button to one CCharacter and mirrors its health and fury on sliders, with the
 * avatar, quality, grade and star widgets around them. OnEnable finds the child widgets by name,
 * gives the icon its own greyscale material and a paused pulsing colour tween, and zeroes the
 * sliders. SetButtonEntity then subscribes to the character's events and pushes its current values
 * once. The event handlers drive the sliders with DOTween and play the avatar and quality
 * animators. _Reset and OnCharacterKilled unsubscribe again, and OnDestroy also kills every slider
 * tween.
 */
using System.Collections.Generic;
using MOBA;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CUGUIButtonBasicWithSlider : CUGUIButton
{

	public Slider HeathClone;
	public Slider Heath;
	public Slider Fury;
	public Slider FuryClone;
	public CCharacter Character;
	public CUGUIAnimation Animation;
	private float currentFuryAmount;
	private Image mQuality;
	private Text mGradeText;
	private List<GameObject> mStars;
	private Animator anim;
	private Animator animQuality;
	private bool isDie;
	private Tweener ImageIconTween;
	public Image ImageIcon;
	public Image ImageElement;
	private Sprite FuryNormal;
	private Sprite FuryFull;
	private GameObject FXAvatar;

	void OnEnable(){
		mQuality	= CGameUtility.FindObject (gameObject, "UnitQuality").GetComponent<Image>();
	    animQuality = mQuality.GetComponent<Animator>();
        mGradeText = CGameUtility.FindObject(CGameUtility.FindObject(gameObject, "Grade"),"Text").GetComponent<Text>();
        mStars = new List<GameObject>();
		mStars.Clear();
		GameObject lgo_container = CGameUtility.FindObject (gameObject, "Stars");
		lgo_container = CGameUtility.FindObjectChild (lgo_container, "Grid");
		for(int i=0; i < lgo_container.transform.childCount; i++){
			mStars.Add(lgo_container.transform.GetChild(i).gameObject);
		}
		GameObject sampleHeroV2 = CGameUtility.FindObject(this.gameObject,"SampleHeroV2");
		ImageIcon = CGameUtility.FindObject(sampleHeroV2,"Avatar").GetComponent<Image>();
        ImageElement = CGameUtility.FindObject(sampleHeroV2, "Element").GetComponent<Image>();
        Animation = sampleHeroV2.GetComponent<CUGUIAnimation>();   
		HeathClone = CGameUtility.FindObject(this.gameObject,"HeathClone").GetComponent<Slider>();
         Heath = CGameUtility.FindObject(this.gameObject,"Heath").GetComponent<Slider>();
         Fury = CGameUtility.FindObject(this.gameObject,"Fury").GetComponent<Slider>();
        FuryClone = CGameUtility.FindObject(this.gameObject, "FuryClone").GetComponent<Slider>();
        FXAvatar = CGameUtility.FindObject(this.gameObject, "FXAvatar");
        // animator
         anim=ImageIcon.GetComponent<Animator>();
		// A new material instance per button keeps the greyscale and tint tweens on this icon
		// only, not on a shared material.
		Material temp = new Material(Shader.Find("MOBA/2DGreyScale"));
		ImageIcon.material = temp;
		SetBWImage(false);
		// Infinite yoyo loop between the material colour and this tint, paused until health drops
		// below 40%.
		ImageIconTween = ImageIcon.material.DOColor(new Color(1f, 155f/255f, 155f/255f), 0.5f).SetLoops(-1, LoopType.Yoyo);
		ImageIconTween.Pause();
		OnButtonClick.AddListener(OnClick);
		OnButtonPress.AddListener(OnPress);
		OnButtonRelease.AddListener(OnRelease);
		FuryNormal = null;
		FuryFull = null;
		FuryNormal = CUGUIAssetManager.LoadAtlas_General("HUD_Fill_enegy");
		FuryFull = CUGUIAssetManager.LoadAtlas_General("HUD_Fill_enegy2");
		// Sliders start empty until SetButtonEntity pushes real values.
		HeathClone.value = 0.0f;
		Heath.value = 0.0f;
		Fury.value = 0.0f;
		FuryClone.value = 0.0f;
	}

	void OnDisable(){
		FuryNormal = null;
		FuryFull = null;
	}
	protected override void OnDestroy(){
		base.OnDestroy();
		// Kills running slider tweens so they do not keep animating components being destroyed.
		Fury.DOKill();
		FuryClone.DOKill();
		Heath.DOKill();
		HeathClone.DOKill();
		FuryNormal = null;
		FuryFull = null;
		_Reset ();
	}

	private void _Reset()
	{
		if (Character != null)
		{
			Character.OnHPChange -= OnCharacterHPChange;
			Character.OnFuryChange -= OnCharacterFuryChange;
			Character.OnFuryFull -= OnFuryFull;
			Character.OnFuryNotFull -= OnFuryNotFull;
			Character.OnKilled -= OnCharacterKilled;
			Character.OnIntoEndPiece -= OnIntoEndPiece;
			Character.OnIntoNewPiece -= OnIntoNewPiece;
			Character = null;
		}
	}

	void OnClick(PointerEventData arg0){
		Animation.GetComponent<Animator>().Play(Animation.OnClickAnimation);
	}

	void OnPress(PointerEventData arg0){
		Animation.GetComponent<Animator>().Play(Animation.OnPressAnimation);
	}

	void OnRelease(PointerEventData arg0){
		Animation.GetComponent<Animator>().Play(Animation.OnReleaseAnimation);
	}
	public void SetButtonEntity(CCharacter character)
	{
		// Drops the previous character's subscriptions first, so its events no longer drive this
		// button.
		_Reset();
		Character = character;
		isDie = false;
		Character.OnHPChange += OnCharacterHPChange;
		Character.OnFuryChange += OnCharacterFuryChange;
		Character.OnFuryFull += OnFuryFull;
		Character.OnFuryNotFull += OnFuryNotFull;
		Character.OnKilled += OnCharacterKilled;
		Character.OnIntoEndPiece += OnIntoEndPiece;
		Character.OnIntoNewPiece += OnIntoNewPiece;
        // Pushes current values once, because the events only fire on later changes.
        OnCharacterHPChange(character.GetHealth());
		OnCharacterFuryChange((ushort)character.GetFury());
		anim.Play("FXAvtarImage_Default");
		animQuality.Play("FXAvtarImage_Default");

		// If fury is already at its maximum, applies the full-fury visuals now, since no fury-full
		// event will arrive for the existing state.
		if (character.GetFury () >= character.GetCharacterData().GetFury()) {
			OnFuryFull(character.UDID);
		}
		SetQuality (JUserProfile.Instance.GetCharacter(character.Name).Quality);
		SetGrade (JUserProfile.Instance.GetCharacter(character.Name).Grade);
		SetStar (JUserProfile.Instance.GetCharacter(character.Name).Star);
	}
	private void OnIntoNewPiece()
	{
		// The effect reacts to pieces only while fury is full (slider exactly 1).
		if(Fury.value == 1){
			FXAvatar.SetActive(true);
			anim.Play("FXAvtarImage_Appear");
			animQuality.Play("FXAvtarImage_Appear");
		}
	}
	private void OnIntoEndPiece()
	{
		if(Fury.value == 1){
			FXAvatar.SetActive(false);
			anim.Play("FXAvtarImage_Disappear");
			animQuality.Play("FXAvtarImage_Disappear");
		}
	}

	private void OnFuryNotFull(ushort obj)
	{
		// Undoes OnFuryFull: normal fill sprite, clone hidden and its loop stopped, effect hidden.
		Fury.fillRect.GetComponent<Image>().sprite = FuryNormal;
		FuryClone.gameObject.SetActive(false);
		FuryClone.value = 0.0f;
		FuryClone.DOKill();
		anim.Play("FXAvtarImage_Disappear");
		animQuality.Play("FXAvtarImage_Disappear");
		FXAvatar.SetActive(false);
	}
	
	private void OnFuryFull(ushort obj)
	{
		Fury.DOKill();
		Fury.fillRect.GetComponent<Image>().sprite = FuryFull;
		Fury.value = 1.0f;
		FuryClone.gameObject.SetActive(true);
		FuryClone.value = 0.0f;
		// The clone sweeps from 0 to 1 over one second, repeating forever, until OnFuryNotFull
		// kills it.
		FuryClone.DOValue(1.0f, 1.0f).SetLoops(-1);
		FXAvatar.SetActive(true);
		anim.Play("FXAvtarImage_Appear");
		animQuality.Play("FXAvtarImage_Appear");
	}
	
	private void OnCharacterHPChange(int obj)
	{
		// Health as a 0–1 ratio of max HP; e.g. 300 of 1000 gives 0.3, which is below 0.4, so the
		// tint pulse starts.
		float value = (float) obj/Character.GetCharacterData().GetHP();
        if (value < 0.4)
        {
            if (!ImageIconTween.IsPlaying())
            {
                ImageIconTween.Play();
            }
        }
        else if(value >=0.4)
        {
            // Restart then Pause rewinds the pulse to its start colour and holds it there.
            ImageIconTween.Restart();
            ImageIconTween.Pause();
        }
		Heath.value = value;
		// HeathClone is the trailing bar: a heal snaps it up, while damage lets it ease down after
		// 0.5 s; e.g. clone 0.8, new value 0.5 means Heath shows 0.5 at once and the clone slides
		// to 0.5.
		if (value >= HeathClone.value) {
			HeathClone.value = value;
		}else{
			HeathClone.DOValue (value, 0.5f).SetDelay(0.5f);
		}
	}
	
	private void OnCharacterKilled(CEntity obj)
	{
		Character.OnHPChange -= OnCharacterHPChange;
		Character.OnFuryChange -= OnCharacterFuryChange;
		Character.OnFuryFull -= OnFuryFull;
		Character.OnFuryNotFull -= OnFuryNotFull;
		Character.OnKilled -= OnCharacterKilled;
		Character.OnIntoEndPiece -= OnIntoEndPiece;
		Character.OnIntoNewPiece -= OnIntoNewPiece;
		// isDie stops later fury updates from refilling the drained bar.
		isDie = true;
		SetBWImage(isDie);
		// Clears the full-fury visuals, then resets the tint pulse and drains fury to 0 over one
		// second.
		OnFuryNotFull(0);
		ImageIconTween.Restart();
		ImageIconTween.Pause();
		Fury.DOValue(0, 1f);
	}
	
	private void OnCharacterFuryChange(ushort obj)
	{
		currentFuryAmount = Character.GetFury() / Character.GetCharacterData().GetFury();
		if (!isDie) {
			// A fury drop animates over one second, while a rise snaps at once.
			if (currentFuryAmount < Fury.value) {
				Fury.DOValue (currentFuryAmount, 1.0f);
			} else {
				Fury.value = currentFuryAmount;
			}
		}
	}

    public void ChangeButtonImage(Sprite sprite)
    {
        ImageIcon.sprite = sprite;
    }
    public void ChangeButtonElement(Sprite sprite)
    {
        ImageElement.sprite = sprite;
    }

	/// <summary>
	/// Sets the image grey scale true=B&amp;W false=Regular.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void SetBWImage(bool value){
		if (value) {
			// Tweens the shader's _Control over one second; 0 gives greyscale and 1 gives the
			// normal colours.
			ImageIcon.material.DOFloat(0.0f,"_Control",1.0f);
		} else {
			ImageIcon.material.DOFloat(1.0f,"_Control",1.0f);
		}
	}

	private void SetGrade(int grade)
	{
		if (mGradeText != null)
		{
			mGradeText.text = "+"+ grade;
		}
	}
	private void SetQuality(int quality)
	{
		if (mQuality != null)
		{
			mQuality.sprite = CUGUIAssetManager.LoadQuality("UnitQuality_"+quality);
		}
	}
	/// <summary>
	/// Hides all seven star slots, then shows the first `star` of them.
	/// </summary>
	private void SetStar(int star)
	{
		for(int i =0; i < 7; i++){
			mStars[i].SetActive(false);
		}
		for(int i = 0; i < star; i++){
			mStars[i].SetActive(true);
		}
	}
}
