/*
 * Swaps the sprite of the Image on this same GameObject between ActiveSprite and NormalSprite,
 * following the flag passed to SetActive.
 */
using UnityEngine;
using UnityEngine.UI;


public class CUGUIButtonSpriteSwitcher: MonoBehaviour {

	public Sprite NormalSprite;
	public Sprite ActiveSprite;


	public void SetActive(bool value)
	{
		var image = gameObject.GetComponent<Image>();
		if(value)
		{
			image.sprite = ActiveSprite;
		}
		else
		{
			image.sprite = NormalSprite;
		}
	}
	
	
}
