// Part of the plain stand-in of the Unity engine: InputField, an editable text shown on its Text component.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// No keyboard: the host focuses the field (a tap), sets text and ends the edit (StandaloneInputModule.Type).
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		public enum LineType
		{
			SingleLine,
			MultiLineSubmit,
			MultiLineNewline
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private const string EmailSymbols = "!#$%&'*+-/=?^_`{|}~.";

		[SerializeField]
		private Text m_TextComponent;

		[SerializeField]
		private Graphic m_Placeholder;

		[SerializeField]
		private ContentType m_ContentType = ContentType.Standard;

		[SerializeField]
		private LineType m_LineType = LineType.SingleLine;

		[SerializeField]
		private int m_CharacterLimit;

		[SerializeField]
		private bool m_ReadOnly;

		[SerializeField]
		private char m_AsteriskChar = '*';

		[SerializeField]
		private string m_Text = string.Empty;

		[SerializeField]
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		[SerializeField]
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		[NonSerialized]
		private bool m_Focused;

		// What the content type, the line type and the limit allow of the value; onValueChanged when it changes.
		public string text
		{
			get { return m_Text; }
			set
			{
				string kept = Filter(value);
				if (kept == m_Text)
				{
					return;
				}
				m_Text = kept;
				ShowText();
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public bool isFocused
		{
			get { return m_Focused; }
		}

		public Text textComponent
		{
			get { return m_TextComponent; }
			set { m_TextComponent = value; ShowText(); }
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set { m_Placeholder = value; ShowText(); }
		}

		public ContentType contentType
		{
			get { return m_ContentType; }
			// This stub leaves lineType as it was; Unity makes every content type except Standard,
			// Autocorrected and Custom single-line.
			set { m_ContentType = value; text = m_Text; ShowText(); }
		}

		public LineType lineType
		{
			get { return m_LineType; }
			set { m_LineType = value; text = m_Text; }
		}

		public bool multiLine
		{
			get { return m_LineType != LineType.SingleLine; }
		}

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set { m_CharacterLimit = Math.Max(0, value); text = m_Text; }
		}

		public bool readOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}

		public char asteriskChar
		{
			get { return m_AsteriskChar; }
			set { m_AsteriskChar = value; ShowText(); }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>
		/// This stub focuses the field at once. Unity only flags the field here and focuses it on a
		/// later update.
		/// </summary>
		public void ActivateInputField()
		{
			if (m_Focused || !IsActive() || !IsInteractable())
			{
				return;
			}
			m_Focused = true;
			EventSystem system = EventSystem.current;
			if (system != null && system.currentSelectedGameObject != gameObject)
			{
				system.SetSelectedGameObject(gameObject);
			}
		}

		// Ends the edit: onEndEdit gets the text.
		public void DeactivateInputField()
		{
			if (!m_Focused)
			{
				return;
			}
			m_Focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		/// <summary>
		/// Any pointer button activates the field here; Unity reacts only to the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			ActivateInputField();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			ShowText();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}

		// The text component shows the value (a password as asterisks); the placeholder shows while it is empty.
		private void ShowText()
		{
			if (m_TextComponent != null)
			{
				m_TextComponent.text = m_ContentType == ContentType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
			}
			if (m_Placeholder != null)
			{
				m_Placeholder.enabled = m_Text.Length == 0;
			}
		}

		private string Filter(string value)
		{
			StringBuilder kept = new StringBuilder();
			foreach (char c in value ?? string.Empty)
			{
				if (m_CharacterLimit > 0 && kept.Length >= m_CharacterLimit)
				{
					break;
				}
				// This stub drops '\n' and '\r' from single-line text; Unity's text setter drops
				// '\n' and '\t' instead.
				if ((c == '\n' || c == '\r') && m_LineType == LineType.SingleLine)
				{
					continue;
				}
				char accepted = Accept(kept, c);
				if (accepted != '\0')
				{
					kept.Append(accepted);
				}
			}
			return kept.ToString();
		}

		// The character as the content type takes it, or '\0' when it refuses it.
		private char Accept(StringBuilder before, char c)
		{
			bool digit = c >= '0' && c <= '9';
			bool letter = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
			string typed = before.ToString();
			switch (m_ContentType)
			{
				case ContentType.IntegerNumber:
					return digit || (c == '-' && before.Length == 0) ? c : '\0';
				case ContentType.DecimalNumber:
					return digit || (c == '-' && before.Length == 0) || (c == '.' && typed.IndexOf('.') < 0) ? c : '\0';
				case ContentType.Pin:
					return digit ? c : '\0';
				case ContentType.Alphanumeric:
					return digit || letter ? c : '\0';
				case ContentType.Name:
					if (char.IsLetter(c))
					{
						bool wordStart = before.Length == 0 || before[before.Length - 1] == ' ';
						return wordStart ? char.ToUpperInvariant(c) : c;
					}
					return (c == ' ' || c == '\'') && before.Length > 0 && before[before.Length - 1] != c ? c : '\0';
				case ContentType.EmailAddress:
					return digit || letter || EmailSymbols.IndexOf(c) >= 0 || (c == '@' && typed.IndexOf('@') < 0) ? c : '\0';
				default:
					return c;
			}
		}
	}
}
