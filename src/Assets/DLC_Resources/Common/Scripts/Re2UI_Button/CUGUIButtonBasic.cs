/*
 * A basic button that swaps its sprite and sets its label text on both the normal and the
 * disabled-state child.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIButtonBasic : CUGUIButton
{
	public Image Image;

	public GameObject DisableState;

    public void ChangeButtonImage(Sprite sprite)
    {
		if( this.Image == null )
			this.Image = transform.GetComponent<Image>();
		this.Image.sprite = sprite;
	}

	public Sprite GetImageSprite()
	{
		return this.Image.sprite;
	}

	 public void SetText(string text)
	 {
		// The label is taken to be the Text on the first child, both on this button and on
		// DisableState.
		this.transform.GetChild(0).GetComponent<Text>().text = text;
		if (this.DisableState != null)
		{
			this.DisableState.transform.GetChild(0).GetComponent<Text>().text = text;
		}
	 }
}
