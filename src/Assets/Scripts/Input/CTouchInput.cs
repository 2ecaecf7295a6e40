/*
 * Turns pointer input into orders for the player's heroes and into the indicators that go with
 * them. Each frame Update reads the mouse button and raycasts the pointer onto the ground and onto
 * own-team units. During a drag it reshapes and snaps that point. It then advances a small state
 * machine that selects an owner hero, follows the drag and, on release, sends a move or attack
 * command through the input controller. UpdateMainLogic then shows or hides pooled particle rings,
 * a directional line and circle, a move marker and enemy highlights from the shared state fields.
 * While the match is not playing or control is disabled, everything resets to idle and the
 * indicators are returned to the pool.
 */
using JCore;
using MOBA;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All touch state lives in fields that the per-frame steps read and write in a fixed order, so one
/// step's output, such as m_vVisualTouchPos, is the next step's input within the same frame.
/// </summary>
public class CTouchInput
{
    /// <summary>
    /// Selection state advanced by ProcessLogicalState. IDLE becomes SELECT_OWNER_MC on a press
    /// over an own hero, and that becomes DRAG_OWNER_MC on movement. A release ends in one of the
    /// last four states, each of which lasts one frame before returning to IDLE.
    /// </summary>
    public enum ELogicState : byte
    {
        IDLE = 0,
        SELECT_OWNER_MC,
        SELECT_ALLY,
        DRAG_OWNER_MC,
        SELECT_OWNER_MC_MOVE,
        SELECT_OWNER_MC_ATTACK,
        CANCEL_SELECT,
    }

    /// <summary>
    /// Button phase set by UpdateMouseState. It keeps its value on frames with no button event, and
    /// ProcessLogicalState resets it to IDLE when a selection finishes.
    /// </summary>
    public enum EMouseState : byte
    {
        IDLE = 0,
        MOUSE_DOWN,
        MOVE,
        MOUSE_UP
    }

    //constant
    #region Constant
    const float X_FACTOR = 0.5f;
    const float Y_FACTOR = 1f;
    const float PERCENTAGE = 0.0f;
    /// <summary>
    /// Radius around another character inside which the dragged point counts as touching it;
    /// FindLogicTouchPos pushes the point back out to this distance.
    /// </summary>
    const float COLLISION_RANGE = 50.0f;
    /// <summary>
    /// Ready, main, enemy and forecast rings are sized at body radius times this value.
    /// </summary>
    const float CIRCLE_SCALE_FACTOR = 4.5f;
    /// <summary>
    /// An enemy is snapped when the new point is at most this fraction of the previous point's
    /// distance to it.
    /// </summary>
    const float SNAP_DISTANCE_FACTOR = 0.7f;
    /// <summary>
    /// Fraction of a body radius at which line endpoints sit away from character centres; also used
    /// in the overlap tests that hide the line.
    /// </summary>
    const float DIRECIONAL_LINE_POS_FACTOR = 0.25f;
    /// <summary>
    /// Particle start size for the move marker and the directional circle.
    /// </summary>
    const float DEFAULT_INDICATOR_SIZE = 100.0f;
    /// <summary>
    /// Seconds the directional circle takes to slide onto a snapped target.
    /// </summary>
    const float TRANSITION_TIME = 0.2f;
    #endregion

    //Dictionary instance
    private Dictionary<CEntity, GameObject> m_tempDic = new Dictionary<CEntity, GameObject>();
    /// <summary>
    /// Ready ring per owner hero, added and removed together with the matching entry in
    /// m_pColorCharIndicatorDic.
    /// </summary>
    private Dictionary<CEntity, GameObject> m_pCharIndicatorVisualDic = new Dictionary<CEntity, GameObject>();
    /// <summary>
    /// Original start color of each ready ring's circle child, restored on the ring before it goes
    /// back to the pool.
    /// </summary>
    private Dictionary<CEntity, Color> m_pColorCharIndicatorDic = new Dictionary<CEntity, Color>();
    /// <summary>
    /// Move marker per hero, keyed by the hero that was ordered to move so ProcessHideMarker can
    /// remove it when that hero arrives.
    /// </summary>
    private Dictionary<CEntity, GameObject> m_pMarkerVisualDic = new Dictionary<CEntity, GameObject>();

    //new visualization indicator instance
    private GameObject m_pMainCharIndicatorVisualObj;
    private GameObject m_pEnemyCharIndicatorVisualObj;
    private GameObject m_pFadeEnemyCharIndicatorVisualObj;
    private GameObject m_pForecastAttackEnemyIndicatorVisualObj;
    private GameObject m_pDirectionalCircleVisualObj;
    private GameObject m_pNotAllowedPosVisualObj;
    private GameObject m_pPinPointVisualObj;
    /// <summary>
    /// Pooled line from m_pStartTrans to m_pEndTrans. It is null whenever no line is shown, which
    /// is what ShowDirectionalLineVisualization checks.
    /// </summary>
    private CCustomLineRenderer m_pDirectionalLineVisualObj;
    /// <summary>
    /// Touch-to-hero distance from the previous FadeReadyCharVisualization call, used to tell a
    /// growing drag from a shrinking one.
    /// </summary>
    private float m_fLastDistance;
    private float m_fRatio;
    /// <summary>
    /// Circle color captured when the directional circle is shown; it is restored after fading.
    /// </summary>
    private Color m_pDefaultDirectionalCircleColor = new Color();
    private Color m_pDefaultNotAllowedPosColor = new Color();
    private Color m_pDefaultEnemyCharCircleColor = new Color();
    /// <summary>
    /// Ground collider from the last map raycast. The downward check in
    /// SnapDirectionalCirclePosition uses its height, and Update clears it while input is off.
    /// </summary>
    private Collider m_pMainMapCollider = new Collider();

    //Lists
    private List<CCharacter> m_pCharEntityList = new List<CCharacter>();
    /// <summary>
    /// Filled by the radar query in SearchForNearestCharacter.
    /// </summary>
    private List<CEntity> m_pNearbyTargetList = new List<CEntity>();
    /// <summary>
    /// Path nodes from the main hero to the touch point. The list is handed to the line renderer
    /// when the line is created and is cleared outside a drag.
    /// </summary>
    private List<Vector3> m_pNodePosList = new List<Vector3>();
    /// <summary>
    /// Character types passed to the radar query; filled in the constructor.
    /// </summary>
    private List<ECharacterType> m_pEntityTypes = new List<ECharacterType>();

    //state
    private EMouseState m_MouseState;
    private ELogicState m_eLogicState;

    //parent game obj
    private GameObject m_pVisualTouchControl = new GameObject();
    private GameObject m_pDirectionalCircleObj = new GameObject();
    private GameObject m_pMarkerObj = new GameObject();
    private GameObject m_pEndTrans = new GameObject();
    private GameObject m_pStartTrans = new GameObject();

    //Reference
    private CInputController m_pInputController;
    private CRadaComponent m_pRadarComponent;
    private RaycastHit hit;

    //Temp
    private Vector3 m_tempVector = new Vector3(999, 999, 999);
    /// <summary>
    /// Parking position for the helper objects until the update steps first move them.
    /// </summary>
    private Vector3 m_pDumpVector = new Vector3(-999.000f, -999.000f, -999.000f);
    /// <summary>
    /// Touch point after correction and snapping. Commands and snapping are computed from it.
    /// </summary>
    private Vector3 m_vLogicTouchPos = Vector3.zero;
    /// <summary>
    /// Ground point under the pointer. CorrectTouchPosition and SnapDirectionalCirclePosition
    /// reshape it each frame before it is copied into m_vLogicTouchPos.
    /// </summary>
    private Vector3 m_vVisualTouchPos = Vector3.zero;
    /// <summary>
    /// Start of the marker slide: the visual point on the release frame, before node snapping.
    /// </summary>
    private Vector3 m_vLastVisualTouchPos = Vector3.zero;
    /// <summary>
    /// Goal of the marker slide: the path node closest to the logic point on release.
    /// </summary>
    private Vector3 m_vNewVisualTouchPos = Vector3.zero;
    /// <summary>
    /// Logic point of the previous frame. It is the reference for the approach test in
    /// AutoSnapEnemy.
    /// </summary>
    private Vector3 m_vPreviousTouchPos = Vector3.zero;
    /// <summary>
    /// Point where the press began; coming back to within tolerance of it turns a drag back into a
    /// select.
    /// </summary>
    private Vector3 m_vStartPos = Vector3.zero;
    private Vector3 m_vDragPos = Vector3.zero;
    /// <summary>
    /// Where the directional circle started sliding toward m_pAnimatedEntity.
    /// </summary>
    private Vector3 m_vAnimatedPos = Vector3.zero;
    /// <summary>
    /// Pointer position clamped to the screen, checked against a 20 pixel border on release.
    /// </summary>
    private Vector3 m_vMousePos = Vector3.zero;
    /// <summary>
    /// Point from which the circle and line retract toward the hero after a release near the screen
    /// edge.
    /// </summary>
    private Vector3 m_vOutOfScreenPos = Vector3.zero;

    //Entity
    private CEntity m_pTouchEntity;
    private CEntity m_pAutoSnappedEntity;
    /// <summary>
    /// Hero picked on press. It is kept after the selection ends, so the hide steps can still
    /// restore its shader.
    /// </summary>
    private CEntity m_pMainCharEntity;
    /// <summary>
    /// Enemy currently highlighted; cleared by HideEnemyCharVisualization.
    /// </summary>
    private CEntity m_pEnemyTargetEntity;
    /// <summary>
    /// Target shown with the forecast ring. It is cleared when that ring is hidden, so a later show
    /// for the same entity creates the ring again.
    /// </summary>
    private CEntity m_pForecastAttackEnemyEntity;
    /// <summary>
    /// Target the directional circle slides toward while m_IsAnimatedDirectionalCircle is set.
    /// </summary>
    private CEntity m_pAnimatedEntity;

    //dbug
    private GameObject m_pDebugTouch;
    private GameObject m_pDebugmovingCircleStartingPos;
    private GameObject m_pDebugmovingCircleEndingPos;
    private GameObject m_pDebugcurrentCirclePos;
    private GameObject m_pDebugInputControlObj;

    //boolean
    bool m_DoShow = true;
    /// <summary>
    /// Set once the main hero has received a move order, so that its next NormalAttack state hides
    /// the forecast ring a single time.
    /// </summary>
    private bool m_IsNPCDisabledOnce;
    /// <summary>
    /// Set on a drag frame when the point snapped onto an enemy.
    /// </summary>
    private bool m_IsAutoSnapping;
    /// <summary>
    /// Set on a drag frame when the point came within COLLISION_RANGE of any other living
    /// character.
    /// </summary>
    private bool m_IsColliding;
    private bool m_IsAnimatedDirectionalCircle;
    /// <summary>
    /// Set when a drag is released near the screen edge. It switches the line and circle updates to
    /// their out-of-screen variants until the circle has retracted to the hero.
    /// </summary>
    private bool m_IsTouchPosOutOfScreen = false;

    //timer
    private float m_fTransitionTimer;

    //string
    string m_LineColor = string.Empty;

