// Stand-in for UnityEngine.UI's controls (Button, Toggle, Slider, Dropdown, InputField; engine stand-in, headless): keep their
// values and fire their events as Unity's do: a click, or a value that changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour { }

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		bool on;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public bool isOn
		{
			get { return on; }
			set { if (on == value) return; on = value; onValueChanged.Invoke(on); }
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled) isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		float valueKept, min, max = 1f;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get { return min; } set { min = value; this.value = valueKept; } }
		public float maxValue { get { return max; } set { max = value; this.value = valueKept; } }
		public float value
		{
			get { return valueKept; }
			set
			{
				float clamped = Mathf.Clamp(value, min, max);
				if (clamped == valueKept) return;
				valueKept = clamped;
				onValueChanged.Invoke(valueKept);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }

			public string text { get; set; }
		}

		List<OptionData> optionList = new List<OptionData>();
		int valueKept;

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public List<OptionData> options { get { return optionList; } set { optionList = value; } }
		// Clamped to the options there are; with none, the value is kept as given.
		public int value
		{
			get { return valueKept; }
			set
			{
				int clamped = optionList.Count > 0 ? Mathf.Clamp(value, 0, optionList.Count - 1) : value;
				if (clamped == valueKept) return;
				valueKept = clamped;
				onValueChanged.Invoke(valueKept);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		string textValue = "";

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		/// <summary>Fired when the player finishes editing (the start's set: step, after the typed text).</summary>
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public string text
		{
			get { return textValue; }
			set { value = value ?? ""; if (value == textValue) return; textValue = value; onValueChanged.Invoke(textValue); }
		}
		public bool isFocused { get; private set; }

		/// <summary>
		/// Focus comes at once here, where Unity's ActivateInputField focuses the field on its next
		/// update, so isFocused turns true a frame later.
		/// </summary>
		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
	}
}
