// Stand-in for UnityEngine.Animator, AnimatorStateInfo and Animation (engine stand-in, headless): keep parameters, layer weights and the state last played; animate nothing.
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

		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }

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
