// Stand-in for UnityEngine.Events.UnityEvent (engine stand-in, headless): a list of callbacks that Invoke calls in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	// Serializable, so the scene loader gives an unset UnityEvent field an empty event, as Unity does.
	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();

		/// <summary>Adds a callback (a builder wires the inspector's callbacks this way).</summary>
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray()) call();
		}
	}
}
