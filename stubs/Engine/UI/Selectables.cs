// Stand-in for UnityEngine.UI's controls (Button, Toggle, Slider, Dropdown, InputField; engine stand-in, headless): keep their values, fire no events.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour { }

	public class Button : Selectable { }

	public class Toggle : Selectable
	{
		public bool isOn { get; set; }
	}

	public class Slider : Selectable
	{
		float valueKept, min, max = 1f;

		public float minValue { get { return min; } set { min = value; valueKept = Mathf.Clamp(valueKept, min, max); } }
		public float maxValue { get { return max; } set { max = value; valueKept = Mathf.Clamp(valueKept, min, max); } }
		public float value { get { return valueKept; } set { valueKept = Mathf.Clamp(value, min, max); } }
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }

			public string text { get; set; }
		}

		List<OptionData> optionList = new List<OptionData>();
		int valueKept;

		public List<OptionData> options { get { return optionList; } set { optionList = value; } }
		// Clamped to the options there are; with none, the value is kept as given.
		public int value
		{
			get { return valueKept; }
			set { valueKept = optionList.Count > 0 ? Mathf.Clamp(value, 0, optionList.Count - 1) : value; }
		}
	}

	public class InputField : Selectable
	{
		string textValue = "";

		public string text { get { return textValue; } set { textValue = value ?? ""; } }
		public bool isFocused { get; private set; }

		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
	}
}
