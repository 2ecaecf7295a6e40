// Part of the plain stand-in of the Unity engine: Selectable, the base of the UI controls, with ColorBlock, SpriteState and Navigation.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		[SerializeField]
		private Color m_NormalColor;

		[SerializeField]
		private Color m_HighlightedColor;

		[SerializeField]
		private Color m_PressedColor;

		[SerializeField]
		private Color m_DisabledColor;

		[SerializeField]
		private float m_ColorMultiplier;

		[SerializeField]
		private float m_FadeDuration;

		public Color normalColor
		{
			get { return m_NormalColor; }
			set { m_NormalColor = value; }
		}

		public Color highlightedColor
		{
			get { return m_HighlightedColor; }
			set { m_HighlightedColor = value; }
		}

		public Color pressedColor
		{
			get { return m_PressedColor; }
			set { m_PressedColor = value; }
		}

		public Color disabledColor
		{
			get { return m_DisabledColor; }
			set { m_DisabledColor = value; }
		}

		public float colorMultiplier
		{
			get { return m_ColorMultiplier; }
			set { m_ColorMultiplier = value; }
		}

		public float fadeDuration
		{
			get { return m_FadeDuration; }
			set { m_FadeDuration = value; }
		}

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.m_NormalColor = new Color32(255, 255, 255, 255);
				c.m_HighlightedColor = new Color32(245, 245, 245, 255);
				c.m_PressedColor = new Color32(200, 200, 200, 255);
				c.m_DisabledColor = new Color32(200, 200, 200, 128);
				c.colorMultiplier = 1f;
				c.fadeDuration = 0.1f;
				return c;
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		[SerializeField]
		private Sprite m_HighlightedSprite;

		[SerializeField]
		private Sprite m_PressedSprite;

		[SerializeField]
		private Sprite m_DisabledSprite;

		public Sprite highlightedSprite
		{
			get { return m_HighlightedSprite; }
			set { m_HighlightedSprite = value; }
		}

		public Sprite pressedSprite
		{
			get { return m_PressedSprite; }
			set { m_PressedSprite = value; }
		}

		public Sprite disabledSprite
		{
			get { return m_DisabledSprite; }
			set { m_DisabledSprite = value; }
		}
	}

	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		[SerializeField]
		private Mode m_Mode;

		[SerializeField]
		private Selectable m_SelectOnUp;

		[SerializeField]
		private Selectable m_SelectOnDown;

		[SerializeField]
		private Selectable m_SelectOnLeft;

		[SerializeField]
		private Selectable m_SelectOnRight;

		public Mode mode
		{
			get { return m_Mode; }
			set { m_Mode = value; }
		}

		public Selectable selectOnUp
		{
			get { return m_SelectOnUp; }
			set { m_SelectOnUp = value; }
		}

		public Selectable selectOnDown
		{
			get { return m_SelectOnDown; }
			set { m_SelectOnDown = value; }
		}

		public Selectable selectOnLeft
		{
			get { return m_SelectOnLeft; }
			set { m_SelectOnLeft = value; }
		}

		public Selectable selectOnRight
		{
			get { return m_SelectOnRight; }
			set { m_SelectOnRight = value; }
		}

		public static Navigation defaultNavigation
		{
			get
			{
				Navigation navigation = new Navigation();
				navigation.m_Mode = Mode.Automatic;
				return navigation;
			}
		}
	}

	// Unity's interactable rules (CanvasGroups included), selection, pointer handlers and state transitions: a color
	// tint is set on the target graphic's CanvasRenderer at once, a sprite swap sets the image's overrideSprite.
	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		protected enum SelectionState
		{
			Normal,
			Highlighted,
			Pressed,
			Disabled
		}

		private static readonly List<Selectable> s_List = new List<Selectable>();

		[SerializeField]
		private Navigation m_Navigation = Navigation.defaultNavigation;

		[SerializeField]
		private Transition m_Transition = Transition.ColorTint;

		[SerializeField]
		private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

		[SerializeField]
		private SpriteState m_SpriteState;

		[SerializeField]
		private bool m_Interactable = true;

		[SerializeField]
		private Graphic m_TargetGraphic;

		[NonSerialized]
		private SelectionState m_CurrentSelectionState;

		[NonSerialized]
		private bool m_PointerInside;

		[NonSerialized]
		private bool m_PointerDown;

		[NonSerialized]
		private bool m_HasSelection;

		protected Selectable()
		{
		}

		public static List<Selectable> allSelectables
		{
			get { return s_List; }
		}

		public Navigation navigation
		{
			get { return m_Navigation; }
			set
			{
				m_Navigation = value;
				OnSetProperty();
			}
		}

		public Transition transition
		{
			get { return m_Transition; }
			set
			{
				m_Transition = value;
				OnSetProperty();
			}
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set
			{
				m_Colors = value;
				OnSetProperty();
			}
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set
			{
				m_SpriteState = value;
				OnSetProperty();
			}
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set
			{
				m_TargetGraphic = value;
				OnSetProperty();
			}
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
				{
					return;
				}
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
				OnSetProperty();
			}
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		private bool isPointerInside
		{
			get { return m_PointerInside; }
			set { m_PointerInside = value; }
		}

		private bool isPointerDown
		{
			get { return m_PointerDown; }
			set { m_PointerDown = value; }
		}

		private bool hasSelection
		{
			get { return m_HasSelection; }
			set { m_HasSelection = value; }
		}

		protected SelectionState currentSelectionState
		{
			get { return m_CurrentSelectionState; }
		}

		// In the editor Unity points a new Selectable at the Graphic beside it; the stand-in's views are built
		// without the editor, so it does that here.
		protected override void Awake()
		{
			if (m_TargetGraphic == null)
			{
				m_TargetGraphic = GetComponent<Graphic>();
			}
		}

		protected override void OnCanvasGroupChanged()
		{
			OnSetProperty();
		}

		// Interactable when the flag is set and no enabled CanvasGroup above forbids it (up to one that ignores its
		// parent groups).
		public virtual bool IsInteractable()
		{
			return m_Interactable && InteractableByGroups();
		}

		private bool InteractableByGroups()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable)
					{
						return false;
					}
					stop |= group.ignoreParentGroups;
				}
				if (stop)
				{
					break;
				}
			}
			return true;
		}

		protected override void OnDidApplyAnimationProperties()
		{
			OnSetProperty();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_List.Contains(this))
			{
				s_List.Add(this);
			}
			m_CurrentSelectionState = hasSelection ? SelectionState.Highlighted : SelectionState.Normal;
			InternalEvaluateAndTransitionToSelectionState(true);
		}

		private void OnSetProperty()
		{
			InternalEvaluateAndTransitionToSelectionState(false);
		}

		protected override void OnDisable()
		{
			s_List.Remove(this);
			InstantClearState();
			base.OnDisable();
		}

		protected virtual void InstantClearState()
		{
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
			switch (m_Transition)
			{
				case Transition.ColorTint:
					StartColorTween(Color.white, true);
					break;
				case Transition.SpriteSwap:
					DoSpriteSwap(null);
					break;
			}
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			Color tintColor;
			Sprite transitionSprite;
			switch (state)
			{
				case SelectionState.Normal:
					tintColor = m_Colors.normalColor;
					transitionSprite = null;
					break;
				case SelectionState.Highlighted:
					tintColor = m_Colors.highlightedColor;
					transitionSprite = m_SpriteState.highlightedSprite;
					break;
				case SelectionState.Pressed:
					tintColor = m_Colors.pressedColor;
					transitionSprite = m_SpriteState.pressedSprite;
					break;
				case SelectionState.Disabled:
					tintColor = m_Colors.disabledColor;
					transitionSprite = m_SpriteState.disabledSprite;
					break;
				default:
					tintColor = Color.black;
					transitionSprite = null;
					break;
			}
			if (gameObject.activeInHierarchy)
			{
				switch (m_Transition)
				{
					case Transition.ColorTint:
						StartColorTween(tintColor * m_Colors.colorMultiplier, instant);
						break;
					case Transition.SpriteSwap:
						DoSpriteSwap(transitionSprite);
						break;
				}
			}
		}

		private void StartColorTween(Color targetColor, bool instant)
		{
			if (m_TargetGraphic == null)
			{
				return;
			}
			m_TargetGraphic.CrossFadeColor(targetColor, instant ? 0f : m_Colors.fadeDuration, true, true);
		}

		private void DoSpriteSwap(Sprite newSprite)
		{
			if (image == null)
			{
				return;
			}
			image.overrideSprite = newSprite;
		}

		protected bool IsHighlighted(BaseEventData eventData)
		{
			if (!IsActive() || IsPressed())
			{
				return false;
			}
			bool selected = hasSelection;
			PointerEventData pointerData = eventData as PointerEventData;
			if (pointerData != null)
			{
				selected |= (isPointerDown && !isPointerInside && pointerData.pointerPress == gameObject)
					|| (!isPointerDown && isPointerInside && pointerData.pointerPress == gameObject)
					|| (!isPointerDown && isPointerInside && pointerData.pointerPress == null);
			}
			else
			{
				selected |= isPointerInside;
			}
			return selected;
		}

		protected bool IsPressed()
		{
			return IsActive() && isPointerInside && isPointerDown;
		}

		protected void UpdateSelectionState(BaseEventData eventData)
		{
			if (IsPressed())
			{
				m_CurrentSelectionState = SelectionState.Pressed;
				return;
			}
			if (IsHighlighted(eventData))
			{
				m_CurrentSelectionState = SelectionState.Highlighted;
				return;
			}
			m_CurrentSelectionState = SelectionState.Normal;
		}

		private void EvaluateAndTransitionToSelectionState(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			UpdateSelectionState(eventData);
			InternalEvaluateAndTransitionToSelectionState(false);
		}

		private void InternalEvaluateAndTransitionToSelectionState(bool instant)
		{
			SelectionState transitionState = m_CurrentSelectionState;
			if (IsActive() && !IsInteractable())
			{
				transitionState = SelectionState.Disabled;
			}
			DoStateTransition(transitionState, instant);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
			isPointerDown = true;
			EvaluateAndTransitionToSelectionState(eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			isPointerDown = false;
			EvaluateAndTransitionToSelectionState(eventData);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
			EvaluateAndTransitionToSelectionState(eventData);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
			EvaluateAndTransitionToSelectionState(eventData);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
			EvaluateAndTransitionToSelectionState(eventData);
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
			EvaluateAndTransitionToSelectionState(eventData);
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
			{
				return;
			}
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}
}
