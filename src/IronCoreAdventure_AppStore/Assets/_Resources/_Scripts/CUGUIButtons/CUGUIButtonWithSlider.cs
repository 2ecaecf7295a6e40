using UnityEngine;
using UnityEngine.UI;

public class CUGUIButtonWithSlider: CUGUIButton {

	public Image Image;
	public Slider Slider;
	
	private Image fillSlider;   //A special use case to change the slider fill color so we dont need a special sprite slider bar only for this.

	// Use this for initialization
	void Start () {
		// Replaces any Inspector-assigned Image and Slider with this object's Image and its Slider
		// child.
		Image = transform.GetComponent<Image>();
		Slider = transform.FindChild("Slider").GetComponent<Slider>();
		fillSlider = Slider.gameObject.transform.FindChild("Background/Fill").GetComponent<Image>();
	}
	
	public void ChangeButtonImage(Sprite sprite)
	{
		Image.sprite = sprite as Sprite;
	}
	
	// Update is called once per frame
	void Update () {
		// The fill turns cyan once the slider reaches 1 or more, and green below that.
		if(Slider.value >= 1)
			fillSlider.color = Color.cyan;
		else
			fillSlider.color = Color.green;
	}
}
