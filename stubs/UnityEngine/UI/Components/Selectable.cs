// Stand-in for the Unity engine: Selectable (Unity 5's selection states and transitions), ColorBlock and SpriteState.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		[SerializeField] Color m_NormalColor;
		[SerializeField] Color m_HighlightedColor;
		[SerializeField] Color m_PressedColor;
		[SerializeField] Color m_DisabledColor;
		[SerializeField] float m_ColorMultiplier;
		[SerializeField] float m_FadeDuration;

		public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
		public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
		public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
		public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
		public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
		public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.m_NormalColor = new Color(1f, 1f, 1f, 1f);
				c.m_HighlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f);
				c.m_PressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f);
				c.m_DisabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f);
				c.m_ColorMultiplier = 1f;
				c.m_FadeDuration = 0.1f;
				return c;
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		[SerializeField] Sprite m_HighlightedSprite;
		[SerializeField] Sprite m_PressedSprite;
		[SerializeField] Sprite m_DisabledSprite;

		public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }
		public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }
		public Sprite disabledSprite { get { return m_DisabledSprite; } set { m_DisabledSprite = value; } }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
		ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		[SerializeField] Transition m_Transition = Transition.ColorTint;
		[SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] SpriteState m_SpriteState;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;
		[NonSerialized] bool isPointerInside;
		[NonSerialized] bool isPointerDown;
		[NonSerialized] bool hasSelection;
		[NonSerialized] SelectionState m_CurrentSelectionState;

		public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }
		public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; OnSetProperty(); } }
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }
		public bool interactable { get { return m_Interactable; } set { if (m_Interactable == value) return; m_Interactable = value; OnSetProperty(); } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

		public virtual bool IsInteractable() { return m_Interactable; }

		protected override void Awake()
		{
			if (m_TargetGraphic == null)
				m_TargetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			EventSystem system = EventSystem.current;
			if (system != null && system.currentSelectedGameObject == gameObject)
				hasSelection = true;
			m_CurrentSelectionState = hasSelection ? SelectionState.Highlighted : SelectionState.Normal;
			InternalEvaluateAndTransitionToSelectionState(true);
		}

		protected override void OnDisable()
		{
			InstantClearState();
			base.OnDisable();
		}

		void OnSetProperty()
		{
			InternalEvaluateAndTransitionToSelectionState(false);
		}

		protected virtual void InstantClearState()
		{
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
			switch (m_Transition)
			{
				case Transition.ColorTint: StartColorTween(Color.white, true); break;
				case Transition.SpriteSwap: DoSpriteSwap(null); break;
				case Transition.Animation: TriggerAnimation("Normal"); break;
			}
		}

		// Called at every evaluation (pointer enter/exit/down/up, select/deselect, property change), as in Unity 5.
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			Color tintColor;
			Sprite transitionSprite;
			string triggerName;
			switch (state)
			{
				case SelectionState.Normal: tintColor = m_Colors.normalColor; transitionSprite = null; triggerName = "Normal"; break;
				case SelectionState.Highlighted: tintColor = m_Colors.highlightedColor; transitionSprite = m_SpriteState.highlightedSprite; triggerName = "Highlighted"; break;
				case SelectionState.Pressed: tintColor = m_Colors.pressedColor; transitionSprite = m_SpriteState.pressedSprite; triggerName = "Pressed"; break;
				case SelectionState.Disabled: tintColor = m_Colors.disabledColor; transitionSprite = m_SpriteState.disabledSprite; triggerName = "Disabled"; break;
				default: tintColor = Color.black; transitionSprite = null; triggerName = ""; break;
			}
			if (gameObject.activeInHierarchy)
			{
				switch (m_Transition)
				{
					case Transition.ColorTint: StartColorTween(tintColor * m_Colors.colorMultiplier, instant); break;
					case Transition.SpriteSwap: DoSpriteSwap(transitionSprite); break;
					case Transition.Animation: TriggerAnimation(triggerName); break;
				}
			}
		}

		void StartColorTween(Color targetColor, bool instant)
		{
			if (m_TargetGraphic == null)
				return;
			m_TargetGraphic.CrossFadeColor(targetColor, instant ? 0f : m_Colors.fadeDuration, true, true);
		}

		void DoSpriteSwap(Sprite newSprite)
		{
			if (image == null)
				return;
			image.overrideSprite = newSprite;
		}

		void TriggerAnimation(string triggerName)
		{
			Animator animator = GetComponent<Animator>();
			if (animator == null || !animator.isActiveAndEnabled || string.IsNullOrEmpty(triggerName))
				return;
			animator.SetTrigger(triggerName);
		}

		void UpdateSelectionState()
		{
			if (isPointerInside && isPointerDown)
				m_CurrentSelectionState = SelectionState.Pressed;
			else if (hasSelection || isPointerInside)
				m_CurrentSelectionState = SelectionState.Highlighted;
			else
				m_CurrentSelectionState = SelectionState.Normal;
		}

		void EvaluateAndTransitionToSelectionState()
		{
			if (!IsActive())
				return;
			UpdateSelectionState();
			InternalEvaluateAndTransitionToSelectionState(false);
		}

		void InternalEvaluateAndTransitionToSelectionState(bool instant)
		{
			SelectionState state = m_CurrentSelectionState;
			if (IsActive() && !IsInteractable())
				state = SelectionState.Disabled;
			DoStateTransition(state, instant);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			EventSystem system = EventSystem.current;
			if (IsInteractable() && system != null)
				system.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void Select()
		{
			EventSystem system = EventSystem.current;
			if (system == null || system.alreadySelecting)
				return;
			system.SetSelectedGameObject(gameObject);
		}
	}
}