    /// <summary>
    /// Hero picked by the latest selection; it is not cleared when the selection ends.
    /// </summary>
    public CEntity MainSelectedCharEntity
    {
        get
        {
            return m_pMainCharEntity;
        }
    }

    public CInputController InpuController
    {
        get
        {
            return m_pInputController;
        }
    }

    /// <summary>
    /// Keeps the controller, sets the radar query types, takes the owner hero list and builds the
    /// helper hierarchy under VisualTouchControl.
    /// </summary>
    public CTouchInput(CInputController gameController)
    {
        m_pInputController = gameController;

        m_pEntityTypes.Add(ECharacterType.Hero);
        m_pEntityTypes.Add(ECharacterType.Dragon);
        m_pEntityTypes.Add(ECharacterType.Turret);
        m_pEntityTypes.Add(ECharacterType.Creep);

        m_pCharEntityList = CEntityManager.Instance.OwnerHeroes;

        m_pVisualTouchControl.name = "VisualTouchControl";

        // Helpers start parked at m_pDumpVector until the update steps first move them.
        m_pDirectionalCircleObj.transform.position = m_pDumpVector;
        m_pMarkerObj.transform.position = m_pDumpVector;
        m_pEndTrans.transform.position = m_pDumpVector;
        m_pStartTrans.transform.position = m_pDumpVector;

        m_pDirectionalCircleObj.name = "DirectionalCircle";
        m_pDirectionalCircleObj.transform.parent = m_pVisualTouchControl.transform;
        m_pMarkerObj.name = "Marker";
        m_pMarkerObj.transform.parent = m_pVisualTouchControl.transform;
        m_pEndTrans.name = "EndTrans";
        m_pEndTrans.transform.parent = m_pVisualTouchControl.transform;
        m_pStartTrans.name = "StartTrans";
        m_pStartTrans.transform.parent = m_pVisualTouchControl.transform;
    }

    /// <summary>
    /// Runs the input steps in order: raw pointer raycasts, reshaping near the main hero, keeping
    /// the point on the map, then enemy and ally snapping. The snapping works on the logic point
    /// that SnapDirectionalCirclePosition has just written. The whole step is skipped while the
    /// tutorial skill cast is active.
    /// </summary>
    void UpdateInput()
    {
        if (m_pInputController.IsTutorialCastSkill())
            return;

        ProcessTouchInput();
        CorrectTouchPosition();
        SnapDirectionalCirclePosition();

        ProcessAutoSnapTarget();
    }

    void ProcessTouchInput()
    {
        // Clamping keeps the ray inside the screen even when the pointer leaves the window.
        Vector3 pos = Input.mousePosition;
        pos.x = Mathf.Clamp(pos.x, 0.0f, Screen.width);
        pos.y = Mathf.Clamp(pos.y, 0.0f, Screen.height);
        m_vMousePos = pos;
        Ray cameraRay = Camera.main.ScreenPointToRay(pos);
    
        const float kfRayDistance = 9999.0f;

        // Cleared every frame, so a unit stays touched only while the pointer is over it.
        m_pTouchEntity = null;

        // A ground hit on layer mask 256 gives the visual point, flattened to y = 0.
        // m_vPreviousTouchPos takes last frame's logic point only on frames where a ray hits.
        if (Physics.Raycast(cameraRay, out hit, kfRayDistance, 256))
        {
            m_vPreviousTouchPos = m_vLogicTouchPos;
            m_vVisualTouchPos = hit.point;
            m_vVisualTouchPos.y = 0;
        }

        // Unit hits on mask 512. While a hero is selected or dragged the search below is skipped,
        // so m_pTouchEntity stays null until auto-snap sets it. When several living own-team units
        // are hit, the last one in the array wins.
        RaycastHit[] hits = Physics.RaycastAll(cameraRay, kfRayDistance, 512);

        if (m_eLogicState != ELogicState.SELECT_OWNER_MC && m_eLogicState != ELogicState.DRAG_OWNER_MC)
        {
            for (int i = 0; i < hits.Length; ++i)
            {
                hit = hits[i];

                CEntity tempEntity = hit.transform.gameObject.GetComponent<JUnityControllerInterface>().GetEntity();
                if (null != tempEntity && tempEntity.GetTeam() == m_pInputController.GetTeam() && tempEntity.IsAlive())
                {
                    m_pTouchEntity = tempEntity;
                }
            }
        }

        // A hit on mask 1024 overrides the mask 256 point and also records the collider whose
        // height SnapDirectionalCirclePosition measures from.
        if (Physics.Raycast(cameraRay, out hit, kfRayDistance, 1024))
        {
            m_pMainMapCollider = hit.collider;
            m_vPreviousTouchPos = m_vLogicTouchPos;
            m_vVisualTouchPos = hit.point;
            m_vVisualTouchPos.y = 0;
        }

        //update start and end pos on Input gestures
        if (m_pDirectionalLineVisualObj)
        {
            if (m_eLogicState == ELogicState.SELECT_OWNER_MC || m_eLogicState == ELogicState.DRAG_OWNER_MC)
            {
                m_pDirectionalLineVisualObj.endPosition = m_vVisualTouchPos;
            }
        }
    }

    /// <summary>
    /// While a hero is selected or dragged, reshapes the point near it by the hero's body radius r.
    /// Inside 0.5r the point sticks to the hero. Between 0.5r and r its distance is remapped
    /// quadratically from 0 up to r. Beyond r it is unchanged. Example with r = 40 and the hero at
    /// ground height: a point 30 away gives offset2 10, temp 0.5 and temp2 0.25, so it lands 10
    /// from the hero. At 40 it stays at 40, so the remap meets the unchanged zone without a jump.
    /// </summary>
    void CorrectTouchPosition()
    {
        if (m_eLogicState == ELogicState.SELECT_OWNER_MC || m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (IsEntityAvailable(m_pMainCharEntity))
            {
                CCharacter mainCharEntity = (CCharacter)m_pMainCharEntity;

                Vector3 dir = (m_vVisualTouchPos - mainCharEntity.GetPosition()).normalized;

                float directionalLineStartingPoint = mainCharEntity.GetCharacterData()._bodyRadius * 0.50f;
                Vector3 directionalLineStartingPos = mainCharEntity.GetPosition() + directionalLineStartingPoint * dir;
                float directionalLineEndingPoint = mainCharEntity.GetCharacterData()._bodyRadius * 1.00f;
                Vector3 directionalLineEndingPos = mainCharEntity.GetPosition() + directionalLineEndingPoint * dir;
                // Width of the remap band, 0.5r, used to normalise offset2.
                float distanceRange = directionalLineEndingPoint - directionalLineStartingPoint;
                float magnifyingValue = mainCharEntity.GetCharacterData()._bodyRadius * 1.00f * 1.00f;

                float offset1 = Vector3.Distance(m_vVisualTouchPos, m_pMainCharEntity.GetPosition());
                float offset2 = Vector3.Distance(m_vVisualTouchPos, directionalLineStartingPos);
                float temp = offset2 / distanceRange;
                float temp2 = temp * temp;

                if (offset1 >= directionalLineStartingPoint)
                {
                    if (offset1 <= directionalLineEndingPoint)
                    {
                        m_vVisualTouchPos = mainCharEntity.GetPosition() + magnifyingValue * dir * temp2;
                    }
                    else
                    {
                        Vector3 tempPos = m_vVisualTouchPos - mainCharEntity.GetPosition();
                        tempPos *= 1.00f;
                        m_vVisualTouchPos = m_pMainCharEntity.GetPosition() + tempPos;
                    }
                }
                else
                {
                    m_vVisualTouchPos = mainCharEntity.GetPosition();
                }
            }
        }
    }

    /// <summary>
    /// Keeps the dragged point on the map. A short ray is cast straight down from one unit above
    /// the map collider's height, at the point's x and z. If it misses mask 1024, a ray from the
    /// hero toward the point on mask 2048 moves the point's x and z to where that ray hits, keeping
    /// y. In every state the result then becomes m_vLogicTouchPos, so snapping starts from the
    /// corrected point.
    /// </summary>
    void SnapDirectionalCirclePosition()
    {
        if (m_eLogicState == ELogicState.SELECT_OWNER_MC || m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (IsEntityAvailable(m_pMainCharEntity) && m_pMainMapCollider != null)
            {
                Vector3 posUp = m_vVisualTouchPos;
                Vector3 posDown = m_vVisualTouchPos;
                posUp.y = m_pMainMapCollider.transform.position.y + 1.0f;
                posDown.y = m_pMainMapCollider.transform.position.y;

                Vector3 dirDown = posDown - posUp;

                if (!Physics.Raycast(posUp, dirDown, out hit, 9999.0f, 1024))
                {
                    dirDown = m_vVisualTouchPos - m_pMainCharEntity.GetPosition();

                    if (Physics.Raycast(m_pMainCharEntity.GetPosition(), dirDown, out hit, 9999.0f, 2048))
                    {
                        m_vVisualTouchPos.x = hit.point.x;
                        m_vVisualTouchPos.z = hit.point.z;
                    }
                }
            }
        }
        m_vLogicTouchPos = m_vVisualTouchPos;
    }

