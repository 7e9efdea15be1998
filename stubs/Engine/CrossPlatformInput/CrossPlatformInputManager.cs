// Stand-in for UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager (standard assets, headless): virtual axes by name, else UnityEngine.Input's axis.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

		/// <summary>The value of the virtual axis registered under that name, else Input.GetAxis(name).</summary>
		public static float GetAxis(string name)
		{
			return axes.TryGetValue(name, out VirtualAxis axis) ? axis.value : Input.GetAxis(name);
		}

		/// <summary>Registers an axis by its name; a second axis of a name already registered is refused and logged.</summary>
		public static void RegisterVirtualAxis(VirtualAxis axis)
		{
			if (axes.ContainsKey(axis.name)) Debug.Log("There is already a virtual axis named " + axis.name + " registered.");
			else axes.Add(axis.name, axis);
		}

		public static bool AxisExists(string name) { return axes.ContainsKey(name); }

		/// <summary>Sets a registered virtual axis, as a joystick does (the start holds the player's axes this way).</summary>
		public static void SetAxis(string name, float value) { axes[name].Update(value); }

		internal static void ResetAll() { axes.Clear(); }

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
