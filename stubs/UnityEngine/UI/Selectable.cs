// Part of the plain stand-in of the Unity engine: Selectable, the base of the controls, with its states.
using System;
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
				ColorBlock block = new ColorBlock();
				block.m_NormalColor = Color.white;
				block.m_HighlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f);
				block.m_PressedColor = new Color(0.78f, 0.78f, 0.78f, 1f);
				block.m_DisabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);
				block.m_ColorMultiplier = 1f;
				block.m_FadeDuration = 0.1f;
				return block;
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

	// Only held: the stand-in moves no selection with keys or a pad.
	[Serializable]
	public struct Navigation
	{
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

		public Mode mode
		{
			get { return m_Mode; }
			set { m_Mode = value; }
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

	// The state comes from the pointer (down, over), the selection and interactable; each change goes through
	// DoStateTransition, which tints targetGraphic or swaps the image's sprite at once.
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
		private bool m_Down;

		[NonSerialized]
		private bool m_Over;

		[NonSerialized]
		private bool m_Selected;

		[NonSerialized]
		private SelectionState m_State;

		public Navigation navigation
		{
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; Refresh(true); }
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set { m_SpriteState = value; Refresh(true); }
		}

		// The Graphic of the same object when none was set.
		public Graphic targetGraphic
		{
			get
			{
				// In this stub a missing target is looked up with GetComponent on first read and
				// kept; Unity's getter only returns what was set.
				if (m_TargetGraphic == null)
				{
					m_TargetGraphic = GetComponent<Graphic>();
				}
				return m_TargetGraphic;
			}
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { m_TargetGraphic = value; }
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
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
				Refresh(false);
			}
		}

		protected SelectionState currentSelectionState
		{
			get { return m_State; }
		}

		// False when interactable is off here or on an enabled CanvasGroup above (up to one that ignores its parents).
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled)
					{
						continue;
					}
					if (!group.interactable)
					{
						return false;
					}
					if (group.ignoreParentGroups)
					{
						return true;
					}
				}
			}
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Refresh(true);
		}

		protected override void OnDisable()
		{
			m_Down = false;
			m_Over = false;
			m_Selected = false;
			m_State = SelectionState.Normal;
			base.OnDisable();
		}

		public virtual void Select()
		{
			if (EventSystem.current != null && !EventSystem.current.alreadySelecting)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (!IsInteractable())
			{
				return;
			}
			if (m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
			m_Down = true;
			Refresh(false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			m_Down = false;
			Refresh(false);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			m_Over = true;
			Refresh(false);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			m_Over = false;
			Refresh(false);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			m_Selected = true;
			Refresh(false);
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			m_Selected = false;
			Refresh(false);
		}

		private void Refresh(bool instant)
		{
			SelectionState state = SelectionState.Normal;
			if (!IsInteractable())
			{
				state = SelectionState.Disabled;
			}
			else if (m_Down)
			{
				state = SelectionState.Pressed;
			}
			else if (m_Over || m_Selected)
			{
				state = SelectionState.Highlighted;
			}
			if (instant || state != m_State)
			{
				DoStateTransition(state, instant);
			}
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			m_State = state;
			// Only ColorTint and SpriteSwap have an effect in this stub; with Animation nothing
			// happens, where Unity sets the matching state's trigger on an Animator.
			if (m_Transition == Transition.ColorTint && targetGraphic != null)
			{
				Color tint = state == SelectionState.Pressed ? m_Colors.pressedColor
					: state == SelectionState.Highlighted ? m_Colors.highlightedColor
					: state == SelectionState.Disabled ? m_Colors.disabledColor
					: m_Colors.normalColor;
				targetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
			}
			else if (m_Transition == Transition.SpriteSwap && image != null)
			{
				image.overrideSprite = state == SelectionState.Pressed ? m_SpriteState.pressedSprite
					: state == SelectionState.Highlighted ? m_SpriteState.highlightedSprite
					: state == SelectionState.Disabled ? m_SpriteState.disabledSprite
					: null;
			}
		}
	}
}
