/*
 * Lets a UI element be dragged with the pointer, lifting it under panelParent while it moves and,
 * when the drag ends, putting it back under its original parent at its saved world position. The
 * static isBeingDragged exposes the element being dragged, and the object needs a CanvasGroup,
 * which both begin and end drag read.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CUGUIDraggable : MonoBehaviour , IBeginDragHandler ,IEndDragHandler , IDragHandler
{
	public static GameObject isBeingDragged = null;

	public Vector3 startPosition;

	public Transform startParent;

	public Canvas canvas;

	public Transform panelParent;

	public void OnBeginDrag(PointerEventData eventData)
	{
		isBeingDragged = this.gameObject;

		this.startPosition = this.transform.position;

		this.startParent = this.transform.parent;

		this.transform.SetParent(panelParent, false);

		// With raycast blocking off, pointer events reach the objects under the dragged item while
		// it moves.
		this.GetComponent<CanvasGroup>().blocksRaycasts = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector2 position;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvas.transform as RectTransform, Input.mousePosition,
		                                                        this.canvas.worldCamera, out position);

		this.transform.position = this.canvas.transform.TransformPoint(position);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		isBeingDragged = null;

		if (this.transform.parent != this.startParent)
		{
			this.transform.SetParent(this.startParent, false);

			this.transform.position = this.startPosition;
		}

		this.GetComponent<CanvasGroup>().blocksRaycasts = true;
	}
	
}
