/*
 * Draws a character's health bar that follows the character's health-bar dummy on screen, with up
 * to four status icons beside it. Init binds the pooled object to Entity as a CCharacter,
 * subscribes to its HP and kill events and sets Fill_3 to the current HP fraction. Each
 * UpdatePoolerObject call then moves the bar to the dummy's screen point and, while the bar is on
 * screen, runs a chase in which Fill_2 trails Fill_3 after a short delay. Fill_1 pulses through a
 * looping fade tween at low health. The bar unsubscribes and goes back to the pooler when HP
 * reaches zero or the character is killed.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
public class CPoolerObjectUGUI_FilledChase : CPoolerObjectUGUI
{
    #region Members
    /// <summary>
    /// Background and Grid are the two objects whose active state SetVisible switches, so together
    /// they decide whether the bar is seen.
    /// </summary>
    public Image Background;
    public Image Fill_1;
    /// <summary>
    /// Trailing fill that lags behind Fill_3 after damage, showing how much health was just lost.
    /// </summary>
    public Image Fill_2;
    /// <summary>
    /// Holds the current HP as a fraction of max HP, set by OnCharacterHPChange.
    /// </summary>
    public Image Fill_3;
    public GameObject Grid;
    /// <summary>
    /// CheckStatusIcon and the Remove methods index slots 0 to 3 here, so the list needs at least
    /// four entries.
    /// </summary>
    public List<Image> Icons;
    public Transform Target;
    public CCharacter Character;
    public Camera MyCamera;
    /// <summary>
    /// Counts down the 0.5 second pause before Fill_2 starts draining.
    /// </summary>
    JCore.JTimer timer;
    /// <summary>
    /// Set once the pause has run out; while it is set, Fill_2 drains on each visible update.
    /// </summary>
    bool isAnim;
    /// <summary>
    /// Set when the pause starts for the current drop, so the countdown is not restarted on every
    /// update.
    /// </summary>
    bool isTrigger;
     List<StatusIcon> statusIcon;
     Tweener Fill_1_Tween;
    #endregion

    #region Classes
    /// <summary>
    /// One entry per distinct status sprite; count tracks how many times it has been added and not
    /// yet removed.
    /// </summary>
    public class StatusIcon
    {
        public Sprite icon;
        public int count;
        public byte enumID;
    }
    #endregion

    #region OverrideMethod
    /// <summary>
    /// Order matters here. The image references must be found before SetTeam and
    /// OnCharacterHPChange touch Fill_3. UnsubscribeCharacter must run while Character still points
    /// at the previous owner, so a reused pooled object drops that character's handlers before
    /// binding to the new Entity.
    /// </summary>
    public override void Init()
    {
        base.Init();
        Background = transform.FindChild("Background").GetComponent<Image>();
        Fill_1 = Background.transform.FindChild("Fill_1").GetComponent<Image>();
        Fill_2 = Background.transform.FindChild("Fill_2").GetComponent<Image>();
        Fill_3 = Background.transform.FindChild("Fill_3").GetComponent<Image>();
        Grid = transform.FindChild("Grid").gameObject;
        // Passing false keeps the element's local layout instead of preserving its world position
        // under the Pooler parent.
        GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").FindObject("Pooler").transform, false);
        UnsubscribeCharacter();
        Character = (CCharacter)Entity;
        Target = Character.UnityGameObject.GetComponent<CDummyMapping>().GetDummy(EDummyType.HealthBar).transform;
        Character.OnHPChange += OnCharacterHPChange;
        Character.OnKilled += OnCharacterKilled;
        SetTeam(Character.Team);
        MyCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        timer = new JCore.JTimer();
        UpdatePoolerObject();
        // Fades Fill_1's alpha to 1 over one second and loops back and forth forever; it is paused
        // at once so it only plays when OnCharacterHPChange finds low health.
        Fill_1_Tween = Fill_1.DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);
        Fill_1_Tween.Pause();
        // Starting both at zero lets the first visible update snap Fill_2 up to Fill_3 instead of
        // draining down from a stale value.
        Fill_2.fillAmount = 0; Fill_3.fillAmount = 0;
        // Applies the current health straight away; if it is already zero or less, this returns
        // the object to the pooler during Init.
        OnCharacterHPChange(Character.GetHealth());
        // The list survives pool reuse; clearing it drops the entries left from the previous
        // character.
        if (statusIcon== null)
        {
            statusIcon= new List<StatusIcon>();
        }
        else
        {
            statusIcon.Clear();
        }
  

    }


    /// <summary>
    /// Positions the bar at the target dummy's screen point. It hides the bar when the target is
    /// missing, inactive or outside the viewport widened by 0.1 on each side: a viewport x of 1.05
    /// stays visible while 1.2 hides it. With no camera, visibility is left as it was.
    /// </summary>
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
                    if (viewportPoint.x < -0.1f || viewportPoint.x > 1.1f || viewportPoint.y < -0.1f || viewportPoint.y > 1.1f)
                    {
                        SetVisible(false);
                    }
                    else
                    {
                        SetVisible(true);
                        // The chase only advances here, so its timer and drain pause while the bar
                        // is hidden.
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
    /// Makes Fill_2 follow Fill_3. Example: Fill_2 is 0.8 and damage sets Fill_3 to 0.5. The first
    /// call starts a 0.5 second countdown; once the timer reports done, Fill_2 loses Time.deltaTime
    /// per call, so the 0.3 gap closes in about 0.3 seconds of visible frames. Any overshoot below
    /// Fill_3 is snapped back by the else branch, and equal values reset both flags.
    /// </summary>
    void AnimSliderChase()
    {
        timer.Update(Time.deltaTime);
        if (timer.IsJustDone())
        {
            isAnim = true;
        }

        if (Fill_3.fillAmount < Fill_2.fillAmount)
        {
            if (isAnim)
            {
                Fill_2.fillAmount -= Time.deltaTime;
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
            if (Fill_3.fillAmount > Fill_2.fillAmount)
            {
                // Healing shows at once, and a drain that overshot is pulled back up to Fill_3
                // here.
                Fill_2.fillAmount = Fill_3.fillAmount;
            }
            else
            {
                // Clearing both flags gives the next drop a fresh 0.5 second pause.
                isAnim = false;
                isTrigger = false;
            }
        }
    }

    /// <summary>
    /// Converts HP to a fill fraction; for example, 300 of a max of 1000 gives 0.3. The float cast
    /// keeps the division from truncating to zero.
    /// </summary>
    void OnCharacterHPChange(int characterHP)
    {
        int characterHPmax = (int)Character.GetCharacterData().GetHP();
        Fill_3.fillAmount = (float)characterHP / characterHPmax;
        // Stays Neutral when there are no owner heroes; otherwise it is the first owner hero's
        // team, which is compared below with the character's team.
        MOBA.ETeam otherTeam=MOBA.ETeam.Neutral;
        if (CEntityManager.Instance.OwnerHeroes.Count>0)
        {
             otherTeam = CEntityManager.Instance.OwnerHeroes[0].Team;
        }
        // For a matching character, health below 0.4 starts the pulse if it is not already
        // running. At 0.4 or above, the tween is rewound and held at its start.
        if (Character.Name.Contains("h") && otherTeam== Character.GetTeam())
        {
            if (Fill_3.fillAmount<0.4f)
            {
                 if (!Fill_1_Tween.IsPlaying())
                {  
                    Fill_1_Tween.Play(); 
                }
            }else if (Fill_3.fillAmount>=0.4f)
            {
                Fill_1_Tween.Restart();
                Fill_1_Tween.Pause();
            }
           
        }
        // Zero or less ends this bar's use: the handlers come off before the object goes back to
        // the pooler.
        if (characterHP <= 0)
        {
          UnsubscribeCharacter();
          CPoolerManager.Instance.ReturnUGUI(this.gameObject);
        }
    }

    void OnCharacterKilled(CEntity entity)
    {
        UnsubscribeCharacter();
        CPoolerManager.Instance.ReturnUGUI(gameObject);
    }

    /// <summary>
    /// Does nothing when Character is null, as on the first Init of a new object.
    /// </summary>
    void UnsubscribeCharacter()
    {
        if (Character != null)
        {
            Character.OnHPChange -= OnCharacterHPChange;
            Character.OnKilled -= OnCharacterKilled;
        }
    }

    #endregion

    #region ExtendedMethods
    /// <summary>
    /// Set the visibility of the chaser
    /// </summary>
    /// <param name="active"></param>
    public void SetVisible(bool active)
    {
        Background.gameObject.SetActive(active);
        Grid.gameObject.SetActive(active);
    }

    /// <summary>
    /// Set Team's MOBA.ETeam
    /// </summary>
    /// <param name="team"></param>
    public void SetTeam(MOBA.ETeam team)
    {
        // Falls back to TeamA when there is no MultiMatchInfo. The fill sprite depends only on
        // whether the character's team equals that team.
        MOBA.ETeam myTeam = MOBA.ETeam.TeamA;
        if (CDataManager.Instance.MultiMatchInfo != null)
        {
            myTeam = CDataManager.Instance.MultiMatchInfo.OpponentInfo.MyTeam;
        }
        if (myTeam == team)
        {
            Fill_3.sprite = CUGUIAssetManager.LoadAtlas_General("HUD_Fill_heartb");
        }
        else
        {
            Fill_3.sprite = CUGUIAssetManager.LoadAtlas_General("HUD_Fill_heartRb");
        }
    }
    /// <summary>
    /// Matches existing entries by sprite name, so adding the same sprite again raises count
    /// instead of adding an entry; enumID is kept only from the first add.
    /// </summary>
    public void AddStatusIcon(Sprite _icon, byte enumID = 0)
    {

        for (int i = 0; i < statusIcon.Count; i++)
        {
            if (statusIcon[i].icon.name.Equals(_icon.name))
            {
                statusIcon[i].count++;
                CheckStatusIcon();
                return;
            }
        }
        StatusIcon newStatusIcon = new StatusIcon();
        newStatusIcon.icon = _icon;
        newStatusIcon.count = 1;
        newStatusIcon.enumID = enumID;
        statusIcon.Add(newStatusIcon);
        CheckStatusIcon();
    }
    /// <summary>
    /// Matches by sprite reference, unlike AddStatusIcon's name match. Each matching entry loses
    /// one count; at zero, its slot is hidden if it is among the first four and the entry is
    /// removed. The slots are then laid out again.
    /// </summary>
    public void RemoveStatusIcon(Sprite _icon)
    {
        for (int i = 0; i < statusIcon.Count; i++)
        {
            if (statusIcon[i].icon == _icon)
            {
                statusIcon[i].count--;
                if (statusIcon[i].count <= 0)
                {
                    if (i < 4)
                        Icons[i].gameObject.SetActive(false);
                    statusIcon.Remove(statusIcon[i]);
                }
            }
        }
        CheckStatusIcon();
    }
    /// <summary>
    /// Same as the sprite overload, but matches on the enumID stored when the entry was first
    /// added.
    /// </summary>
    public void RemoveStatusIcon(byte iconID)
    {
        for (int i = 0; i < statusIcon.Count; i++)
        {
            if (statusIcon[i].enumID == iconID)
            {
                statusIcon[i].count--;
                if (statusIcon[i].count <= 0)
                {
                    if (i < 4)
                        Icons[i].gameObject.SetActive(false);
                    statusIcon.Remove(statusIcon[i]);
                }
            }
        }
        CheckStatusIcon();
    }
    /// <summary>
    /// Clamps the count to four, hides all four slots, then shows slots 0 to n-1 with the first n
    /// entries' sprites. For example, with six entries, entries 0 to 3 are shown and entries 4 and
    /// 5 wait until earlier ones are removed. A null or empty list returns before touching the
    /// slots, so hiding then relies on the Remove methods.
    /// </summary>
    public void CheckStatusIcon()
    {
        if (statusIcon == null)
            return;
        int statusIcon_count = statusIcon.Count;
        if (statusIcon_count == 0)
            return;
        if (statusIcon_count > 4)
            statusIcon_count = 4;
        int objnull = 4 - statusIcon_count;
        for (int i = 0; i < 4; i++)
        {
            if (Icons[i].gameObject.activeSelf)
                Icons[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < statusIcon_count; i++)
        {
            StatusIcon icon = statusIcon[i];
            if (!Icons[i].gameObject.activeSelf)
                Icons[i].gameObject.SetActive(true);
            Icons[i].sprite = statusIcon[i].icon;
        }

    }
    #endregion
}
