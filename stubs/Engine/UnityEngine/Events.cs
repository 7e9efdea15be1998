// Stand-in for UnityEngine.Events.UnityEvent (engine stand-in, headless): a list of callbacks that Invoke calls in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Serializable, so the scene loader gives an unset UnityEvent field an empty event, as Unity does.
	[Serializable]
	public abstract class UnityEventBase
	{
		protected List<Delegate> calls = new List<Delegate>();

		/// <summary>The copy Instantiate makes: callbacks on objects of the copied tree call their copies.</summary>
		internal UnityEventBase Clone(Func<object, object> remap)
		{
			var copy = (UnityEventBase)MemberwiseClone();
			copy.calls = calls.Select(d => d.Target == null || remap(d.Target) == d.Target ? d
				: Delegate.CreateDelegate(d.GetType(), remap(d.Target), d.Method)).ToList();
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>Adds a callback (a builder wires the inspector's callbacks this way).</summary>
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
		}
	}
}