    /// <summary>
    /// During a drag, clears both snap flags and tests every other living character. Each one
    /// within COLLISION_RANGE of the logic point sets m_IsColliding and goes to
    /// CheckAutoSnapCondition. Several nearby characters are handled in list order, and each can
    /// move the point again.
    /// </summary>
    void ProcessAutoSnapTarget()
    {
        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (IsEntityAvailable(m_pMainCharEntity))
            {
                m_IsAutoSnapping = false;
                m_IsColliding = false;

                for (int i = 0; i < CEntityManager.Instance.Characters.Count; i++)
                {
                    if (IsEntityAvailable(CEntityManager.Instance.Characters[i]))
                    {
                        // Compared by UDID so the dragged hero never snaps to itself.
                        if (m_pMainCharEntity.UDID != CEntityManager.Instance.Characters[i].UDID)
                        {
                            float temp = Vector3.Distance(CEntityManager.Instance.Characters[i].GetPosition(), m_vLogicTouchPos);

                            if (temp < COLLISION_RANGE)
                            {
                                m_IsColliding = true;
                                CheckAutoSnapCondition(CEntityManager.Instance.Characters[i]);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snaps when the point approaches the enemy quickly enough: the new distance must be at most
    /// 0.7 of the previous frame's distance. Example: previous point 60 away and new point 40 away
    /// gives 40 &lt;= 42, so the enemy becomes m_pTouchEntity and the logic point returns to the
    /// previous one. At 45 the test fails, and the point is pushed out of the enemy's range
    /// instead.
    /// </summary>
    void AutoSnapEnemy(CCharacter charEntity)
    {
        if (Vector3.Distance(m_vLogicTouchPos, charEntity.GetPosition()) <= (Vector3.Distance(m_vPreviousTouchPos, charEntity.GetPosition()) * SNAP_DISTANCE_FACTOR))
        {
            m_IsAutoSnapping = true;

            m_pTouchEntity = charEntity;
            m_vLogicTouchPos = m_vPreviousTouchPos;
        }
        else
        {
            m_IsAutoSnapping = false;
            FindLogicTouchPos(charEntity);
        }
    }

    /// <summary>
    /// Allies are never targeted; the point is only pushed outside their COLLISION_RANGE.
    /// </summary>
    void AutoSnapAlly(CCharacter charEntity)
    {
        FindLogicTouchPos(charEntity);
    }

    /// <summary>
    /// Starts a circle slide from the current visual point toward m_pTouchEntity. It does not start
    /// if a slide is already running, or if the entity is already the slide's target or the
    /// highlighted enemy. ProcessTouchInput leaves m_pTouchEntity null during a drag, so the entity
    /// here is the enemy AutoSnapEnemy chose this frame, if any.
    /// </summary>
    void CaptureAnimatedEntity()
    {
        if (!m_IsAnimatedDirectionalCircle)
        {
            if ((m_pAnimatedEntity != m_pTouchEntity) && (m_pTouchEntity != m_pEnemyTargetEntity))
            {
                m_IsAnimatedDirectionalCircle = true;
                m_pAnimatedEntity = m_pTouchEntity;
                m_vAnimatedPos = m_vVisualTouchPos;
            }
        }
    }

    /// <summary>
    /// Chooses by team relative to the dragged hero: enemies may be snapped and allies only push
    /// the point away. In both cases a circle slide is then tried.
    /// </summary>
    void CheckAutoSnapCondition(CCharacter charEntity)
    {
        if (charEntity.GetTeam() != m_pMainCharEntity.GetTeam())
        {
            AutoSnapEnemy(charEntity);
            CaptureAnimatedEntity();
        }
        else
        {
            AutoSnapAlly(charEntity);
            CaptureAnimatedEntity();
        }
    }

    /// <summary>
    /// Pushes the logic point away from the character, along the character-to-point direction, in
    /// unit steps until it is COLLISION_RANGE away. The step count is the truncated gap: a point 42
    /// away gives 8 steps and ends at 50, while 42.3 gives 7 steps and ends at 49.3. A point
    /// exactly on the character has a zero direction and does not move. A point already outside the
    /// range gives a count of zero or less, so the loop does nothing.
    /// </summary>
    void FindLogicTouchPos(CCharacter charEntity)
    {
        int offset = (int)(COLLISION_RANGE - Vector3.Distance(charEntity.GetPosition(), m_vLogicTouchPos));
        float distanceFromMeToTarget = Vector3.Distance(m_pMainCharEntity.GetPosition(), m_vLogicTouchPos);
        float distanceBetweenMeToOtherChar = Vector3.Distance(m_pMainCharEntity.GetPosition(), charEntity.GetPosition());
        Vector3 dir = (m_vLogicTouchPos - charEntity.GetPosition()).normalized;

        for (int i = 0; i < offset; i++)
        {
            float distanceBetweenTargetTarget = Vector3.Distance(m_vLogicTouchPos, charEntity.GetPosition());

            if (distanceBetweenTargetTarget < COLLISION_RANGE)
            {
                m_vLogicTouchPos += dir;
            }
        }
    }

    /// <summary>
    /// Result of the last drag-frame ProcessAutoSnapTarget; outside a drag the flag keeps its last
    /// value.
    /// </summary>
    bool IsColliding()
    {
        return m_IsColliding;
    }

    bool IsAutoSnapping()
    {
        return m_IsAutoSnapping;
    }

    /// <summary>
    /// Removes the rings of dead owner heroes. When idle with no stacks left while the rings are
    /// showing, it hides them all and re-arms m_DoShow. It also hides them all in the drag state
    /// and in the one-frame move and attack states.
    /// </summary>
    void ProcessHideReadyChar()
    {
        for (int i = 0; i < m_pCharEntityList.Count; ++i)
        {
            if (!IsEntityAvailable(m_pCharEntityList[i]))
            {
                HideReadyCharVisualizationByEntity(m_pCharEntityList[i]);
            }
        }

            if (m_eLogicState == ELogicState.IDLE && !IsStackCountAvailable() && !m_DoShow)
            {
            HideReadyCharVisualization();
            m_DoShow = true;
        }

        if (m_eLogicState == ELogicState.DRAG_OWNER_MC ||
            m_eLogicState == ELogicState.SELECT_OWNER_MC_MOVE ||
            m_eLogicState == ELogicState.SELECT_OWNER_MC_ATTACK)
        {
            HideReadyCharVisualization();
        }
    }

    /// <summary>
    /// Shows the ready rings once per idle period while stacks are available; clearing m_DoShow
    /// keeps this from running every frame.
    /// </summary>
    void ProcessShowReadyChar()
    {
        if (m_eLogicState == ELogicState.IDLE && IsStackCountAvailable() && m_DoShow)
        {
            ShowReadyCharVisualization();
            m_DoShow = false;
        }
    }

    /// <summary>
    /// Resetting m_fLastDistance outside select and drag makes the first fade of the next drag take
    /// the growing branch.
    /// </summary>
    void ProcessFadeReadyChar()
    {
        if (m_eLogicState != ELogicState.SELECT_OWNER_MC && m_eLogicState != ELogicState.DRAG_OWNER_MC)
        {
            m_fLastDistance = 0.00f;
        }

        if (m_eLogicState == ELogicState.SELECT_OWNER_MC || m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            FadeReadyCharVisualization();
        }
    }

    /// <summary>
    /// Hides the selection ring and restores the hero's shader once the hero dies or the selection
    /// or drag ends.
    /// </summary>
    void ProcessHideMainChar()
    {
        if (!(IsEntityAvailable(m_pMainCharEntity)) ||
            (m_eLogicState != ELogicState.SELECT_OWNER_MC && m_eLogicState != ELogicState.DRAG_OWNER_MC))
        {
            HideMainCharVisualization();
        }
    }

    /// <summary>
    /// Shows the selection ring while the press is in its MOUSE_DOWN frame and a hero has been
    /// selected; ShowMainCharVisualization ignores repeat calls.
    /// </summary>
    void ProcessShowMainChar()
    {
        if (m_MouseState == EMouseState.MOUSE_DOWN && m_eLogicState == ELogicState.SELECT_OWNER_MC)
        {
            ShowMainCharVisualization();
        }
    }

    /// <summary>
    /// The line exists only during a drag with a living hero.
    /// </summary>
    void ProcessHideDirectionalLine()
    {
        if (!(IsEntityAvailable(m_pMainCharEntity)))
        {
            HideDirectionalLineVisualization();
            return;
        }

        if (m_eLogicState != ELogicState.DRAG_OWNER_MC)
        {
            HideDirectionalLineVisualization();
        }
    }

    /// <summary>
    /// During a drag with a snapped enemy, tests whether the two body circles, each scaled by 0.25,
    /// overlap. If so, the line is hidden and the caller skips drawing it. Example: radii 40 and 30
    /// give a threshold of 17.5 units between centres.
    /// </summary>
    bool DoTwoCirclesIntersectForAutoSnap()
    {
        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            CCharacter mainCharEntity = (CCharacter)m_pMainCharEntity;

            if (m_IsAutoSnapping && IsEntityAvailable(m_pTouchEntity))
            {
                CCharacter touchCharEntity = (CCharacter)m_pTouchEntity;

                if (Vector3.Distance(m_pMainCharEntity.UnityGameObject.transform.position, m_pTouchEntity.GetPosition()) <= (mainCharEntity.GetCharacterData()._bodyRadius + touchCharEntity.GetCharacterData()._bodyRadius) * DIRECIONAL_LINE_POS_FACTOR)
                {
                    HideDirectionalLineVisualization();
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Draws a red line from the edge of the hero's scaled body circle toward the snapped enemy. It
    /// ends short of the sliding circle while a slide runs, and short of the enemy itself
    /// otherwise.
    /// </summary>
    void ProcessShowDirectionalLineForAutoSnap()
    {
        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            CCharacter mainChar = (CCharacter)m_pMainCharEntity;

            if (m_IsAutoSnapping && IsEntityAvailable(m_pTouchEntity) && IsEntityAvailable(mainChar))
            {
                CCharacter touchChar = (CCharacter)m_pTouchEntity;

                Vector3 dir = (m_pTouchEntity.GetPosition() - m_pMainCharEntity.GetPosition()).normalized;

                m_pStartTrans.transform.position = m_pMainCharEntity.UnityGameObject.transform.position + (dir * mainChar.GetCharacterData()._bodyRadius * DIRECIONAL_LINE_POS_FACTOR);

                if (m_IsAnimatedDirectionalCircle)
                {
                    m_pEndTrans.transform.position = m_pDirectionalCircleObj.transform.position - (dir * touchChar.GetCharacterData()._bodyRadius * DIRECIONAL_LINE_POS_FACTOR);
                }
                else
                {
                    m_pEndTrans.transform.position = m_pTouchEntity.GetPosition() - (dir * touchChar.GetCharacterData()._bodyRadius * DIRECIONAL_LINE_POS_FACTOR);
                }

                // The pooled line keeps the color it was created with, so switching colors needs
                // the old line returned first.
                if (!m_LineColor.Equals("LaserRed"))
                {
                    HideDirectionalLineVisualization();
                }

                m_LineColor = "LaserRed";

                ShowDirectionalLineVisualization(m_LineColor);
            }
        }
    }

    /// <summary>
    /// For plain movement, the line is hidden when the touch point lies within the hero's scaled
    /// radius plus 22.222; for radius 40 that is 32.222 units.
    /// </summary>
    bool DoTwoCirclesIntersectForMovement()
    {
        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            CCharacter mainCharEntity = (CCharacter)m_pMainCharEntity;

            if (!m_IsAutoSnapping || !IsEntityAvailable(m_pTouchEntity))
            {
                if (Vector3.Distance(m_pMainCharEntity.UnityGameObject.transform.position, m_vVisualTouchPos) <= mainCharEntity.GetCharacterData()._bodyRadius * DIRECIONAL_LINE_POS_FACTOR + 22.222f)
                {
                    HideDirectionalLineVisualization();
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Draws a green line from the hero's scaled body edge to 22.222 units short of the touch
    /// point, when no available enemy is snapped.
    /// </summary>
    void ProcessShowDirectionalLineForMovement()
    {
        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            CCharacter mainCharEntity = (CCharacter)m_pMainCharEntity;

            if (!m_IsAutoSnapping || !IsEntityAvailable(m_pTouchEntity))
            {
                if (IsEntityAvailable(mainCharEntity))
                {
                    Vector3 dir = (m_vVisualTouchPos - m_pMainCharEntity.GetPosition()).normalized;

                    m_pStartTrans.transform.position = m_pMainCharEntity.UnityGameObject.transform.position + (dir * mainCharEntity.GetCharacterData()._bodyRadius * DIRECIONAL_LINE_POS_FACTOR);
                    m_pEndTrans.transform.position = m_vVisualTouchPos - dir * 22.222f;

                    if (!m_LineColor.Equals("LaserGreen"))
                    {
                        HideDirectionalLineVisualization();
                    }
                    m_LineColor = "LaserGreen";

                    ShowDirectionalLineVisualization(m_LineColor);
                }
            }
        }
    }

    /// <summary>
    /// Hides the line unless out-of-screen mode is on.
    /// </summary>
    void ProcessHideOutOfScreenDirectionalLine()
    {
        if (!m_IsTouchPosOutOfScreen)
        {
            HideDirectionalLineVisualization();
        }
    }

    /// <summary>
    /// Same overlap test as DoTwoCirclesIntersectForMovement, measured against the retracting
    /// out-of-screen point.
    /// </summary>
    bool DoOutOfScreenTwoCirclesIntersectForMovement()
    {
        CCharacter mainCharEntity = (CCharacter)m_pMainCharEntity;

        if (IsEntityAvailable(mainCharEntity))
        {
            if (Vector3.Distance(m_pMainCharEntity.UnityGameObject.transform.position, m_vOutOfScreenPos) <= mainCharEntity.GetCharacterData()._bodyRadius * DIRECIONAL_LINE_POS_FACTOR + 22.222f)
            {
                HideDirectionalLineVisualization();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Draws the green line toward the retracting point, so the line shortens as that point nears
    /// the hero.
    /// </summary>
    void ProcessShowOutOfScreenDirectionalLine()
    {
        CCharacter mainCharEntity = (CCharacter)m_pMainCharEntity;

        if (IsEntityAvailable(m_pMainCharEntity))
        {
            Vector3 dir = (m_vOutOfScreenPos - mainCharEntity.GetPosition()).normalized;

            m_pStartTrans.transform.position = m_pMainCharEntity.UnityGameObject.transform.position + (dir * mainCharEntity.GetCharacterData()._bodyRadius * DIRECIONAL_LINE_POS_FACTOR);
            m_pEndTrans.transform.position = m_vOutOfScreenPos - dir * 22.222f;

            if (!m_LineColor.Equals("LaserGreen"))
            {
                HideDirectionalLineVisualization();
            }

            m_LineColor = "LaserGreen";
            ShowDirectionalLineVisualization(m_LineColor);
        }
    }

    /// <summary>
    /// The circle is shown only during a drag with a living hero.
    /// </summary>
    void ProcessHideDirectionalCircle()
    {
        if (!(IsEntityAvailable(m_pMainCharEntity)))
        {
            HideDirectionalCircleVisualization();
            return;
        }

        if (m_eLogicState != ELogicState.DRAG_OWNER_MC)
        {
            HideDirectionalCircleVisualization();
        }
    }

    /// <summary>
    /// Puts the circle under the touch point. The circle is not created while an enemy is
    /// highlighted.
    /// </summary>
    void ProcessShowDirectionalCircle()
    {
        if (m_eLogicState == ELogicState.DRAG_OWNER_MC && IsEntityAvailable(m_pMainCharEntity))
        {
            m_pDirectionalCircleObj.transform.position = m_vVisualTouchPos;

            if (m_pEnemyTargetEntity == null)
            {
                ShowDirectionalCircleVisualization();
            }
        }
    }

    /// <summary>
    /// Ends out-of-screen mode once the point is within 5 units of the hero, or at once if the hero
    /// is gone.
    /// </summary>
    void ProcessHideOutOfScreenDirectionalCircle()
    {
        if (IsEntityAvailable(m_pMainCharEntity))
        {
            Vector3 diff = m_pMainCharEntity.GetPosition() - m_vOutOfScreenPos;
            float dist = Vector3.Distance(m_pMainCharEntity.GetPosition(), m_vOutOfScreenPos);

            if (dist < 5.0f)
            {
                m_IsTouchPosOutOfScreen = false;
                HideDirectionalCircleVisualization();
            }
        }
        else
        {
            m_IsTouchPosOutOfScreen = false;
            HideDirectionalCircleVisualization();
        }
    }

    /// <summary>
    /// Moves the out-of-screen point toward the hero by dt × 5 of the remaining gap each frame.
    /// Example at dt 0.02: a 100 unit gap becomes 90, then 81, so it closes smoothly until it is
    /// within 5.
    /// </summary>
    void ProcessShowOutOfScreenDirectionalCircle(float dt)
    {
        if (IsEntityAvailable(m_pMainCharEntity))
        {
            Vector3 diff = m_pMainCharEntity.GetPosition() - m_vOutOfScreenPos;
            float dist = Vector3.Distance(m_pMainCharEntity.GetPosition(), m_vOutOfScreenPos);

            if (dist >= 5.0f)
            {
                m_vOutOfScreenPos += diff * dt * 5.0f;
                m_pDirectionalCircleObj.transform.position = m_vOutOfScreenPos;

                if (m_pEnemyTargetEntity == null)
                {
                    ShowDirectionalCircleVisualization();
                }
            }
        }
    }

    /// <summary>
    /// Slides the circle in a straight line from m_vAnimatedPos toward the target over
    /// TRANSITION_TIME. The speed is recomputed each frame from the fixed start to the target's
    /// current position, so the circle follows a moving target. Example: 60 units gives 300 per
    /// second; at dt 0.05 the circle is 15 units out after the first frame and reaches the target
    /// when the timer reaches 0.2.
    /// </summary>
    void ProcessShowAnimatedDirectionalCircle(float dt)
    {
        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (IsEntityAvailable(m_pMainCharEntity) && IsEntityAvailable(m_pAnimatedEntity))
            {
                float distanceFromPreviousPointToTarget = Vector3.Distance(m_vAnimatedPos, m_pAnimatedEntity.GetPosition());
                float transitionSpeed = distanceFromPreviousPointToTarget / TRANSITION_TIME;

                if (m_fTransitionTimer < TRANSITION_TIME)
                {
                    m_fTransitionTimer += dt;

                    Vector3 dir = (m_pAnimatedEntity.GetPosition() - m_vAnimatedPos).normalized;
                    Vector3 circleNewPos = m_vAnimatedPos + dir * transitionSpeed * m_fTransitionTimer;

                    m_pDirectionalCircleObj.transform.position = circleNewPos;
                    ShowDirectionalCircleVisualization();
                }
            }
        }
    }

    /// <summary>
    /// Cancels the slide and restores the circle color as soon as the point stops touching or
    /// snapping. During a drag it also ends the slide once the timer reaches TRANSITION_TIME or
    /// either entity becomes unavailable. In that case m_pAnimatedEntity stays set, so
    /// CaptureAnimatedEntity does not restart a slide onto the same target.
    /// </summary>
    void ProcessHideAnimatedDirectionalCircle()
    {
        if (!IsColliding() || !IsAutoSnapping())
        {
            m_IsAnimatedDirectionalCircle = false;
            m_fTransitionTimer = 0.00f;
            m_pAnimatedEntity = null;

            if (m_pDirectionalCircleVisualObj != null)
            {
                SetParticleColor(m_pDirectionalCircleVisualObj, m_pDefaultDirectionalCircleColor);
            }
        }

        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (IsEntityAvailable(m_pMainCharEntity) && IsEntityAvailable(m_pAnimatedEntity))
            {
                if (m_fTransitionTimer >= TRANSITION_TIME)
                {
                    m_IsAnimatedDirectionalCircle = false;
                    m_fTransitionTimer = 0.00f;
                }
            }
            else
            {
                m_IsAnimatedDirectionalCircle = false;
                m_fTransitionTimer = 0.00f;
            }
        }
    }

    /// <summary>
    /// Removes the fading enemy ring when snapping stops or when idle. During a drag it also
    /// removes it once the slide finishes or an entity becomes unavailable.
    /// </summary>
    void ProcessHideFadeEnemyChar()
    {
        if (!IsColliding() || !IsAutoSnapping() || m_eLogicState == ELogicState.IDLE)
        {
            HideFadeEnemyCharVisualization();
        }

        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (IsEntityAvailable(m_pMainCharEntity) && IsEntityAvailable(m_pAnimatedEntity))
            {
                if (m_fTransitionTimer >= TRANSITION_TIME)
                {
                    HideFadeEnemyCharVisualization();
                }
            }
            else
            {
                HideFadeEnemyCharVisualization();
            }
        }
    }

    /// <summary>
    /// While the slide runs, fades out the circle and creates or fades in the ring on the slide
    /// target.
    /// </summary>
    void ProcessShowFadeEnemyChar()
    {
        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (IsEntityAvailable(m_pMainCharEntity) && IsEntityAvailable(m_pAnimatedEntity))
            {
                if (m_fTransitionTimer < TRANSITION_TIME)
                {
                    FadeDirectionalCircleVisualization();
                    ShowFadeEnemyCharVisualization();
                }
            }
        }
    }

    /// <summary>
    /// UpdateDirectionalCircle and UpdateEnemyIndicator use this to choose between the slide steps
    /// and the normal circle and enemy steps.
    /// </summary>
    bool DoAnimatedDirectionalCircle()
    {
        return m_IsAnimatedDirectionalCircle;
    }

    /// <summary>
    /// Public entry for removing one character's move marker.
    /// </summary>
    public void ProcessHideMarkerMP(CEntity entity)
    {
        HideMarkerVisualizationByEntity(entity);
    }

    /// <summary>
    /// Runs for each owner hero that has a character controller. A dead hero loses its marker. A
    /// hero that received a move order and reached its waypoint has both flags cleared and its
    /// marker removed, so each marker lasts until arrival.
    /// </summary>
    void ProcessHideMarker()
    {
        for (int i = 0; i < m_pCharEntityList.Count; ++i)
        {
            CCharacterController characterObj = m_pCharEntityList[i].UnityGameObject.GetComponent<CCharacterController>();

            if (characterObj != null)
            {
                //sync - to prevent not hiding the marker for character without trasitioning state 
                if (!IsEntityAvailable(m_pCharEntityList[i]))
                {
                    HideMarkerVisualizationByEntity(m_pCharEntityList[i]);
                }

                if (m_pCharEntityList[i].GetDoReceiveMoveInput())
                {
                    if (characterObj.DoReachTargetWP)
                    {
                        characterObj.DoReachTargetWP = false;
                        m_pCharEntityList[i].SetDoReceivedMoveInput(false);
                        HideMarkerVisualizationByEntity(m_pCharEntityList[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// In the one-frame SELECT_OWNER_MC_MOVE state, places the marker at the release point from
    /// before node snapping. ProcessShowAnimatedMarker then slides it to the snapped node.
    /// </summary>
    void ProcessShowMarker()
    {
        if (m_eLogicState == ELogicState.SELECT_OWNER_MC_MOVE)
        {
            if (!IsEntityAvailable(m_pMainCharEntity))
            {
                return;
            }
            else
            {
                m_pMarkerObj.transform.position = m_vLastVisualTouchPos;
                ShowMarkerVisualization();
            }
        }
    }

    /// <summary>
    /// Moves the marker toward the snapped node by dt × 3 of the remaining gap each frame until it
    /// is within 5 units; at dt 0.02 that is 6% of the gap per frame.
    /// </summary>
    void ProcessShowAnimatedMarker(float dt)
    {
        if (!(IsEntityAvailable(m_pMainCharEntity)))
        {
            return;
        }

        float distBetween = Vector3.Distance(m_vLastVisualTouchPos, m_vNewVisualTouchPos);

        if (distBetween >= 5.0f)
        {
            Vector3 diff = m_vNewVisualTouchPos - m_vLastVisualTouchPos;
            m_vLastVisualTouchPos += diff * dt * 3.0f;
            m_pMarkerObj.transform.position = m_vLastVisualTouchPos;
        }
    }

    /// <summary>
    /// Hides the forecast ring when the hero or its target is unavailable, or when a selection is
    /// cancelled. m_IsNPCDisabledOnce is armed when the hero gets a move order. On the first later
    /// frame where the hero's controller is in NormalAttack, the ring is hidden once and the flag
    /// is disarmed.
    /// </summary>
    void ProcessHideUserForecastAttack()
    {
        if (!IsEntityAvailable(m_pMainCharEntity) || !IsEntityAvailable(m_pForecastAttackEnemyEntity))
        {
            HideForecastAttackEnemyVisualization();
        }

        if (m_eLogicState == ELogicState.CANCEL_SELECT)
        {
            HideForecastAttackEnemyVisualization();
        }

        if (IsEntityAvailable(m_pMainCharEntity))
        {
            CCharacterController mainCharController = m_pMainCharEntity.UnityGameObject.GetComponent<CCharacterController>();
            CCharacter mainCharEntity = (CCharacter)m_pMainCharEntity;

            if (mainCharController != null)
            {
                if (mainCharController.IsState("NormalAttack") && m_IsNPCDisabledOnce)
                {
                    HideForecastAttackEnemyVisualization();
                    m_IsNPCDisabledOnce = false;
                }
                else
                {
                    if (mainCharEntity.GetDoReceiveMoveInput() && !m_IsNPCDisabledOnce)
                    {
                        m_IsNPCDisabledOnce = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs while selecting or dragging. With the point within 15 units of the hero, it rings the
    /// hero's current target, replacing the ring only when the target changes. Further away, it
    /// rings the nearest radar result instead.
    /// </summary>
    void ProcessShowUserForecastAttack()
    {
        if (!IsEntityAvailable(m_pMainCharEntity))
        {
            return;
        }

        if (m_eLogicState == ELogicState.SELECT_OWNER_MC || m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (Vector3.Distance(m_pMainCharEntity.UnityGameObject.transform.position, m_vVisualTouchPos) <= 15.00f)
            {
                if (m_pMainCharEntity.GetTargetEntity() != null)
                {
                    if (m_pForecastAttackEnemyEntity != m_pMainCharEntity.GetTargetEntity())
                    {
                        HideForecastAttackEnemyVisualization();
                        m_pForecastAttackEnemyEntity = m_pMainCharEntity.GetTargetEntity();
                        ShowForecastAttackEnemyVisualization();
                    }
                }
            }
            else
            {
                SearchForNearestCharacter();
            }
        }
    }

    /// <summary>
    /// Drops the enemy highlight during selection or drag whenever the touched unit is not an
    /// available enemy, and always when idle.
    /// </summary>
    void ProcessHideEnemy()
    {
        if (m_eLogicState == ELogicState.SELECT_OWNER_MC || m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (!IsEntityAvailable(m_pTouchEntity) || (IsEntityAvailable(m_pTouchEntity) && m_pTouchEntity.GetTeam() == m_pInputController.GetTeam()))
            {
                HideEnemyCharVisualization();
            }
        }

        if (m_eLogicState == ELogicState.IDLE)
        {
            HideEnemyCharVisualization();
        }
    }

    /// <summary>
    /// On touching a new available enemy, clears the highlight, circle, forecast ring and markers,
    /// then highlights that enemy. The inequality check keeps the highlight from being rebuilt
    /// every frame for the same enemy.
    /// </summary>
    void ProcessShowEnemy()
    {
        if (m_eLogicState == ELogicState.SELECT_OWNER_MC || m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (!IsEntityAvailable(m_pTouchEntity) || (IsEntityAvailable(m_pTouchEntity) && m_pTouchEntity.GetTeam() == m_pInputController.GetTeam()))
            {
                return;
            }

            if (m_pTouchEntity.GetTeam() != m_pInputController.GetTeam() && m_pEnemyTargetEntity != m_pTouchEntity)
            {
                HideEnemyCharVisualization();
                HideDirectionalCircleVisualization();
                HideForecastAttackEnemyVisualization();
                HideMarkerVisualization();

                m_pEnemyTargetEntity = m_pTouchEntity;
                ShowEnemyCharVisualization();
            }
        }
    }

    /// <summary>
    /// Queries the radar for the registered character types and rings the living one nearest to the
    /// path node closest to the touch point. When none is found the ring is cleared. Nothing
    /// happens if the controller has no radar.
    /// </summary>
    void SearchForNearestCharacter()
    {
        CRadaComponent radar = m_pInputController.RadarComponent;

        if (radar != null)
        {
            radar.Query(m_pNearbyTargetList, m_pEntityTypes);
            CEntity mainTargetEntity = GetNearestCharacter(m_pNearbyTargetList, PathFindSystem.Instance.GetClosestNode(m_vVisualTouchPos, true, 2).Position, float.MaxValue);

            if (IsEntityAvailable(mainTargetEntity))
            {
                if (m_pForecastAttackEnemyEntity != mainTargetEntity)
                {
                    HideForecastAttackEnemyVisualization();
                    m_pForecastAttackEnemyEntity = mainTargetEntity;
                    ShowForecastAttackEnemyVisualization();
                }
            }
            else
            {
                HideForecastAttackEnemyVisualization();
            }
        }
    }

    /// <summary>
    /// Linear scan for the closest entity with positive health within range. Ties go to the later
    /// entry because the test uses &lt;=. An empty list, or no entity in range, returns null. Here
    /// it is called with float.MaxValue, so range sets no limit.
    /// </summary>
    CEntity GetNearestCharacter(List<CEntity> charNearByList, Vector3 pos, float range)
    {
        float currentMinRange = range;
        CEntity nearestChar = null;

        for (int i = 0; i < charNearByList.Count; i++)
        {
            float distance = Vector3.Distance(pos, charNearByList[i].GetPosition());

            if (distance <= currentMinRange && charNearByList[i].GetHealth() > 0)
            {
                nearestChar = charNearByList[i];
                currentMinRange = distance;
            }
        }

        return nearestChar;
    }

    /// <summary>
    /// Runs each indicator group as hide then show, so a group that must switch can return its old
    /// pooled object before the show step creates a new one. Skipped while the controller's control
    /// is inactive.
    /// </summary>
    void UpdateMainLogic(float dt)
    {
        if (!m_pInputController.IsControlActive())
        {
            return;
        }

        UpdateReadyCharacterIndicator();
        UpdateSelectedMainCharIndicator();
        UpdateDirectionalLine();
        UpdateDirectionalCircle(dt);
        UpdateMarkerStatus(dt);
        UpdateUserForecastAttackIndicator();
        UpdateEnemyIndicator();
    }

    void UpdateReadyCharacterIndicator()
    {
        ProcessHideReadyChar();
        ProcessShowReadyChar();
    }

    void UpdateSelectedMainCharIndicator()
    {
        ProcessHideMainChar();
        ProcessShowMainChar();
    }

    /// <summary>
    /// Chooses between the out-of-screen and the normal line logic. In the normal path the two show
    /// steps need opposite snap conditions, so at most one of them draws the line in a frame. Each
    /// overlap check hides the line first when the circles overlap.
    /// </summary>
    void UpdateDirectionalLine()
    {
        if (IsTouchPosOutOfScreen())
        {
            ProcessHideOutOfScreenDirectionalLine();
            if (!DoOutOfScreenTwoCirclesIntersectForMovement())
            {
                ProcessShowOutOfScreenDirectionalLine();
            }
        }
        else
        {
            ProcessHideDirectionalLine();
            if (!DoTwoCirclesIntersectForAutoSnap())
            {
                ProcessShowDirectionalLineForAutoSnap();
            }
            if (!DoTwoCirclesIntersectForMovement())
            {
                ProcessShowDirectionalLineForMovement();
            }
        }
    }

    /// <summary>
    /// Out-of-screen mode retracts the circle. Otherwise a running slide takes over the circle and
    /// fade steps, and without one the circle follows the touch point.
    /// </summary>
    void UpdateDirectionalCircle(float dt)
    {
        if (IsTouchPosOutOfScreen())
        {
            ProcessHideOutOfScreenDirectionalCircle();
            ProcessShowOutOfScreenDirectionalCircle(dt);
        }
        else
        {
            ProcessHideDirectionalCircle();
            if (DoAnimatedDirectionalCircle())
            {
                ProcessShowAnimatedDirectionalCircle(dt);
                ProcessHideAnimatedDirectionalCircle();
                ProcessHideFadeEnemyChar();
                ProcessShowFadeEnemyChar();
            }
            else if (!DoAnimatedDirectionalCircle())
            {
                ProcessHideFadeEnemyChar();
                ProcessShowDirectionalCircle();
            }
        }
    }

    void UpdateMarkerStatus(float dt)
    {
        ProcessHideMarker();
        ProcessShowMarker();
        ProcessShowAnimatedMarker(dt);
    }

    void UpdateUserForecastAttackIndicator()
    {
        ProcessHideUserForecastAttack();
        ProcessShowUserForecastAttack();
    }

    /// <summary>
    /// The enemy highlight is not rebuilt while the circle slides.
    /// </summary>
    void UpdateEnemyIndicator()
    {
        ProcessHideEnemy();
        if (!DoAnimatedDirectionalCircle())
        {
            ProcessShowEnemy();
        }
    }

    #region Visualization Methods
    /// <summary>
    /// Adds a ready ring for each living owner hero not yet ringed, sized at radius × 4.5. It
    /// records the ring's circle-child start color so the hide paths can restore it before pooling.
    /// </summary>
    protected void ShowReadyCharVisualization()
    {
        for (int i = 0; i < m_pCharEntityList.Count; ++i)
        {
            if (m_pCharEntityList[i].IsAlive() && !m_pCharIndicatorVisualDic.ContainsKey(m_pCharEntityList[i]))
            {
                CCharacter charEntity = m_pCharEntityList[i];

                GameObject go = CPoolerManager.Instance.UseParticle(m_pCharEntityList[i], "1", 0);
                SetParticleSize(go, charEntity.GetCharacterData()._bodyRadius * CIRCLE_SCALE_FACTOR);
                m_pCharIndicatorVisualDic.Add(m_pCharEntityList[i], go);

                go = CGameUtility.FindObject(go, "circle");

                Color tempCol;

                tempCol = go.GetComponent<ParticleSystem>().startColor;
                m_pColorCharIndicatorDic.Add(m_pCharEntityList[i], tempCol);
            }
        }
    }

    /// <summary>
    /// Empties both dictionaries one entry per pass. Each pass reads the first entries, shrinks the
    /// object, restores a color and returns the object to the pool. The entries are removed after
    /// leaving the foreach, because a Dictionary cannot be changed while it is being enumerated.
    /// </summary>
    protected void HideReadyCharVisualization()
    {
        while (m_pCharIndicatorVisualDic.Count > 0)
        {
            CEntity idx = null;
            CEntity idx2 = null;
            foreach (KeyValuePair<CEntity, GameObject> kvp in m_pCharIndicatorVisualDic)
            {
                idx = kvp.Key;
                GameObject go = kvp.Value;
                // Multiplying by 0.2222 undoes the × 4.5 set on show: a ring of 40 × 4.5 = 180
                // goes back at 40.
                ModifyParticleSize(go, 0.22222222222222f);
                foreach (KeyValuePair<CEntity, Color> kvpcol in m_pColorCharIndicatorDic)
                {
                    idx2 = kvpcol.Key;
                    SetParticleColor(go, kvpcol.Value);
                    break;
                }
                CPoolerManager.Instance.ReturnParticleInstance(kvp.Value);
                break;
            }

            m_pCharIndicatorVisualDic.Remove(idx);
            m_pColorCharIndicatorDic.Remove(idx2);
        }
    }

    /// <summary>
    /// First removes the dragged hero's own ring, then fades the others by drag distance, with S =
    /// 2r and E = r. While the distance grows, the ratio is distance / S, capped at 1. While it
    /// shrinks, the ratio is 0 inside E and otherwise the distance past E over S − E. An unchanged
    /// distance keeps the old ratio. Example r = 40: moving out to 60 gives 0.75, and moving back
    /// in to 60 gives 20 / 40 = 0.5. Each ring's alpha becomes its stored alpha × (1 − ratio).
    /// </summary>
    protected void FadeReadyCharVisualization()
    {
        if (IsEntityAvailable(m_pMainCharEntity))
        {
            if (m_pCharIndicatorVisualDic.ContainsKey(m_pMainCharEntity))
            {
                GameObject go = m_pCharIndicatorVisualDic[m_pMainCharEntity];
                ModifyParticleSize(go, 0.22222222222222f);
                SetParticleColor(go, m_pColorCharIndicatorDic[m_pMainCharEntity]);

                CPoolerManager.Instance.ReturnParticleInstance(m_pCharIndicatorVisualDic[m_pMainCharEntity]);
                m_pCharIndicatorVisualDic.Remove(m_pMainCharEntity);
                m_pColorCharIndicatorDic.Remove(m_pMainCharEntity);
            }

            CCharacter mainCharEntity = (CCharacter)m_pMainCharEntity;

            float directionalLineStartingPoint = mainCharEntity.GetCharacterData()._bodyRadius * 4.0f * 0.50f;
            float directionalLineEndingPoint = directionalLineStartingPoint * 0.50f;
            Vector3 dir = (m_vVisualTouchPos - mainCharEntity.GetPosition()).normalized;
            Vector3 directionalLineStartingPos = m_pMainCharEntity.GetPosition() + directionalLineEndingPoint * dir;

            float offset1 = Vector3.Distance(m_vVisualTouchPos, m_pMainCharEntity.GetPosition()); //Distance from m_vVisualTouchPos to the main character
            float offset2 = Vector3.Distance(m_vVisualTouchPos, directionalLineStartingPos); //Distance from m_vVisualTouchPos to directionalLineStartingPos
 
            if (offset1 > m_fLastDistance)
            {
                m_fRatio = (offset1 / directionalLineStartingPoint);

                if (m_fRatio > 1.00f)
                {
                    m_fRatio = 1.00f;
                }
            }
            else if (offset1 < m_fLastDistance)
            {
                if (offset1 <= directionalLineEndingPoint)
                {
                    m_fRatio = 0.0f;
                }
                else
                {
                    m_fRatio = (offset2 / (directionalLineStartingPoint - directionalLineEndingPoint));
                }
            }

            m_fLastDistance = offset1;

            // Pairs each ring with the color at the same enumeration position in
            // m_pColorCharIndicatorDic; both entries are added and removed together.
            int counter = -1;
            foreach (KeyValuePair<CEntity, GameObject> kvp in m_pCharIndicatorVisualDic)
            {
                counter++;
                int counter2 = -1;
                GameObject go = kvp.Value;
                Color tempcol;

                foreach (KeyValuePair<CEntity, Color> kvpcol in m_pColorCharIndicatorDic)
                {
                    counter2++;
                    if (counter2 != counter)
                    {
                        continue;
                    }

                    tempcol = kvpcol.Value;
                    tempcol.a -= tempcol.a * m_fRatio;
                    SetParticleColor(go, tempcol);
                }
            }
        }
    }

    /// <summary>
    /// Same restore and return as the full hide, for one hero. It does nothing for null or for a
    /// hero without a ring.
    /// </summary>
    protected void HideReadyCharVisualizationByEntity(CEntity entity)
    {
        if (entity != null)
        {
            if (m_pCharIndicatorVisualDic.ContainsKey(entity))
            {
                GameObject go = m_pCharIndicatorVisualDic[entity];
                ModifyParticleSize(go, 0.22222222222222f);
                SetParticleColor(go, m_pColorCharIndicatorDic[entity]);
                CPoolerManager.Instance.ReturnParticleInstance(m_pCharIndicatorVisualDic[entity]);
                m_pCharIndicatorVisualDic.Remove(entity);
                m_pColorCharIndicatorDic.Remove(entity);
            }
        }
    }

    /// <summary>
    /// Creates the selection ring on the main hero once and switches the hero to the outline
    /// shader; HideMainCharVisualization undoes both.
    /// </summary>
    protected void ShowMainCharVisualization()
    {
        if (m_pMainCharIndicatorVisualObj == null)
        {
            CCharacter mainChar = (CCharacter)m_pMainCharEntity;

            GameObject go = CPoolerManager.Instance.UseParticle(m_pMainCharEntity, "2", 0);
            SetParticleSize(go, mainChar.GetCharacterData()._bodyRadius * CIRCLE_SCALE_FACTOR);
            m_pMainCharIndicatorVisualObj = go;

            if (mainChar != null)
            {
                string shaderPathVar = "Moba/Outline";
                ChangeCharShader(mainChar.UnityGameObject, shaderPathVar, false);
            }
        }
    }

    /// <summary>
    /// Turns each particle system under the ring's Low child to face the directional circle. The
    /// circle's position in the ring's local space gives the angle Atan2(x, z) in radians, which is
    /// zero straight ahead along local z.
    /// </summary>
    protected void RotateMainCharVisualization()
    {
        if (m_pMainCharIndicatorVisualObj != null)
        {
            if (m_pDirectionalCircleVisualObj != null)
            {
                GameObject go = CGameUtility.FindObject(m_pMainCharIndicatorVisualObj, "Low");
                Transform tr = go.transform;

                Vector3 localTgtPos = m_pMainCharIndicatorVisualObj.transform.InverseTransformPoint(m_pDirectionalCircleObj.transform.position);
                float angDiff = Mathf.Atan2(localTgtPos.x, localTgtPos.z);

                for (int i = 0; i < tr.childCount; i++)
                {
                    ParticleSystem ps = tr.GetChild(i).GetComponent<ParticleSystem>();

                    if (ps != null)
                    {
                        ps.startRotation = angDiff;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shrinks and pools the ring, then restores the hero's shader, using the creep shader for
    /// creeps and pets.
    /// </summary>
    protected void HideMainCharVisualization()
    {
        if (m_pMainCharIndicatorVisualObj != null)
        {
            GameObject go = m_pMainCharIndicatorVisualObj;
            ModifyParticleSize(go, 0.22222222222222f);    

            CPoolerManager.Instance.ReturnParticleInstance(m_pMainCharIndicatorVisualObj);
            m_pMainCharIndicatorVisualObj = null;

            CCharacter mainCharEntity = (CCharacter)m_pMainCharEntity;

            if (mainCharEntity != null)
            {
                string shaderPathVar = "MOBA/Character2";

                if (mainCharEntity.IsCreep() || mainCharEntity.IsPet())
                {
                    shaderPathVar = "MOBA/Creep";
                }

                ChangeCharShader(mainCharEntity.UnityGameObject, shaderPathVar, false);
            }
        }
    }

    /// <summary>
    /// Rings the highlighted enemy once and gives it the outline shader in enemy color.
    /// </summary>
    protected void ShowEnemyCharVisualization()
    {
        if (m_pEnemyCharIndicatorVisualObj == null)
        {
            CCharacter enemyChar = (CCharacter)m_pEnemyTargetEntity;

            GameObject go = CPoolerManager.Instance.UseParticle(m_pEnemyTargetEntity, "3", 0);
            SetParticleSize(go, enemyChar.GetCharacterData()._bodyRadius * CIRCLE_SCALE_FACTOR);
            m_pEnemyCharIndicatorVisualObj = go;

            if (enemyChar != null)
            {
                string shaderPathVar = "Moba/Outline";
                ChangeCharShader(enemyChar.UnityGameObject, shaderPathVar, true);
            }
        }
    }

    /// <summary>
    /// Clearing m_pEnemyTargetEntity lets ProcessShowEnemy highlight the same enemy again later.
    /// </summary>
    protected void HideEnemyCharVisualization()
    {
        if (m_pEnemyCharIndicatorVisualObj != null)
        {
            GameObject go = m_pEnemyCharIndicatorVisualObj;
            ModifyParticleSize(go, 0.22222222222222f);

            CCharacter enemyChar = (CCharacter)m_pEnemyTargetEntity;

            if (enemyChar != null)
            {
                string shaderPathVar = "MOBA/Character2";

                if (enemyChar.IsCreep() || enemyChar.IsPet())
                {
                    shaderPathVar = "MOBA/Creep";
                }

                ChangeCharShader(enemyChar.UnityGameObject, shaderPathVar, true);
            }

            CPoolerManager.Instance.ReturnParticleInstance(m_pEnemyCharIndicatorVisualObj);
            m_pEnemyCharIndicatorVisualObj = null;
            m_pEnemyTargetEntity = null;
        }
    }

    /// <summary>
    /// Creates the forecast ring only if none exists, so callers hide the old one first when the
    /// target changes.
    /// </summary>
    protected void ShowForecastAttackEnemyVisualization()
    {
        if (m_pForecastAttackEnemyIndicatorVisualObj == null)
        {
            CCharacter forecastAttackEnemyChar = (CCharacter)m_pForecastAttackEnemyEntity;

            GameObject go = CPoolerManager.Instance.UseParticle(m_pForecastAttackEnemyEntity, "4", 0);
            SetParticleSize(go, forecastAttackEnemyChar.GetCharacterData()._bodyRadius * CIRCLE_SCALE_FACTOR);
            m_pForecastAttackEnemyIndicatorVisualObj = go;
        }
    }

    protected void HideForecastAttackEnemyVisualization()
    {
        if (m_pForecastAttackEnemyIndicatorVisualObj != null)
        {
            GameObject go = m_pForecastAttackEnemyIndicatorVisualObj;
            ModifyParticleSize(go, 0.22222222222222f);

            CPoolerManager.Instance.ReturnParticleInstance(m_pForecastAttackEnemyIndicatorVisualObj);
            m_pForecastAttackEnemyIndicatorVisualObj = null;
            m_pForecastAttackEnemyEntity = null;
        }
    }

    /// <summary>
    /// One marker per hero, placed at the marker transform; a hero that already has a marker keeps
    /// it.
    /// </summary>
    protected void ShowMarkerVisualization()
    {
        if (!m_pMarkerVisualDic.ContainsKey(m_pMainCharEntity))
        {
            CCharacter mainChar = (CCharacter)m_pMainCharEntity;
            GameObject go = CPoolerManager.Instance.UseParticle(m_pMarkerObj.transform, "30", 0);
            SetParticleSize(go, DEFAULT_INDICATOR_SIZE);
            m_pMarkerVisualDic.Add(m_pMainCharEntity, go);
        }
    }

    /// <summary>
    /// Same one-entry-per-pass removal as HideReadyCharVisualization.
    /// </summary>
    protected void HideMarkerVisualization()
    {
        while (m_pMarkerVisualDic.Count > 0)
        {
            CEntity idx = null;
            foreach (KeyValuePair<CEntity, GameObject> kvp in m_pMarkerVisualDic)
            {
                idx = kvp.Key;
                GameObject go = kvp.Value;
                CPoolerManager.Instance.ReturnParticleInstance(go);
                break;
            }

            m_pMarkerVisualDic.Remove(idx);
        }
    }

    protected void HideMarkerVisualizationByEntity(CEntity entity)
    {
        if (entity != null)
        {
            if (m_pMarkerVisualDic.ContainsKey(entity))
            {
                GameObject go = m_pMarkerVisualDic[entity];
                CPoolerManager.Instance.ReturnParticleInstance(go);
                m_pMarkerVisualDic.Remove(entity);
            }
        }
    }

    /// <summary>
    /// The line is bound to the start and end transforms and to m_pNodePosList when taken from the
    /// pool. Later calls change nothing, so a color change has to go through a hide first.
    /// </summary>
    protected void ShowDirectionalLineVisualization(string lineColor)
    {
        if (m_pDirectionalLineVisualObj == null)
        {
            m_pDirectionalLineVisualObj = CPoolerManager.Instance.UseLineRenderer(m_pStartTrans.transform, m_pEndTrans.transform, m_pNodePosList, lineColor, 0.0f).GetComponent<CCustomLineRenderer>();
        }
    }

    protected void HideDirectionalLineVisualization()
    {
        if (m_pDirectionalLineVisualObj != null)
        {
            CPoolerManager.Instance.ReturnLineRenderer(m_pDirectionalLineVisualObj.gameObject);
            m_pDirectionalLineVisualObj = null;
        }
    }

    /// <summary>
    /// Takes the circle from the pool under m_pDirectionalCircleObj and records a particle start
    /// color as the default to restore after fades. With several particle systems, the last one
    /// found is kept.
    /// </summary>
    protected void ShowDirectionalCircleVisualization()
    {
        if (m_pDirectionalCircleVisualObj == null)
        {
            CCharacter mainChar = (CCharacter)m_pMainCharEntity;

            GameObject go = CPoolerManager.Instance.UseParticle(m_pDirectionalCircleObj.transform, "2", 2);

            SetParticleSize(go, DEFAULT_INDICATOR_SIZE);
            m_pDirectionalCircleVisualObj = go;

            int k = m_pDirectionalCircleVisualObj.transform.childCount;
            for (int i = 0; i < k; i++)
            {
                Transform tr1 = m_pDirectionalCircleVisualObj.transform.GetChild(i);
                ParticleSystem ps = tr1.GetComponent<ParticleSystem>();
                if (ps == null)
                {
                    int l = tr1.childCount;
                    for (int j = 0; j < l; j++)
                    {
                        ps = tr1.GetChild(j).GetComponent<ParticleSystem>();
                        if (ps == null)
                        {
                            continue;
                        }
                    }
                    if (ps == null)
                    {
                        continue;
                    }
                }
                //Save the circle color while it's active
                m_pDefaultDirectionalCircleColor = ps.startColor;
            }
        }
    }

    /// <summary>
    /// Restores the default color before returning the circle, undoing any fade.
    /// </summary>
    protected void HideDirectionalCircleVisualization()
    {
        if (m_pDirectionalCircleVisualObj != null)
        {
            GameObject go = m_pDirectionalCircleVisualObj;
            SetParticleColor(go, m_pDefaultDirectionalCircleColor);

            CPoolerManager.Instance.ReturnParticleInstance(m_pDirectionalCircleVisualObj);
            m_pDirectionalCircleVisualObj = null;
        }
    }

    /// <summary>
    /// During the first 30% of the slide, lowers the circle's alpha from full to zero. With
    /// changingSpeed 0.06, a timer of 0.03 halves the alpha and 0.06 removes it. A timer of zero is
    /// skipped, so nothing fades before the slide advances.
    /// </summary>
    protected void FadeDirectionalCircleVisualization()
    {
        float changingSpeed = TRANSITION_TIME * 0.3f;

        if (m_fTransitionTimer / TRANSITION_TIME <= 0.3f && m_fTransitionTimer != 0.00f)
        {
            float ratio = m_fTransitionTimer / changingSpeed;

            //fade enemy character circle color 
            Color tempcol;
            tempcol = m_pDefaultDirectionalCircleColor;
            tempcol.a -= tempcol.a * ratio;
            SetParticleColor(m_pDirectionalCircleVisualObj, tempcol);
        }
    }

    /// <summary>
    /// The first call creates the ring on the slide target and stores its color. Later calls raise
    /// its alpha: from a timer of 0.04 the alpha is the stored alpha × (timer − 0.04) / 0.96, for
    /// example 0.0625 of full at a timer of 0.1.
    /// </summary>
    protected void ShowFadeEnemyCharVisualization()
    {
        if (m_pFadeEnemyCharIndicatorVisualObj == null)
        {
            CCharacter animatedChar = (CCharacter)m_pAnimatedEntity;

            GameObject go = CPoolerManager.Instance.UseParticle(m_pAnimatedEntity, "3", 0);
            SetParticleSize(go, animatedChar.GetCharacterData()._bodyRadius * CIRCLE_SCALE_FACTOR);          //in order to replicate the old logic, we need to use the increase of cirlce size
            m_pFadeEnemyCharIndicatorVisualObj = go;

            int k = m_pFadeEnemyCharIndicatorVisualObj.transform.childCount;
            for (int i = 0; i < k; i++)
            {
                Transform tr1 = m_pFadeEnemyCharIndicatorVisualObj.transform.GetChild(i);
                ParticleSystem ps = tr1.GetComponent<ParticleSystem>();

                if (ps == null)
                {
                    int l = tr1.childCount;
                    for (int j = 0; j < l; j++)
                    {
                        ps = tr1.GetChild(j).GetComponent<ParticleSystem>();
                        if (ps == null)
                        {
                            continue;
                        }
                    }

                    if (ps == null)
                    {
                        continue;
                    }
                }

                //Save the circle color while it's active
                m_pDefaultEnemyCharCircleColor = ps.startColor;
            }
        }
        else
        {
            float changingSpeed = TRANSITION_TIME * 0.2f;
            float anotherChangingSpeed = 1.00f - changingSpeed;

            // With TRANSITION_TIME 0.2 this test passes once the timer reaches 0.04.
            if (m_fTransitionTimer / TRANSITION_TIME >= TRANSITION_TIME)
            {
                float ratio = (m_fTransitionTimer - changingSpeed) / anotherChangingSpeed;
                Color tempcol;
                tempcol = m_pDefaultEnemyCharCircleColor;
                tempcol.a -= tempcol.a * (1.00f - ratio);
                SetParticleColor(m_pFadeEnemyCharIndicatorVisualObj, tempcol);
            }
        }
    }

    /// <summary>
    /// Shrinks the fading ring, restores its stored color and returns it to the pool.
    /// </summary>
    protected void HideFadeEnemyCharVisualization()
    {
        if (m_pFadeEnemyCharIndicatorVisualObj != null)
        {
            GameObject go = m_pFadeEnemyCharIndicatorVisualObj;
            ModifyParticleSize(go, 0.22222222222222f);
            SetParticleColor(m_pFadeEnemyCharIndicatorVisualObj, m_pDefaultEnemyCharCircleColor);

            CPoolerManager.Instance.ReturnParticleInstance(m_pFadeEnemyCharIndicatorVisualObj);
            m_pFadeEnemyCharIndicatorVisualObj = null;
        }
    }

    /// <summary>
    /// Sets the start size on one particle system per direct child: the child's own or, failing
    /// that, the one on its last grandchild, because each inner pass overwrites ps. A child with
    /// neither is skipped.
    /// </summary>
    void SetParticleSize(GameObject go, float size)
    {
        int k = go.transform.childCount;
        for (int i = 0; i < k; i++)
        {
            Transform tr1 = go.transform.GetChild(i);
            ParticleSystem ps = tr1.GetComponent<ParticleSystem>();
            if (ps == null)
            {
                int l = tr1.childCount;
                for (int j = 0; j < l; j++)
                {
                    ps = tr1.GetChild(j).GetComponent<ParticleSystem>();
                    if (ps == null)
                    {
                        continue;
                    }
                }
                if (ps == null)
                {
                    continue;
                }
            }
            ps.startSize = size;
        }
    }

    /// <summary>
    /// Same child search as SetParticleSize, scaling the current start size instead of replacing
    /// it.
    /// </summary>
    void ModifyParticleSize(GameObject go, float modify)
    {
        int k = go.transform.childCount;
        for (int i = 0; i < k; i++)
        {
            Transform tr1 = go.transform.GetChild(i);
            ParticleSystem ps = tr1.GetComponent<ParticleSystem>();
            if (ps == null)
            {
                int l = tr1.childCount;
                for (int j = 0; j < l; j++)
                {
                    ps = tr1.GetChild(j).GetComponent<ParticleSystem>();
                    if (ps == null)
                    {
                        continue;
                    }
                }
                if (ps == null)
                {
                    continue;
                }
            }

            ps.startSize *= modify;
        }
    }

    /// <summary>
    /// Same child search as SetParticleSize, setting the start color.
    /// </summary>
    void SetParticleColor(GameObject go, Color col)
    {
        int k = go.transform.childCount;
        for (int i = 0; i < k; i++)
        {
            Transform tr1 = go.transform.GetChild(i);
            ParticleSystem ps = tr1.GetComponent<ParticleSystem>();
            if (ps == null)
            {
                int l = tr1.childCount;
                for (int j = 0; j < l; j++)
                {
                    ps = tr1.GetChild(j).GetComponent<ParticleSystem>();
                    if (ps == null)
                    {
                        continue;
                    }
                }
                if (ps == null)
                {
                    continue;
                }
            }

            ps.startColor = col;
        }
    }

    /// <summary>
    /// Swaps the shader on one renderer: the first one found among the children for enemies, and
    /// the root's own renderer for the player's hero. Reading renderer.material gives that renderer
    /// its own material instance, so other characters keep theirs. The outline shader gets red for
    /// enemies or light blue otherwise, a thin outline width and a light factor of 0.75; other
    /// shaders get a light factor of 0.5. Nothing changes if the shader or the renderer is missing.
    /// </summary>
    void ChangeCharShader(GameObject go, string shaderPath, bool isEnemy)
    {
        Shader tempShader = Shader.Find(shaderPath);

        Renderer renderer = null;

        if (isEnemy)
        {
            renderer = go.GetComponentInChildren<Renderer>();
        }
        else
        {
            renderer = go.GetComponent<Renderer>();
        }

        if (renderer != null && tempShader != null)
        {
            renderer.material.shader = tempShader;
            renderer.material.SetFloat("_LightFactor", 0.5f);

            if (shaderPath.Equals("Moba/Outline"))
            {
                if (isEnemy)
                {
                    renderer.material.SetColor("_OutlineColor", new Vector4(1.00f, 0.00f, 0.00f, 1.00f));
                }
                else
                {
                    renderer.material.SetColor("_OutlineColor", new Vector4(0.32f, 0.72f, 0.95f, 1.00f));
                }

                renderer.material.SetFloat("_Outline", 0.00015f);
                renderer.material.SetFloat("_LightFactor", 0.75f);
            }
        }
    }
    #endregion

    #region Update
    /// <summary>
    /// Public per-frame entry. While the match is not playing or all control is disabled, it resets
    /// both states, clears the map collider and hides the indicators every frame. Otherwise the
    /// order matters: button state, pointer and snapping, release snapping, path, state machine,
    /// and last the indicators, which see the state the machine just chose.
    /// </summary>
    public void Update(float dt)
    {
        if (!CMatchManager.Instance.IsPlaying() || m_pInputController.DisableAllControl)
        {
            m_DoShow = true;
            m_eLogicState = ELogicState.IDLE;
            m_MouseState = EMouseState.IDLE;
            m_pMainMapCollider = null;

            HideReadyCharVisualization();
            HideMainCharVisualization();
            HideDirectionalLineVisualization();
            HideMarkerVisualization();
            HideForecastAttackEnemyVisualization();
            HideDirectionalCircleVisualization();
            HideEnemyCharVisualization();

            return;
        }

        UpdateMouseState();
        UpdateInput();
        UpdateVisualTouchPos();
        UpdateNodePosList();
        ProcessLogicalState();

        UpdateMainLogic(dt);
    }

    /// <summary>
    /// Reads button 0 only while stacks remain; with none left the state is frozen. A press returns
    /// early, so it stays MOUSE_DOWN for that frame. Holding the button gives MOVE, and a release
    /// in the same call overrides it to MOUSE_UP. Frames with no button event keep the previous
    /// value.
    /// </summary>
    void UpdateMouseState()
    {
        if (IsStackCountAvailable())
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_MouseState = EMouseState.MOUSE_DOWN;
                return;
            }
            else if (Input.GetMouseButton(0))
            {
                m_MouseState = EMouseState.MOVE;
            }
            if (Input.GetMouseButtonUp(0))
            {
                m_MouseState = EMouseState.MOUSE_UP;
            }
        }
    }

    /// <summary>
    /// On the release frame, keeps the pre-snap point as the start of the marker slide and snaps
    /// the logic point to the closest path node as its goal. This runs before ProcessLogicalState,
    /// so the drag state's release branch already sees the snapped point.
    /// </summary>
    void UpdateVisualTouchPos()
    {
        if (m_MouseState == EMouseState.MOUSE_UP && m_eLogicState != ELogicState.IDLE)
        {
            m_vLastVisualTouchPos = m_vVisualTouchPos;
            m_vVisualTouchPos = m_vLogicTouchPos;
            m_vVisualTouchPos = PathFindSystem.Instance.GetClosestNode(m_vVisualTouchPos, true, 2).Position;
            m_vNewVisualTouchPos = m_vVisualTouchPos;
        }
    }

    /// <summary>
    /// Keeps the path from the hero to the touch point current during a drag, for the line drawn
    /// along m_pNodePosList.
    /// </summary>
    void UpdateNodePosList()
    {
        if (m_eLogicState == ELogicState.DRAG_OWNER_MC)
        {
            if (IsEntityAvailable(m_pMainCharEntity))
            {
                PathFindSystem.Instance.FindWay(m_pMainCharEntity.GetPosition(), m_vVisualTouchPos, m_pNodePosList, (ushort)9999, false);
            }
        }
        else
        {
            m_pNodePosList.Clear();
        }
    }

    /// <summary>
    /// Advances at most one transition per frame. The four result states reset both states to IDLE
    /// only on the next frame, which gives the indicator steps one frame to react to the result.
    /// </summary>
    void ProcessLogicalState()
    {
        switch (m_eLogicState)
        {
            case ELogicState.IDLE:
            {
                if (m_MouseState == EMouseState.MOUSE_DOWN)
                {
                    m_vStartPos = m_vVisualTouchPos;

                    if (m_pTouchEntity != null)
                    {
                        if (m_pTouchEntity.GetTeam() == m_pInputController.GetTeam())
                        {
                            // Selection needs a living own-team entity whose Name contains h.
                            if (m_pTouchEntity.Name.Contains("h") && m_pTouchEntity.IsAlive())
                            {
                                m_pMainCharEntity = m_pTouchEntity;
                                m_eLogicState = ELogicState.SELECT_OWNER_MC;
                            }
                        }
                    }
                }
            }
            break;
            case ELogicState.SELECT_OWNER_MC:
            {
                if (m_MouseState == EMouseState.MOVE)
                {
                    float distBetween = Vector3.Distance(m_vStartPos, m_vVisualTouchPos);

                    // Any movement past the 0.01 tolerance from the press point starts a drag, as
                    // judged by JMathHelper.IsEqualFloat; coming back within it returns to select.
                    if (!JMathHelper.IsEqualFloat(distBetween, 0.0f, 0.01f))
                    {
                        m_eLogicState = ELogicState.DRAG_OWNER_MC;
                    }
                }
                if (m_MouseState == EMouseState.MOUSE_UP)
                {
                    m_eLogicState = ELogicState.CANCEL_SELECT;
                }
            }
            break;
            case ELogicState.DRAG_OWNER_MC:
            {
                if (m_MouseState == EMouseState.MOVE)
                {
                    float distBetween = Vector3.Distance(m_vStartPos, m_vVisualTouchPos);

                    if (JMathHelper.IsEqualFloat(distBetween, 0.0f, 0.01f))
                    {
                        m_eLogicState = ELogicState.SELECT_OWNER_MC;
                    }
                }
                if (m_MouseState == EMouseState.MOUSE_UP)
                {
                    m_DoShow = true;

                    m_vVisualTouchPos = PathFindSystem.Instance.GetClosestNode(m_vVisualTouchPos, true, 2).Position;

                    // A release within 20 pixels of a screen edge cancels the order and starts
                    // out-of-screen mode from the released point.
                    if (m_vMousePos.x <= 20f || m_vMousePos.x >= Screen.width - 20 || m_vMousePos.y <= 20f || m_vMousePos.y >= Screen.height - 20)
                    {
                        m_IsTouchPosOutOfScreen = true;
                        m_vOutOfScreenPos = m_vVisualTouchPos;

                        m_eLogicState = ELogicState.CANCEL_SELECT;
                    }
                    else if (m_pTouchEntity != null)
                    {
                        // During a drag, m_pTouchEntity comes from AutoSnapEnemy. Releasing on an
                        // enemy sends a target command, unless that enemy is already the hero's
                        // target, which cancels instead.
                        if (m_pTouchEntity.GetTeam() == m_pInputController.GetTeam() && m_pMainCharEntity.UDID == m_pTouchEntity.UDID)
                        {
                            m_eLogicState = ELogicState.CANCEL_SELECT;
                        }
                        else if (m_pTouchEntity.GetTeam() == m_pInputController.GetTeam())
                        {
                            m_eLogicState = ELogicState.SELECT_ALLY;
                        }
                        else if (m_pTouchEntity.GetTeam() != m_pInputController.GetTeam())
                        {
                            if (IsEntityAvailable(m_pMainCharEntity) && IsEntityAvailable(m_pTouchEntity))
                            {
                                if (m_pTouchEntity == m_pMainCharEntity.GetTargetEntity())
                                {
                                    m_eLogicState = ELogicState.CANCEL_SELECT;
                                }
                                else
                                {
                                    m_eLogicState = ELogicState.SELECT_OWNER_MC_ATTACK;

                                    m_pInputController.AddSelectTargetCommand(m_pMainCharEntity.UDID, m_pTouchEntity.UDID, ETargetType.ENEMY);
                                }
                            }
                            else
                            {
                                m_eLogicState = ELogicState.CANCEL_SELECT;
                            }
                        }
                    }
                    else
                    {
                        // With no unit under the release, a point within 15 units of the hero
                        // cancels. Otherwise a move command is sent with the ringed forecast
                        // target's UDID, or 0 when there is none.
                        if (Vector3.Distance(m_pMainCharEntity.UnityGameObject.transform.position, m_vVisualTouchPos) <= 15.00f)
                        {
                            m_eLogicState = ELogicState.CANCEL_SELECT;
                        }
                        else
                        {
                            ushort forecastAttackEnemyUDID = IsEntityAvailable(m_pForecastAttackEnemyEntity) ? m_pForecastAttackEnemyEntity.UDID : (ushort)0;

                            if (IsEntityAvailable(m_pMainCharEntity))
                            {
                                m_eLogicState = ELogicState.SELECT_OWNER_MC_MOVE;
                                m_pInputController.AddSelectPointCommand(m_pMainCharEntity.UDID, m_vVisualTouchPos, forecastAttackEnemyUDID);
                            }
                            else
                            {
                                m_eLogicState = ELogicState.CANCEL_SELECT;
                            }
                        }
                    }

                    m_MouseState = EMouseState.IDLE;
                }
            }
            break;
            case ELogicState.SELECT_OWNER_MC_MOVE:
            {
                m_MouseState = EMouseState.IDLE;
                m_eLogicState = ELogicState.IDLE;
            }
            break;
            case ELogicState.SELECT_OWNER_MC_ATTACK:
            {
                m_MouseState = EMouseState.IDLE;
                m_eLogicState = ELogicState.IDLE;
            }
            break;
            case ELogicState.SELECT_ALLY:
            {
                m_MouseState = EMouseState.IDLE;
                m_eLogicState = ELogicState.IDLE;
            }
            break;
            case ELogicState.CANCEL_SELECT:
            {
                m_MouseState = EMouseState.IDLE;
                m_eLogicState = ELogicState.IDLE;
            }
            break;
        }
    }
    #endregion

    #region state method
    /// <summary>
    /// True when the controller's countdown fill amount is 1 within 0.001.
    /// </summary>
    bool IsCommandCooldownFullyCharged()
    {
        if (JMathHelper.IsEqualFloat(m_pInputController.CommandCountdown.fillAmount, 1.00f, 0.001f))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stacks gate both reading the mouse button and showing the ready rings.
    /// </summary>
    bool IsStackCountAvailable()
    {
        if (m_pInputController.IsStackCountZero())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Null or dead counts as unavailable; most steps check their entities through this before
    /// using them.
    /// </summary>
    bool IsEntityAvailable(CEntity entity)
    {
        if (entity == null)
        {
            return false;
        }
        else
        {
            if (!entity.IsAlive())
            {
                return false;
            }
        }

        return true;
    }

    bool IsTouchPosOutOfScreen()
    {
        return m_IsTouchPosOutOfScreen;
    }
    #endregion
}
