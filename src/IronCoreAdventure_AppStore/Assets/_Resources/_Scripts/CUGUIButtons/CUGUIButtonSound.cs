/*
 * Plays a click sound when the pointer goes down, not on release. It sends the shared "SfxClick"
 * event with this button's clip name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CUGUIButtonSound : MonoBehaviour, IPointerDownHandler
{
    public static string CLICK_AUDIO_EVENT = "SfxClick";

    public string OnClickSFX = "sfx_button_click";

    public void OnPointerDown(PointerEventData eventData)
    {
        CAudioManager.Instance.InvokeAudioEvent(CLICK_AUDIO_EVENT, OnClickSFX);
    }
}
