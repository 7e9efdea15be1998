// Stand-in for UnityEngine.Animator, AnimatorStateInfo and Animation (engine stand-in, headless): keep parameters, layer weights and the state last played; animate nothing, but a clip's events fire.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float speedMultiplier { get; internal set; }
	}

	public class Animation : Behaviour { }

	public class Animator : Behaviour
	{
		// Parameters as set (a trigger is true until the controller would consume it: nothing does here),
		// layer weights, and the state last played on each layer.
		internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		internal readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		internal readonly Dictionary<int, string> states = new Dictionary<int, string>();

		public float speed { get; set; } = 1f;
		// No root motion is made: the animator stands still where its object is.
		public Vector3 velocity { get { return Vector3.zero; } }
		public Vector3 rootPosition { get { return transform.position; } }

		public void SetTrigger(string name)
		{
			parameters[name] = true;
			foreach (var clipEvent in clipEvents)
				if (clipEvent.trigger == name)
					Headless.Engine.Schedule(clipEvent.time / Mathf.Max(speed, 1e-3f), () =>
					{
						if (!destroyed && gameObject.activeInHierarchy) Headless.Engine.SendMessage(gameObject, clipEvent.method, null);
					});
		}

		// The animation events of the clips the trigger plays (the controller is not written): at its time into the clip,
		// each calls its method on the animator's object, as Unity's animation events do. A scene's builder adds them.
		List<(string trigger, float time, string method)> clipEvents = new List<(string, float, string)>();
		public void AddClipEvent(string trigger, float time, string method) { clipEvents.Add((trigger, time, method)); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; StartLoopEvents(name, value); }

		// The events of a looping clip that a float parameter plays (a walk blended by speed): while the parameter is at
		// least its minimum, the method is called every period on the animator's object. A scene's builder adds them.
		List<(string parameter, float minimum, float period, string method)> loopEvents = new List<(string, float, float, string)>();
		readonly HashSet<int> loopsRunning = new HashSet<int>();
		public void AddLoopEvent(string parameter, float minimum, float period, string method)
		{
			if (!loopEvents.Contains((parameter, minimum, period, method))) loopEvents.Add((parameter, minimum, period, method));
		}

		void StartLoopEvents(string name, float value)
		{
			for (int i = 0; i < loopEvents.Count; i++)
				if (loopEvents[i].parameter == name && value >= loopEvents[i].minimum && loopsRunning.Add(i)) LoopEvent(i);
		}

		void LoopEvent(int index)
		{
			var loop = loopEvents[index];
			Headless.Engine.Schedule(loop.period / Mathf.Max(speed, 1e-3f), () =>
			{
				bool playing = !destroyed && enabled && gameObject.activeInHierarchy
					&& parameters.TryGetValue(loop.parameter, out object v) && v is float f && f >= loop.minimum;
				if (!playing) { loopsRunning.Remove(index); return; }
				Headless.Engine.SendMessage(gameObject, loop.method, null);
				LoopEvent(index);
			});
		}

		// Layer 0 always weighs 1; the others start at 0.
		public void SetLayerWeight(int layerIndex, float weight) { if (layerIndex != 0) layerWeights[layerIndex] = weight; }
		public float GetLayerWeight(int layerIndex)
		{
			if (layerIndex == 0) return 1f;
			return layerWeights.TryGetValue(layerIndex, out float w) ? w : 0f;
		}

		public void Play(string stateName) { Play(stateName, -1); }
		// Layer -1 means the first layer, as in Unity.
		public void Play(string stateName, int layer) { states[layer < 0 ? 0 : layer] = stateName; }
		public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
		public void StopPlayback() { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { speedMultiplier = 1f }; }
	}
}
