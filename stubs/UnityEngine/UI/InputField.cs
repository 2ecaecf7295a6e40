// Part of the plain stand-in of the Unity engine: InputField, with Unity's validation, focus and end-edit events; the host types by setting text.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Setting text validates it (content type, characterLimit, onValidateInput), shows it on the text component and
	// raises onValueChanged; a click, a submit, selection or ActivateInputField focuses the field, and
	// DeactivateInputField ends the edit and raises onEndEdit. There is no on-screen keyboard.
	public class InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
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

		public enum InputType
		{
			Standard,
			AutoCorrect,
			Password
		}

		public enum CharacterValidation
		{
			None,
			Integer,
			Decimal,
			Alphanumeric,
			Name,
			EmailAddress
		}

		public enum LineType
		{
			SingleLine,
			MultiLineSubmit,
			MultiLineNewline
		}

		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private const string kEmailSpecialCharacters = "!#$%&'*+-/=?^_`{|}~";

		[SerializeField]
		protected Text m_TextComponent;

		[SerializeField]
		protected Graphic m_Placeholder;

		[SerializeField]
		private ContentType m_ContentType = ContentType.Standard;

		[SerializeField]
		private InputType m_InputType = InputType.Standard;

		[SerializeField]
		private char m_AsteriskChar = '*';

		[SerializeField]
		private LineType m_LineType = LineType.SingleLine;

		[SerializeField]
		private CharacterValidation m_CharacterValidation = CharacterValidation.None;

		[SerializeField]
		private int m_CharacterLimit;

		[SerializeField]
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		[SerializeField]
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		[NonSerialized]
		private OnValidateInput m_OnValidateInput;

		[SerializeField]
		protected string m_Text = string.Empty;

		[NonSerialized]
		private bool m_AllowInput;

		[NonSerialized]
		private bool m_WasCanceled;

		[NonSerialized]
		private string m_OriginalText = string.Empty;

		protected InputField()
		{
		}

		public string text
		{
			get { return m_Text; }
			set { SetText(value); }
		}

		public bool isFocused
		{
			get { return m_AllowInput; }
		}

		public Text textComponent
		{
			get { return m_TextComponent; }
			set
			{
				m_TextComponent = value;
				UpdateLabel();
			}
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set
			{
				m_Placeholder = value;
				UpdateLabel();
			}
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

		public OnValidateInput onValidateInput
		{
			get { return m_OnValidateInput; }
			set { m_OnValidateInput = value; }
		}

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
				{
					SetText(m_Text);
				}
			}
		}

		public ContentType contentType
		{
			get { return m_ContentType; }
			set
			{
				m_ContentType = value;
				EnforceContentType();
			}
		}

		public LineType lineType
		{
			get { return m_LineType; }
			set
			{
				m_LineType = value;
				SetToCustomIfContentTypeIsNot(ContentType.Standard, ContentType.Autocorrected);
			}
		}

		public InputType inputType
		{
			get { return m_InputType; }
			set
			{
				m_InputType = value;
				SetToCustom();
			}
		}

		public CharacterValidation characterValidation
		{
			get { return m_CharacterValidation; }
			set
			{
				m_CharacterValidation = value;
				SetToCustom();
			}
		}

		public char asteriskChar
		{
			get { return m_AsteriskChar; }
			set
			{
				m_AsteriskChar = value;
				UpdateLabel();
			}
		}

		// In the editor Unity's default input field comes with its Text and Placeholder wired; the stand-in's views
		// are built without the editor, so the field finds the children of those names here.
		protected override void Awake()
		{
			base.Awake();
			foreach (Graphic g in GetComponentsInChildren<Graphic>(true))
			{
				if (g.gameObject == gameObject)
				{
					continue;
				}
				if (m_TextComponent == null && g.name == "Text" && g is Text)
				{
					m_TextComponent = (Text)g;
				}
				else if (m_Placeholder == null && g.name == "Placeholder")
				{
					m_Placeholder = g;
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Text == null)
			{
				m_Text = string.Empty;
			}
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}

		private void SetText(string value)
		{
			if (text == value)
			{
				return;
			}
			if (value == null)
			{
				value = string.Empty;
			}
			value = value.Replace("\0", string.Empty);
			if (m_LineType == LineType.SingleLine)
			{
				value = value.Replace("\n", string.Empty).Replace("\t", string.Empty);
			}
			if (onValidateInput != null || characterValidation != CharacterValidation.None)
			{
				OnValidateInput validate = onValidateInput != null ? onValidateInput : Validate;
				StringBuilder validated = new StringBuilder();
				foreach (char c in value)
				{
					if (m_CharacterLimit > 0 && validated.Length >= m_CharacterLimit)
					{
						break;
					}
					char accepted = validate(validated.ToString(), validated.Length, c);
					if (accepted != 0)
					{
						validated.Append(accepted);
					}
				}
				m_Text = validated.ToString();
			}
			else
			{
				m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
			}
			SendOnValueChangedAndUpdateLabel();
		}

		private void SendOnValueChangedAndUpdateLabel()
		{
			SendOnValueChanged();
			UpdateLabel();
		}

		private void SendOnValueChanged()
		{
			if (m_OnValueChanged != null)
			{
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		protected void SendOnSubmit()
		{
			if (m_OnEndEdit != null)
			{
				m_OnEndEdit.Invoke(m_Text);
			}
		}

		// Shows the text (as asterisks for a password) on the text component; the placeholder shows while it is empty.
		protected void UpdateLabel()
		{
			if (m_TextComponent != null)
			{
				m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
			}
			if (m_Placeholder != null)
			{
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			}
		}

		protected char Validate(string text, int pos, char ch)
		{
			if (characterValidation == CharacterValidation.None || !enabled)
			{
				return ch;
			}
			if (characterValidation == CharacterValidation.Integer || characterValidation == CharacterValidation.Decimal)
			{
				bool cursorBeforeDash = pos == 0 && text.Length > 0 && text[0] == '-';
				if (!cursorBeforeDash)
				{
					if (ch >= '0' && ch <= '9')
					{
						return ch;
					}
					if (ch == '-' && pos == 0)
					{
						return ch;
					}
					if (ch == '.' && characterValidation == CharacterValidation.Decimal && !text.Contains("."))
					{
						return ch;
					}
				}
			}
			else if (characterValidation == CharacterValidation.Alphanumeric)
			{
				if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
				{
					return ch;
				}
			}
			else if (characterValidation == CharacterValidation.Name)
			{
				char lastChar = text.Length > 0 ? text[Mathf.Clamp(pos - 1, 0, text.Length - 1)] : ' ';
				if (char.IsLetter(ch))
				{
					if (char.IsLower(ch) && lastChar == ' ')
					{
						return char.ToUpper(ch);
					}
					if (char.IsUpper(ch) && lastChar != ' ' && lastChar != '\'')
					{
						return char.ToLower(ch);
					}
					return ch;
				}
				if (ch == '\'' && lastChar != ' ' && lastChar != '\'' && !text.Contains("'"))
				{
					return ch;
				}
				if (ch == ' ' && lastChar != ' ' && lastChar != '\'')
				{
					return ch;
				}
			}
			else if (characterValidation == CharacterValidation.EmailAddress)
			{
				if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
				{
					return ch;
				}
				if (ch == '@' && text.IndexOf('@') == -1)
				{
					return ch;
				}
				if (kEmailSpecialCharacters.IndexOf(ch) != -1)
				{
					return ch;
				}
				if (ch == '.')
				{
					char lastChar = text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : ' ';
					char nextChar = text.Length > 0 ? text[Mathf.Clamp(pos + 1, 0, text.Length - 1)] : '\n';
					if (lastChar != '.' && nextChar != '.')
					{
						return ch;
					}
				}
			}
			return (char)0;
		}

		private void EnforceContentType()
		{
			switch (contentType)
			{
				case ContentType.Standard:
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.None;
					break;
				case ContentType.Autocorrected:
					m_InputType = InputType.AutoCorrect;
					m_CharacterValidation = CharacterValidation.None;
					break;
				case ContentType.IntegerNumber:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.Integer;
					break;
				case ContentType.DecimalNumber:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.Decimal;
					break;
				case ContentType.Alphanumeric:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.Alphanumeric;
					break;
				case ContentType.Name:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.Name;
					break;
				case ContentType.EmailAddress:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.EmailAddress;
					break;
				case ContentType.Password:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Password;
					m_CharacterValidation = CharacterValidation.None;
					break;
				case ContentType.Pin:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Password;
					m_CharacterValidation = CharacterValidation.Integer;
					break;
			}
			UpdateLabel();
		}

		private void SetToCustomIfContentTypeIsNot(params ContentType[] allowedContentTypes)
		{
			if (contentType == ContentType.Custom)
			{
				return;
			}
			if (Array.IndexOf(allowedContentTypes, contentType) < 0)
			{
				contentType = ContentType.Custom;
			}
		}

		private void SetToCustom()
		{
			if (contentType != ContentType.Custom)
			{
				m_ContentType = ContentType.Custom;
			}
			UpdateLabel();
		}

		// Focuses the field at once (Unity waits for the next LateUpdate) and selects it in the EventSystem.
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable() || isFocused)
			{
				return;
			}
			m_AllowInput = true;
			m_OriginalText = m_Text;
			m_WasCanceled = false;
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject && !EventSystem.current.alreadySelecting)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
			UpdateLabel();
		}

		// Ends the edit: a canceled edit restores the text it started from; onEndEdit gets the text.
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
			{
				return;
			}
			m_AllowInput = false;
			if (m_Placeholder != null)
			{
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			}
			if (IsInteractable())
			{
				if (m_WasCanceled)
				{
					text = m_OriginalText;
				}
				SendOnSubmit();
			}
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

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			if (!isFocused)
			{
				ActivateInputField();
			}
		}

		// The keys of a focused field, with the caret at the end of the text: Escape cancels the edit, Return ends it
		// (or adds a line to a multi-line field), Backspace deletes the last character.
		public virtual void OnUpdateSelected(BaseEventData eventData)
		{
			if (!isFocused)
			{
				return;
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				m_WasCanceled = true;
				DeactivateInputField();
			}
			else if (Input.GetKeyDown(KeyCode.Return))
			{
				if (m_LineType == LineType.MultiLineNewline)
				{
					text = m_Text + "\n";
				}
				else
				{
					DeactivateInputField();
				}
			}
			else if (Input.GetKeyDown(KeyCode.Backspace) && m_Text.Length > 0)
			{
				text = m_Text.Substring(0, m_Text.Length - 1);
			}
			eventData.Use();
		}
	}
}
