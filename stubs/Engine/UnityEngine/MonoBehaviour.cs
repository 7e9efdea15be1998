// Stand-in for UnityEngine.MonoBehaviour: Invoke by name on scaled time, coroutines, and the yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Headless.Engine.Timer> invokes = new List<Headless.Engine.Timer>();

		public void Invoke(string methodName, float time)
		{
			Headless.Engine.Timer timer = null;
			timer = Headless.Engine.Schedule(time, () =>
			{
				invokes.Remove(timer);
				Headless.Engine.Call(this, methodName);
			});
			timer.name = methodName;
			invokes.Add(timer);
		}
		public void CancelInvoke() { foreach (var t in invokes) t.cancelled = true; invokes.Clear(); }
		public void CancelInvoke(string methodName)
		{
			foreach (var t in invokes) if (t.name == methodName) t.cancelled = true;
			invokes.RemoveAll(t => t.cancelled);
		}
		public bool IsInvoking(string methodName) { return invokes.Exists(t => t.name == methodName); }

		/// <summary>
		/// The object's active state is not checked here, where Unity refuses to start a coroutine
		/// on an inactive object and logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopCoroutine(Coroutine routine) { routine.Stop(); }

	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	// A running coroutine: resumed by the player loop after Update (null), after its time (WaitForSeconds),
	// at the end of the frame (WaitForEndOfFrame), or when what it waits on is done.
	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		internal bool Ready(bool endOfFrame)
		{
			switch (waitingOn)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= resumeAt;
				case Coroutine other: return !endOfFrame && other.done;
				case CustomYieldInstruction custom: return !endOfFrame && !custom.keepWaiting;
				default: return !endOfFrame;
			}
		}

		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				// As in Unity, an exception in a coroutine is logged and ends that coroutine.
				try { more = top.MoveNext(); }
				catch (System.Exception e) { Headless.Engine.LogException(e); Stop(); return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push(nested); continue; }
				waitingOn = current;
				if (current is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
				return;
			}
		}
	}
}
