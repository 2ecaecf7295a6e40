/*
 * Draws an animated beam between two points with a Unity LineRenderer, advanced by
 * Time.fixedDeltaTime on each UpdateLineRenderer call after Init. styleLine decides whether each
 * end follows a Transform or a stored Vector3. While rendering, the ends track those sources.
 * After a Normal stop, the ends slide together at speed until under 1 unit apart, and the object
 * then goes back to the CPoolerManager line pool. A countdown timer, the willStop distance check
 * or an inactive end Transform can trigger StopRendering. Its styleStop picks an immediate return,
 * an alpha fade, or that collapse. An optional end particle is spawned once per run and kept on
 * endPosition.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class CCustomLineRenderer : MonoBehaviour{

    /// <summary>
    /// Set only by StopRenderingManual; it makes the collapse after a stop use posRen instead of
    /// the automatic direction.
    /// </summary>
    private bool isManual;
    /// <summary>
    /// True from Init until a stop. While true, ends follow their Transforms; once false, Rendering
    /// moves the ends toward each other.
    /// </summary>
    private bool isRendering;
    private bool willStop;
    /// <summary>
    /// Set by a StopFade stop. It blocks further StopRendering calls and new end particles until
    /// the object is returned.
    /// </summary>
    private bool isFading;

	/// <summary>
	/// Endpoint distance taken at the start of Rendering, before this call moves anything, so the
	/// checks that use it lag one call behind.
	/// </summary>
	private float distance;

    public Transform startTransform;
    public Transform endTransform;
    public Vector3 startPosition;
    public Vector3 midPosition;
    public Vector3 endPosition;
    private LineRenderer lineRenderer;

    public float beamScale = 1f;
    /// <summary>
    /// With more than one entry the line is drawn through these points instead of straight to
    /// endPosition.
    /// </summary>
    public List<Vector3> nodeList = new List<Vector3>();

    private int frameNo = 0;
    private int FrameTimerID = 1;

    public AnimationCurve sizeCurve;
    public bool AnimateUV = true;
    /// <summary>
    /// Scroll rate of the texture offset per second of Time.time. A negative value scrolls toward
    /// decreasing U.
    /// </summary>
    public float UVTime = -6f;
    /// <summary>
    /// Units moved per call during the collapse, scaled by Time.fixedDeltaTime.
    /// </summary>
    public float speed = 100f;
    private float beamLength;
    private float initialBeamOffset;

    public float timeCountdown;
    private JCore.JTimer timerCountdown;
    public float timeFade;

    public Color color;

    public bool OneShot = false;

    public StyleAnim styleAnim;
    private PositionRendering posRen;

    /// <summary>
    /// Number of horizontal bands the texture is split into for VerticleOffset; it is zeroed on
    /// stop.
    /// </summary>
    public float offsetCount;
    public float offsetCountdown;
    private float offsetValue;
    private JCore.JTimer offsetTimer;

    public StyleLine styleLine;
    public StyleStop styleStop;

    public string particleEnd;
    public GameObject goParticleEnd;
    public bool isSpawn = false;

    public enum PositionRendering
    {
        Start = 0,
        Mid,
        End
    }

    public enum StyleAnim
    {
        Normal = 0,
        VerticleOffset,
    }

    public enum StyleLine
    {
        None = 0,
        TransTrans,
        PosPos,
        TransPos,
        PosTrans,
    }

    public enum StyleStop
    {
        Normal = 0,
        StopImmediate,
        StopFade,
    }

    public void Init()
    {
        lineRenderer = GetComponent<LineRenderer>();

        // A random phase of 0 to 5 is added to the UV scroll, so beams started in the same frame
        // do not scroll in step.
        initialBeamOffset = CGameUtility.RandomInRange(0f, 5f);

        isRendering = true;

        timerCountdown = new JCore.JTimer();
        // A timeCountdown of 0 or less leaves the timer unset, and UpdateLineRenderer skips it, so
        // the line runs until stopped from outside.
        if (timeCountdown > 0)
        {
            timerCountdown.SetCountDown(timeCountdown);
        }

        if (styleAnim == StyleAnim.VerticleOffset)
        {
            offsetTimer = new JCore.JTimer();
            if (offsetCountdown > 0)
            {
                offsetTimer.SetCountDown(offsetCountdown);
            }
        }

        // Pooled instances are reused, so the flags left by a previous stop must be cleared for
        // drawing to start again.
        isManual = false;
        willStop = false;
        isFading = false;

        posRen = PositionRendering.End;

        // Tweens the line's start and end colours from color to the same RGB at full alpha over
        // timeFade, which fades the beam in when color is translucent.
        lineRenderer.DOColor(new Color2(color, color), new Color2(new Color(color.r, color.g, color.b, 1f), new Color(color.r, color.g, color.b, 1f)), timeFade);
    }

    public void UpdateLineRenderer()
    {
        // OneShot lines never run Rendering here, so positions, UVs and vertices stay as they are,
        // while the timers below still run.
        if (!OneShot)
        {
            Rendering();
        }

        if (timeCountdown > 0)
        {
            timerCountdown.Update(Time.fixedDeltaTime);
            if (timerCountdown.IsJustDone())
            {
                StopRendering();
            }
        }

        if (styleAnim == StyleAnim.VerticleOffset)
        {
            if (offsetCountdown > 0)
            {
                offsetTimer.Update(Time.fixedDeltaTime);
                if (offsetTimer.IsJustDone())
                {
                    // Steps the vertical texture band. With offsetCount 4, offsetValue goes 0.25,
                    // 0.5, 0.75, 1.0, then 1.25 wraps to 0. An offsetCount of 0 gives infinity,
                    // which the wrap also resets to 0.
                    offsetValue += 1.0f / offsetCount;
                    if (offsetValue > 1f)
                    {
                        offsetValue = 0f;
                    }
                    // Restarts the interval so the band keeps advancing every offsetCountdown
                    // seconds.
                    offsetTimer.SetCountDown(offsetCountdown);
                }
            }
        }
    }

    private void Rendering()
    {
        distance = Vector3.Distance(startPosition, endPosition);
        // Once armed by SetWillStop, the line stops as soon as its ends were within 30 units at
        // the start of this call.
        if (willStop && distance < 30f)
        {
            StopRendering();
        }

        if (startTransform != null && endTransform != null)
        {
            if (styleLine == StyleLine.TransTrans)
            {
                // A TransTrans line stops as soon as either end's GameObject is inactive.
                if (!startTransform.gameObject.activeSelf || !endTransform.gameObject.activeSelf)
                {
                    StopRendering();
                }
            }
        }

        if (isRendering)
        {
            // Only Transform-backed ends are refreshed. Pos ends keep whatever the caller stored,
            // and PosPos or None moves neither end.
            switch (styleLine)
            {
                case StyleLine.TransPos:
                    startPosition = startTransform.position;
                    break;
                case StyleLine.PosTrans:
                    endPosition = endTransform.position;
                    break;
                case StyleLine.TransTrans:
                    startPosition = startTransform.position;
                    endPosition = endTransform.position;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // StopRenderingManual collapses toward the requested point. The automatic branch
            // ignores posRen and picks the direction from styleLine and from which end Transforms
            // are inactive.
            if (isManual)
            {
                switch (posRen)
                {
                    case PositionRendering.Start:
                        RenderingToStartPos();
                        break;
                    case PositionRendering.Mid:
                        RenderingToMidPos();
                        break;
                    case PositionRendering.End:
                        RenderingToEndPos();
                        break;
                }
            }
            else
            {
                if (styleLine != StyleLine.TransTrans)
                {
                    RenderingToEndPos();
                }
                else
                {
                    // Both ends gone shrinks the line to its midpoint, a missing end shrinks it
                    // back to the start, and otherwise the start moves to the end.
                    if (!startTransform.gameObject.activeSelf && !endTransform.gameObject.activeSelf)
                    {
                        RenderingToMidPos();
                    }
                    else if (!endTransform.gameObject.activeSelf)
                    {
                        RenderingToStartPos();
                    }
                    else
                    {
                        RenderingToEndPos();
                    }
                }
            }

            // Uses the pre-move distance, so the return happens one call after the ends come
            // within 1 unit. The method does not exit here, and the rest of this call still runs.
            if (distance < 1f)
            {
                CPoolerManager.Instance.ReturnLineRenderer(gameObject);
            }
        }

        float tiling = distance * (beamScale / 10);
        // Tiling is length times beamScale over 10. For example, a 50 unit beam with beamScale 1
        // repeats the texture 5 times.
        beamLength = Vector3.Distance(startPosition, endPosition);
        tiling = beamLength * (beamScale / 10); //Length * beamScale / 10 will give you the correct tile

        switch (styleAnim)
        {
            case StyleAnim.Normal:
                // C# % keeps the sign of the dividend, so the offset stays in (-50, 50). For
                // example, Time.time 10, UVTime -6 and phase 2 give -58 % 50 = -8.
                if (AnimateUV)
                {
                    //Offsets the Texture to Give the Animation Effect
                    lineRenderer.material.SetTextureOffset("_MainTex", new Vector2((Time.time * UVTime + initialBeamOffset) % 50, 0));
                }
                lineRenderer.material.SetTextureScale("_MainTex", new Vector2(tiling, 1)); //Breaks the Texture Apart depending on Length Scale
                break;
            // Treats the texture as offsetCount stacked bands. The V scale shows one band,
            // offsetValue picks which one, and U is not tiled by length.
            case StyleAnim.VerticleOffset:
                if (AnimateUV)
                {
                    lineRenderer.material.SetTextureOffset("_MainTex", new Vector2((Time.time * UVTime + initialBeamOffset) % 50, offsetValue));
                }
                // Skipped when offsetCount is 0, which is always the case after a stop.
                if (offsetCount > 0)
                {
                    lineRenderer.material.SetTextureScale("_MainTex", new Vector2(1f, 1f / offsetCount));
                }
                break;
            default:
                break;
        }

        // The vertex count is nodes plus one: the start, then nodes 0 to Count-2, then the last
        // node. For example, 3 nodes give 4 vertices (start, n0, n1, n2), and endPosition is not
        // drawn.
        if (nodeList.Count > 1)
        {
            var index = nodeList.Count + 1;
            lineRenderer.SetVertexCount(index);
            lineRenderer.SetPosition(0, startPosition);
            for (int i = 1; i <= nodeList.Count - 1; i++)
            {
                index = i;
                lineRenderer.SetPosition(index, nodeList[i - 1]);
            }
            index = nodeList.Count;
            lineRenderer.SetPosition(index, nodeList[nodeList.Count - 1]);
        }
        else
        {
            // An empty or single-entry nodeList draws a straight two-vertex line.
            lineRenderer.SetVertexCount(2);
            lineRenderer.SetPosition(0, startPosition);
            lineRenderer.SetPosition(1, endPosition);
        }

        if (!isSpawn && isRendering && !isFading)
        {
            // particleEnd has the form "name-number". The text before the first '-' is passed as
            // the id, and the second part must parse as an int, or int.Parse throws.
            if (particleEnd.Length > 0)
            {
                goParticleEnd = CPoolerManager.Instance.UseParticle(endPosition, particleEnd.Split('-')[0], int.Parse(particleEnd.Split('-')[1]), false);
                // Prevents a spawn on every call. The flag is cleared by both stop methods.
                isSpawn = true;
            }
        }
        // The particle follows the end each call, including while the line collapses.
        if (goParticleEnd != null)
        {
            goParticleEnd.transform.position = endPosition;
        }
    }

    public void SetColor(Color color)
    {
        // Sets the shader's _TintColor property, which is separate from the LineRenderer vertex
        // colours tweened by DOColor.
        lineRenderer.material.SetColor("_TintColor", color);
    }

    public void StopRendering(PositionRendering posren = PositionRendering.End)
    {
        // Once a fade has started, further calls are ignored, so several stop triggers in one call
        // do not restart the tween. Normal stops do not set this guard.
        if (isFading)
        {
            return;
        }

        // The end particle is released in every stop style before the style-specific handling.
        CPoolerManager.Instance.ReturnParticle(goParticleEnd);
        goParticleEnd = null;
        isSpawn = false;

        switch (styleStop)
        {
            case StyleStop.StopImmediate:
                CPoolerManager.Instance.ReturnLineRenderer(gameObject);
                break;
            case StyleStop.StopFade:
                // Tweens alpha to 0 over timeFade, and CompleteLine then returns the object to the
                // pool.
                isFading = true;
                lineRenderer.DOColor(new Color2(color, color), new Color2(new Color(color.r, color.g, color.b, 0f), new Color(color.r, color.g, color.b, 0f)), timeFade).OnComplete(CompleteLine);
                break;
            default:
            case StyleStop.Normal:
                // Stores posren, but isManual is false, so Rendering takes the automatic collapse
                // branch.
                posRen = posren;
                isManual = false;
                isRendering = false;
                // Zeroing these halts the band stepping in UpdateLineRenderer and the band scale
                // in Rendering.
                offsetCount = 0;
                offsetCountdown = 0;
                break;
        }
    }

    private void CompleteLine()
    {
        CPoolerManager.Instance.ReturnLineRenderer(gameObject);
    }

    public void StopRenderingManual(PositionRendering posren = PositionRendering.End)
    {
        // Unlike StopRendering, this ignores styleStop and isFading and always collapses toward
        // posren.
        CPoolerManager.Instance.ReturnParticle(goParticleEnd);
        goParticleEnd = null;
        isSpawn = false;

        posRen = posren;
        isManual = true;
        isRendering = false;
        offsetCount = 0;
        offsetCountdown = 0;
    }

    public void SetWillStop(bool value)
    {
        // Arms the 30 unit distance check in Rendering.
        willStop = value;
    }

    public void SetStyleStop(StyleStop style)
    {
        styleStop = style;
    }

    public void SetStyleLine(StyleLine style)
    {
        styleLine = style;
    }

    public void SetStyleAnim(StyleAnim style)
    {
        styleAnim = style;
    }

    private void RenderingToEndPos()
    {
        // For end-tracking styles the target keeps following endTransform while the start chases
        // it. For example, speed 100 with a fixed step of 0.02 moves 2 units per call.
        if (styleLine == StyleLine.PosTrans || styleLine == StyleLine.TransTrans)
        {
            endPosition = endTransform.position;
            startPosition = Vector3.MoveTowards(startPosition, endPosition, speed * Time.fixedDeltaTime);
        }
        else
        {
            startPosition = Vector3.MoveTowards(startPosition, endPosition, speed * Time.fixedDeltaTime);
        }
    }

    private void RenderingToStartPos()
    {
        // The start keeps following its Transform while the end slides back to it.
        if (styleLine == StyleLine.TransPos || styleLine == StyleLine.TransTrans)
        {
            startPosition = startTransform.position;
        }

        endPosition = Vector3.MoveTowards(endPosition, startPosition, speed * Time.fixedDeltaTime);
    }

    private void RenderingToMidPos()
    {
        // The midpoint is recomputed every call, so both ends close in by up to one step each
        // toward a moving centre.
        midPosition = (endPosition + startPosition) / 2;
        startPosition = Vector3.MoveTowards(startPosition, midPosition, speed * Time.fixedDeltaTime);
        endPosition = Vector3.MoveTowards(endPosition, midPosition, speed * Time.fixedDeltaTime);
    }
}
