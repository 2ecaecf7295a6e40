/*
 * Shows or hides the GameObject of the assigned Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIButtonSpriteActive : MonoBehaviour
{
    public Image ActiveSprite;

    public void SetActive(bool value)
    {
        ActiveSprite.gameObject.SetActive(value);
    }
}
