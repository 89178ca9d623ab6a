// Stand-in for the Unity engine: InputField (text, focus, onEndEdit); keys come from UIInput.Type/Submit, Escape from Input.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected string m_Text = "";
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[NonSerialized] bool m_AllowInput;
		[NonSerialized] bool m_SelectAll;
		[NonSerialized] int m_CaretPosition;
		[NonSerialized] string m_OriginalText = "";

		// The field UIInput types into when the EventSystem has nothing selected.
		internal static InputField s_LastActivated;

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public bool isFocused { get { return m_AllowInput; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				if (value == null)
					value = "";
				if (m_Text == value)
					return;
				m_Text = value;
				if (m_CaretPosition > m_Text.Length)
					m_CaretPosition = m_Text.Length;
				UpdateLabel();
			}
		}

		// Focuses at once (Unity waits for the next frame); all the text is selected, as with Unity's onFocusSelectAll.
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable() || m_AllowInput)
				return;
			m_AllowInput = true;
			m_SelectAll = true;
			m_CaretPosition = m_Text.Length;
			m_OriginalText = m_Text;
			s_LastActivated = this;
			EventSystem system = EventSystem.current;
			if (system != null && system.currentSelectedGameObject != gameObject && !system.alreadySelecting)
				system.SetSelectedGameObject(gameObject);
		}

		// Losing focus (Enter, deselect, disable) fires onEndEdit with the text, as in Unity.
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
				return;
			m_AllowInput = false;
			m_SelectAll = false;
			if (IsInteractable())
			{
				m_CaretPosition = 0;
				m_OnEndEdit.Invoke(m_Text);
			}
		}

		// Escape cancels the edit, as Unity's key handling does: the text goes back to what it was at focus, then the edit ends.
		void Update()
		{
			if (m_AllowInput && Input.GetKeyDown(KeyCode.Escape))
			{
				text = m_OriginalText;
				DeactivateInputField();
			}
		}

		internal void TypeCharacter(char c)
		{
			string current = m_SelectAll ? "" : m_Text;
			int at = m_SelectAll ? 0 : Mathf.Clamp(m_CaretPosition, 0, current.Length);
			m_SelectAll = false;
			text = current.Insert(at, c.ToString());
			m_CaretPosition = at + 1;
		}

		void UpdateLabel()
		{
			if (m_TextComponent != null)
				m_TextComponent.text = m_Text;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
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
			ActivateInputField();
		}
	}
}
