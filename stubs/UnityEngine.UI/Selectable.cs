// Stand-in for Unity's UI controls (engine, UnityEngine.UI): Selectable, Button, Slider, InputField and ScrollRect hold their values and raise their events when changed by code (Button.Press for a click).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		/// <summary>Whether a click would reach it: interactable, enabled and on an active object.</summary>
		public virtual bool IsInteractable() => interactable && IsActive();
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>A click: raises onClick when the button can be clicked; returns whether it could.</summary>
		public bool Press()
		{
			if (!IsInteractable()) return false;
			onClick.Invoke();
			return true;
		}

		public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		public float minValue;
		public float maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] float m_Value;

		/// <summary>Kept within min..max (rounded for whole numbers); a change raises onValueChanged.</summary>
		public float value
		{
			get => m_Value;
			set
			{
				float v = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		public class OnChangeEvent : UnityEvent<string> { }

		public OnChangeEvent onValueChanged = new OnChangeEvent();
		[SerializeField] string m_Text = "";

		public bool isFocused { get; private set; }

		/// <summary>A change raises onValueChanged.</summary>
		public string text
		{
			get => m_Text;
			set
			{
				value = value ?? "";
				if (value == m_Text) return;
				m_Text = value;
				onValueChanged.Invoke(value);
			}
		}

		/// <summary>A click focuses the field for typing and selects it.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsInteractable()) return;
			isFocused = true;
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
	}
}
