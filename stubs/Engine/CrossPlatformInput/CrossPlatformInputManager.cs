// Stand-in for UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager (standard assets, headless): virtual axes by name, else UnityEngine.Input's axis.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

		static readonly Dictionary<string, float> held = new Dictionary<string, float>();

		/// <summary>A thumb's held value, else the value of the virtual axis registered under that name, else Input.GetAxis(name).</summary>
		public static float GetAxis(string name)
		{
			if (held.TryGetValue(name, out float thumb)) return thumb;
			return axes.TryGetValue(name, out VirtualAxis axis) ? axis.value : Input.GetAxis(name);
		}

		/// <summary>Registers an axis by its name; a second axis of a name already registered is refused and logged.</summary>
		public static void RegisterVirtualAxis(VirtualAxis axis)
		{
			if (axes.ContainsKey(axis.name)) Debug.Log("There is already a virtual axis named " + axis.name + " registered.");
			else axes.Add(axis.name, axis);
		}

		/// <summary>A thumb holds the axis at that value, whatever the joystick under it recentres to (the start's axis step); null lets go.</summary>
		public static void HoldAxis(string name, float? value)
		{
			if (value.HasValue) held[name] = value.Value;
			else held.Remove(name);
		}

		internal static void ResetAll() { axes.Clear(); held.Clear(); }

		public class VirtualAxis
		{
			public VirtualAxis(string name) { this.name = name; }

			public string name { get; private set; }
			internal float value;

			public void Update(float value) { this.value = value; }

			/// <summary>Unregisters this axis (if it is the one registered under its name).</summary>
			public void Remove()
			{
				if (axes.TryGetValue(name, out VirtualAxis registered) && registered == this) axes.Remove(name);
			}
		}
	}
}
