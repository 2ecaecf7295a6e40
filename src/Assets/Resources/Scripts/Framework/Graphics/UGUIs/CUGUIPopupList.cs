/*
 * Positions a popup panel once, when the component starts, offset by the button's height. Top
 * anchors and pivots the panel at the bottom centre of its parent and shifts it up by that height;
 * Bottom anchors at the top centre and shifts it down.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIPopupList : MonoBehaviour
{
    public enum PopupPosition
    {
        Top,
        Bottom
    }

    public RectTransform Panel;
    public CUGUIButton Button;
    public PopupPosition Position;

    void Start()
    {
        switch (Position)
        {
            case PopupPosition.Top:
                Panel.anchorMin = new Vector2(0.5f, 0f);
                Panel.anchorMax = new Vector2(0.5f, 0f);
                Panel.pivot = new Vector2(0.5f, 0f);

                Panel.anchoredPosition = new Vector2(0f, Button.GetComponent<RectTransform>().sizeDelta.y);
                break;
            case PopupPosition.Bottom:
                Panel.anchorMin = new Vector2(0.5f, 1f);
                Panel.anchorMax = new Vector2(0.5f, 1f);
                Panel.pivot = new Vector2(0.5f, 1f);

                Panel.anchoredPosition = new Vector2(0f, -Button.GetComponent<RectTransform>().sizeDelta.y);
                break;
        }
    }
}
