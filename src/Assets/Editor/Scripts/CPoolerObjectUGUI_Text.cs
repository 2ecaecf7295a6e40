/*
 * Shows a floating text popup placed over an entity or at a fixed screen position. Init reads
 * Value, Color, Size, TargetPosition and Entity, so the caller fills them in first. It parents the
 * object under a Pooler container chosen by scene and copies the text settings onto the child
 * Text. UpdatePoolerObject hides the text when isShowText is false; otherwise it follows Target
 * with the same widened viewport check as the health bars.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPoolerObjectUGUI_Text : CPoolerObjectUGUI
{
    #region Members
    public Transform Target;

    public Vector3 TargetPosition;
    public Text Text;
    public string Value;
    public Color Color;
    public int Size;
    public string Anim;
    public string Font;
    public Animator animator;
    public bool isShowText;
    Vector3 viewportPoint;
    #endregion
    #region OverrideMethod
    public override void Init()
    {
        base.Init();
        // Outside MainMenuScene the text goes under Canvas; in that scene it goes under
        // CanvasOnTop.
        if (CUGUIManager.Instance.GetCurrentUGUIScene().Name != "MainMenuScene")
        {
            GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").FindObject("Pooler").transform, false);
        }
        else
        {
            GetComponent<RectTransform>().SetParent(GameObject.Find("CanvasOnTop").FindObject("Pooler").transform, false);
        }
        
        // Without an entity, the text is placed once at TargetPosition instead of following a
        // dummy.
        if (Entity != null)
        {
            Target = Entity.UnityGameObject.GetComponent<CDummyMapping>().GetDummy(EDummyType.AboveParticle).transform;
        }
        else
        {
            transform.position = TargetPosition;
        }
        GameObject textGameObject = null;
        if (transform.FindChild("Text") != null)
        {
            textGameObject = transform.FindChild("Text").gameObject;
            if (textGameObject != null)
            {
                
                Text = textGameObject.GetComponent<Text>();
                Text.text = Value;
                Text.color = Color;
                Text.fontSize = Size;
            }
            
        }

        UpdatePoolerObject();
    }

    public override void UpdatePoolerObject()
    {
        // Checked before any positioning, so hidden text is not moved.
        if ( ! isShowText)
        {
            SetVisible(false);

            return;
        }
       
        // With no Target or no camera nothing more happens, so fixed-position text keeps where
        // Init placed it and its visibility is left unchanged.
        if (Target != null && camera != null)
        {
            transform.position = camera.WorldToScreenPoint(Target.position);
            viewportPoint = camera.WorldToViewportPoint(Target.position);
            if (viewportPoint.x < -0.1f || viewportPoint.x > 1.1f || viewportPoint.y < -0.1f || viewportPoint.y > 1.1f)
            {
                SetVisible(false);
            }
            else
            {
                SetVisible(true);
            }
        }

    }
    #endregion

    #region ExtendedMethod
    /// <summary>
    /// Has no effect until Init has found the Text component.
    /// </summary>
    public void LoadFont()
    {
        if (Text != null)
        {
            Text.font = CDlcUtility.GetTextFont(Font, ".asset");
        }
    }

    public void PlayAnim()
    {
        animator.Play(Anim);
    }

    public void SetVisible(bool active)
    {
        if (Text != null)
        {
            Text.gameObject.SetActive(active);
        }
        
    }

    /// <summary>
    /// Return this text to pooler
    /// </summary>
    public void ReturnText()
    {
        CPoolerManager.Instance.ReturnUGUI(this.gameObject);
    }
    #endregion
}
