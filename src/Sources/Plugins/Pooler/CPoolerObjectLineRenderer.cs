/*
 * Pooled wrapper that copies its endpoints, node list, style and countdown into the
 * CCustomLineRenderer on the same GameObject during Init, then forwards each update to it. The
 * manager sets these public fields before calling Init. Without that component, Init stops after
 * the base setup and updates do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPoolerObjectLineRenderer : CPoolerObject {
    public CCustomLineRenderer lineRenderer;

    public Transform startTransform;
    public Transform endTransform;
    public Vector3 startPosition;
    public Vector3 endPosition;
    public List<Vector3> nodeList = new List<Vector3>();

    public CCustomLineRenderer.StyleLine styleLine;
    public float time;

    public override void Init ()
    {
        base.Init();

        lineRenderer = gameObject.GetComponent<CCustomLineRenderer>();

        if (lineRenderer == null) {
            return;
        }

        lineRenderer.startTransform     = startTransform;
        lineRenderer.endTransform       = endTransform;
        lineRenderer.startPosition      = startPosition;
        lineRenderer.endPosition        = endPosition;
        lineRenderer.nodeList           = nodeList;

        if(styleLine != CCustomLineRenderer.StyleLine.None)
        {
            lineRenderer.SetStyleLine(styleLine);
        }
        
        // Zero keeps the renderer's own timeCountdown.
        if(time != 0)
        {
            lineRenderer.timeCountdown = time;
        }

        lineRenderer.Init();
    }

    public override void UpdatePoolerObject ()
    {
        if (lineRenderer == null) {
            return;
        }

        lineRenderer.UpdateLineRenderer();
    }
}
