/*
 * Drives particle effects and 2D sounds for a character or screen through single-argument calls.
 * Particles are picked by index from particleList, and string arguments pack fields with '|'. The
 * screen-checked variants act only when the named screen is the current UGUI base. PreUseParticle
 * and PreReturnParticle walk an object's whole hierarchy to start or stop emission. The three
 * AudioSource fields hold the latest clip of each kind so OnDestroy can stop them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAnimationEvent : MonoBehaviour {

	private AudioSource SFXHero;
	private AudioSource voiceHero;
	private AudioSource soundFXUI;

	public List<GameObject> particleList = new List<GameObject>();

	/// <summary>
	/// Indexes outside 0..Count-1 are ignored.
	/// </summary>
	public void PlayParticle (int arg){
		if(arg >=  0 && arg < particleList.Count){
			GameObject go = particleList[arg];
			PreUseParticle(go);
		}
	}

	/// <summary>
	/// arg is "index|screen". For example, "2|Lobby" activates particleList[2], without playing it,
	/// only while the current UGUI base is named Lobby.
	/// </summary>
	public void ActiveParticle (string arg)
	{
		string screen = arg.Split('|')[1];
        if (screen.Equals(CUGUIManager.Instance.GetCurrentUGUIBase().Name))
        {
            int i = int.Parse(arg.Split('|')[0]);
            if (i >= 0 && i < particleList.Count)
            {
                particleList[i].SetActive(true);
            }
        }
	}

	public void DeactiveParticle (int arg){
		particleList[arg].SetActive(false);
	}

	public void PlayParticleInsideScene(string arg)
    {
        string screen = arg.Split('|')[1];
        if (screen.Equals(CUGUIManager.Instance.GetCurrentUGUIBase().Name))
        {
            int i = int.Parse(arg.Split('|')[0]);
            if (i >= 0 && i < particleList.Count)
            {
                GameObject go = particleList[i];
                PreUseParticle(go);
            }
        }
	}

	public void StopParticle (int arg){
		GameObject go = particleList[arg];
		PreReturnParticle(go);

	}

	public void PreUseParticle(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		
		go.SetActive(true);
		ParticleSystem pS = go.GetComponent<ParticleSystem>();
		if(pS != null)
		{
			pS.GetComponent<Renderer>().enabled = true;
			pS.enableEmission = true;
			pS.Play();
		}
		for(int i = 0; i < go.transform.childCount; i++)
		{
			Transform child = go.transform.GetChild(i);
			child.gameObject.SetActive(true);
			ParticleSystem ppS = child.GetComponent<ParticleSystem>();
			if(ppS != null)
			{
				ppS.GetComponent<Renderer>().enabled = true;
				ppS.enableEmission = true;
				ppS.Play();
			}
			PreUseParticle(child.gameObject);
		}
	}

	/// <summary>
	/// Only turns emission off across the hierarchy, and objects stay active, so particles already
	/// emitted finish their lifetime.
	/// </summary>
	public void PreReturnParticle(GameObject go)
	{
		
		ParticleSystem pS = go.GetComponent<ParticleSystem>();
		if(pS != null)
		{
			pS.enableEmission = false;
		}
		for(int i = 0; i < go.transform.childCount; i++)
		{
			Transform child = go.transform.GetChild(i);
			ParticleSystem ppS = child.GetComponent<ParticleSystem>();
			if(ppS != null)
			{
				ppS.enableEmission = false;
			}
			PreReturnParticle(child.gameObject);
		}
	}

	/// <summary>
	/// arg is "folder|clip", and the clip loads from SFX_HERO_BASE_PATH plus the folder and a
	/// slash. The returned source replaces any earlier one held here.
	/// </summary>
	public void PlaySFXHero( string arg ){
		string[] splitString = arg.Split('|');
		SFXHero = CAudioManager.Instance.PlaySFX2D(CDataManager.SFX_HERO_BASE_PATH+splitString[0]+"/",splitString[1],false);
	}
	
	public void PlayVoiceHero( string arg ){
		string[] splitString = arg.Split('|');
		voiceHero = CAudioManager.Instance.PlayVoice2D(CDataManager.SFX_HERO_BASE_PATH+splitString[0]+"/",splitString[1],false);
	}
	
	public void PlaySoundFXUI( string arg ){
		soundFXUI =  CAudioManager.Instance.PlaySFX2D(CDataManager.SFX_UI_BASE_PATH, arg, false);
	}
	
	void OnDestroy(){
		if(SFXHero != null){
			SFXHero.Stop();
		}
		if(voiceHero != null){
			voiceHero.Stop();
		}
		if(soundFXUI != null){
			soundFXUI.Stop();
		}
	}
}
