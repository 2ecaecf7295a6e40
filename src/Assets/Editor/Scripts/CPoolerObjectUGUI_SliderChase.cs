/*
 * Shows a character's health as a pair of sliders that follow the character's health-bar dummy on
 * screen. Init binds the pooled object to Entity as a CCharacter, subscribes to its HP and kill
 * events and sets Slider to the current HP fraction. Each UpdatePoolerObject call moves the bar to
 * the dummy's screen point and, while it is on screen, lets SliderPre trail Slider after a 0.5
 * second pause, draining by Time.deltaTime per update. The kill event returns the object to the
 * pooler.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPoolerObjectUGUI_SliderChase : CPoolerObjectUGUI
{
    #region Members
    public Slider Slider;
    public Slider SliderPre;
    public GameObject Background;
    public Transform Target;
    public CCharacter Character;
    public Camera MyCamera;
    JCore.JTimer timer;
    bool isAnim;
    bool isTrigger;

    #endregion

    #region OverrideMethod
    public override void Init()
    {
        base.Init();
        GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").FindObject("Pooler").transform,false);
        // Unhooks the previous character of a reused pooled object before Character is replaced;
        // this is also where handlers from a killed character come off.
        if (Character != null)
        {
            Character.OnHPChange -= OnCharacterHPChange;
            Character.OnKilled -= OnCharacterKilled;
        }
        Character = (CCharacter)Entity;
        Target = Character.UnityGameObject.GetComponent<CDummyMapping>().GetDummy(EDummyType.HealthBar).transform;
        Slider = gameObject.GetComponent<Slider>();
        SliderPre = gameObject.FindObject("SliderChasePre").GetComponent<Slider>();
        Background = gameObject.FindObject("Background");
        Character.OnHPChange += OnCharacterHPChange;
        Character.OnKilled += OnCharacterKilled;
        SetTeam(Character.Team);
        MyCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        timer = new JCore.JTimer();
        // Both start at zero, so the first visible update snaps SliderPre up to the new health
        // instead of draining from a stale value.
        Slider.value = 0;SliderPre.value = 0;
        UpdatePoolerObject();
        OnCharacterHPChange(Character.GetHealth());
        
        
    }


    public override void UpdatePoolerObject()
    {
        if (Target != null)
        {
            if (Target.gameObject.activeInHierarchy)
            {
                if (MyCamera != null)
                {
                    transform.position = MyCamera.WorldToScreenPoint(Target.position);
                    Vector3 viewportPoint = MyCamera.WorldToViewportPoint(Target.position);
                    // The viewport is widened by 0.1 on each side, so a bar whose dummy is just
                    // off screen stays shown.
                    if (viewportPoint.x < -0.1f || viewportPoint.x > 1.1f || viewportPoint.y < -0.1f || viewportPoint.y > 1.1f)
                    {
                        SetVisible(false);
                    }
                    else
                    {
                        SetVisible(true);
                        AnimSliderChase();
                    }
                }
            }
            else
            {
                SetVisible(false);
            }
        }
        else
        {
            SetVisible(false);
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Works like the filled bar's chase. A drop in Slider starts a 0.5 second countdown once,
    /// after which SliderPre falls by Time.deltaTime per visible update. A rise snaps SliderPre up
    /// at once, and equal values reset both flags for the next drop.
    /// </summary>
    void AnimSliderChase()
    {
        timer.Update(Time.deltaTime);
        if (timer.IsJustDone())
        {
            isAnim = true;
        }

        if (Slider.value < SliderPre.value)
        {   
            if (isAnim)
            {
                SliderPre.value -= Time.deltaTime;
            }
            else
            {
                if (!isTrigger)
                {
                    timer.SetCountDown(0.5f);
                    isTrigger = true;
                }
            }
        }
        else
        {
            if (Slider.value > SliderPre.value)
            {
                SliderPre.value = Slider.value;
            }
            else
            {
                isAnim = false;
                isTrigger = false;
            }
        }
    }

    void OnCharacterHPChange(int characterHP)
    {
        int characterHPmax = (int)Character.GetCharacterData().GetHP();
        // Both operands are floats, so 250 HP of 500 gives 0.5 rather than an integer result.
        Slider.value = (float)characterHP / (float)characterHPmax;
        
    }

    /// <summary>
    /// The handlers stay attached here; the next Init removes them through its Character check.
    /// </summary>
    void OnCharacterKilled(CEntity entity)
    {
        CPoolerManager.Instance.ReturnUGUI(gameObject);
    }

    #endregion

    #region ExtendedMethods
    /// <summary>
    /// Set the visibility of the chaser
    /// </summary>
    /// <param name="active"></param>
    public void SetVisible(bool active)
    {
        Background.SetActive(active);
    }

    /// <summary>
    /// Set Team's MOBA.ETeam
    /// </summary>
    /// <param name="team"></param>
    public void SetTeam(MOBA.ETeam team)
    {
       // The fill is tinted by whether the team equals the first owner hero's team; with no owner
       // heroes, the else tint is used.
       if (CEntityManager.Instance.OwnerHeroes.Count > 0 && CEntityManager.Instance.OwnerHeroes[0].Team == team)
        {
            Slider.gameObject.transform.FindChild("Background/Fill").GetComponent<Image>().color = new Color(0.5764706f, 0.8f, 0.18431373f);
        }
        else
        {
            Slider.gameObject.transform.FindChild("Background/Fill").GetComponent<Image>().color = new Color(0.9647059f, 0.30980393f, 0.24705882f);
        }

    }
    #endregion
}
