// Stand-in for the Unity engine: UIInput (stand-in only), the entry point the host uses to feed pointers and typing
// to the UI the way Unity's EventSystem and its touch input module do. There is no raycasting: the caller names
// the GameObject under the pointer. Events go to that object's handlers (or its nearest parent that has one).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class UIInput
	{
		static readonly Dictionary<int, PointerEventData> s_Pointers = new Dictionary<int, PointerEventData>();

		// Forgets pointer states and the last focused InputField (for tests that start again in one process).
		public static void Reset()
		{
			s_Pointers.Clear();
			InputField.s_LastActivated = null;
		}

		// The scene's EventSystem; one is created (as Unity's editor adds one with the first UI) when there is none.
		static EventSystem eventSystem
		{
			get
			{
				EventSystem system = EventSystem.current;
				if (system == null)
				{
					system = new GameObject("EventSystem").AddComponent<EventSystem>();
					EventSystem.Register(system);
				}
				return system;
			}
		}

		static PointerEventData Pointer(int pointerId, Vector2 position)
		{
			EventSystem system = eventSystem;
			PointerEventData data;
			if (!s_Pointers.TryGetValue(pointerId, out data) || data.eventSystem != system)
			{
				data = new PointerEventData(system);
				data.pointerId = pointerId;
				s_Pointers[pointerId] = data;
			}
			data.position = position;
			return data;
		}

		// A finger or the left button goes down over target (null: over nothing): enter (if not already over it), down.
		public static void PointerDown(GameObject target, Vector2 screenPos, int pointerId = 0)
		{
			PointerEventData data = Pointer(pointerId, screenPos);
			GameObject selectHandler = EventDispatch.GetEventHandler<ISelectHandler>(target);
			if (selectHandler != data.eventSystem.currentSelectedGameObject)
				data.eventSystem.SetSelectedGameObject(null, data);

			HandlePointerExitAndEnter(data, target);

			GameObject pressed = EventDispatch.ExecuteHierarchy(target, data, EventDispatch.pointerDownHandler);
			if (pressed == null)
				pressed = EventDispatch.GetEventHandler<IPointerClickHandler>(target);
			data.pointerPress = pressed;
		}

		// The pointer is released over target: up to the pressed object, click if target's click handler is the pressed
		// object, then exit (a lifted touch leaves everything it was over).
		public static void PointerUp(GameObject target, Vector2 screenPos, int pointerId = 0)
		{
			PointerEventData data = Pointer(pointerId, screenPos);
			EventDispatch.Execute(data.pointerPress, data, EventDispatch.pointerUpHandler);
			GameObject clickHandler = EventDispatch.GetEventHandler<IPointerClickHandler>(target);
			if (data.pointerPress != null && data.pointerPress == clickHandler)
				EventDispatch.Execute(data.pointerPress, data, EventDispatch.pointerClickHandler);
			data.pointerPress = null;
			HandlePointerExitAndEnter(data, null);
		}

		// A tap at target's position: enter, down, up, click, exit.
		public static void Click(GameObject target, int pointerId = 0)
		{
			Vector2 position = target != null ? RectTransformUtility.WorldToScreenPoint(null, target.transform.position) : Vector2.zero;
			PointerDown(target, position, pointerId);
			PointerUp(target, position, pointerId);
		}

		// The InputField keys go to: the EventSystem's selected object's, else the one last clicked or activated.
		static InputField focusedInputField
		{
			get
			{
				EventSystem system = EventSystem.current;
				if (system != null && system.currentSelectedGameObject != null)
				{
					InputField selected = system.currentSelectedGameObject.GetComponent<InputField>();
					if (selected != null && selected.IsActive())
						return selected;
				}
				InputField last = InputField.s_LastActivated;
				return last != null && last.IsActive() ? last : null;
			}
		}

		// The focused InputField, activated if needed; null (with a warning when there is none) if it cannot take keys.
		static InputField ActivatedInputField(string action)
		{
			InputField field = focusedInputField;
			if (field == null)
			{
				Debug.LogWarning("UIInput." + action + ": no focused InputField.");
				return null;
			}
			if (!field.isFocused)
				field.ActivateInputField();
			return field.isFocused ? field : null;
		}

		// Types text into the focused InputField (activating it first if needed): each character goes in at the caret
		// (replacing the whole text right after activation, as Unity selects all on focus); '\n' submits. False when no
		// InputField can take it.
		public static bool Type(string text)
		{
			InputField field = ActivatedInputField("Type");
			if (field == null)
				return false;
			foreach (char c in text)
			{
				if (c == '\n')
					field.DeactivateInputField();
				else
				{
					if (!field.isFocused)
						field.ActivateInputField();
					field.TypeCharacter(c);
				}
			}
			return true;
		}

		// Enter in the focused InputField: it loses focus and fires onEndEdit with its text. False when there is none.
		public static bool Submit()
		{
			InputField field = ActivatedInputField("Submit");
			if (field == null)
				return false;
			field.DeactivateInputField();
			return true;
		}

		static void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
		{
			if (newEnterTarget == null || data.pointerEnter == null)
			{
				foreach (GameObject go in data.hovered.ToArray())
					EventDispatch.Execute(go, data, EventDispatch.pointerExitHandler);
				data.hovered.Clear();
				if (newEnterTarget == null)
				{
					data.pointerEnter = null;
					return;
				}
			}
			if (data.pointerEnter == newEnterTarget)
				return;
			GameObject commonRoot = FindCommonRoot(data.pointerEnter, newEnterTarget);
			if (data.pointerEnter != null)
			{
				for (Transform t = data.pointerEnter.transform; t != null; t = t.parent)
				{
					if (commonRoot != null && commonRoot.transform == t)
						break;
					EventDispatch.Execute(t.gameObject, data, EventDispatch.pointerExitHandler);
					data.hovered.Remove(t.gameObject);
				}
			}
			data.pointerEnter = newEnterTarget;
			for (Transform t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent)
			{
				EventDispatch.Execute(t.gameObject, data, EventDispatch.pointerEnterHandler);
				data.hovered.Add(t.gameObject);
			}
		}

		static GameObject FindCommonRoot(GameObject a, GameObject b)
		{
			if (a == null || b == null)
				return null;
			for (Transform t1 = a.transform; t1 != null; t1 = t1.parent)
				for (Transform t2 = b.transform; t2 != null; t2 = t2.parent)
					if (t1 == t2)
						return t1.gameObject;
			return null;
		}
	}
}
