// Part of the plain stand-in of the Unity engine: ExecuteEvents, which sends a UI event to the components that handle it.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>
		/// Each get here builds a new delegate, while Unity hands out one cached instance; for
		/// these pointer events a null eventData is also cast and handed on to the handler, where
		/// Unity's check throws.
		/// </summary>
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler
		{
			get { return (h, e) => h.OnPointerEnter((PointerEventData)e); }
		}

		public static EventFunction<IPointerExitHandler> pointerExitHandler
		{
			get { return (h, e) => h.OnPointerExit((PointerEventData)e); }
		}

		public static EventFunction<IPointerDownHandler> pointerDownHandler
		{
			get { return (h, e) => h.OnPointerDown((PointerEventData)e); }
		}

		public static EventFunction<IPointerUpHandler> pointerUpHandler
		{
			get { return (h, e) => h.OnPointerUp((PointerEventData)e); }
		}

		public static EventFunction<IPointerClickHandler> pointerClickHandler
		{
			get { return (h, e) => h.OnPointerClick((PointerEventData)e); }
		}

		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag
		{
			get { return (h, e) => h.OnInitializePotentialDrag((PointerEventData)e); }
		}

		public static EventFunction<IBeginDragHandler> beginDragHandler
		{
			get { return (h, e) => h.OnBeginDrag((PointerEventData)e); }
		}

		public static EventFunction<IDragHandler> dragHandler
		{
			get { return (h, e) => h.OnDrag((PointerEventData)e); }
		}

		public static EventFunction<IEndDragHandler> endDragHandler
		{
			get { return (h, e) => h.OnEndDrag((PointerEventData)e); }
		}

		public static EventFunction<IDropHandler> dropHandler
		{
			get { return (h, e) => h.OnDrop((PointerEventData)e); }
		}

		public static EventFunction<IScrollHandler> scrollHandler
		{
			get { return (h, e) => h.OnScroll((PointerEventData)e); }
		}

		public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler
		{
			get { return (h, e) => h.OnUpdateSelected(e); }
		}

		public static EventFunction<ISelectHandler> selectHandler
		{
			get { return (h, e) => h.OnSelect(e); }
		}

		public static EventFunction<IDeselectHandler> deselectHandler
		{
			get { return (h, e) => h.OnDeselect(e); }
		}

		public static EventFunction<ISubmitHandler> submitHandler
		{
			get { return (h, e) => h.OnSubmit(e); }
		}

		public static EventFunction<ICancelHandler> cancelHandler
		{
			get { return (h, e) => h.OnCancel(e); }
		}

		// Calls the function on each enabled component of target that implements T; true when there was one.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = HandlersOn<T>(target);
			foreach (T handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		// Sends the event to the first object, from root up through its parents, that handles T, and returns it.
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			if (handler != null)
			{
				Execute(handler, eventData, callbackFunction);
			}
			return handler;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return HandlersOn<T>(go).Count > 0;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
			{
				if (CanHandleEvent<T>(t.gameObject))
				{
					return t.gameObject;
				}
			}
			return null;
		}

		private static List<T> HandlersOn<T>(GameObject go)
		{
			List<T> handlers = new List<T>();
			// Unity also skips a GameObject that is not active in the hierarchy; here a handler
			// that is not a Behaviour is still found on such an object.
			if (go == null)
			{
				return handlers;
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				Behaviour behaviour = c as Behaviour;
				if (c is T && (behaviour == null || behaviour.isActiveAndEnabled))
				{
					handlers.Add((T)(object)c);
				}
			}
			return handlers;
		}
	}
}
