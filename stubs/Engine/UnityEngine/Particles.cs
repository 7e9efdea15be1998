// Stand-in for UnityEngine.ParticleSystem (engine stand-in, headless): keeps its settings and whether it plays; emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			internal float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
		}

		// A view on the system's emission settings: setting rate writes through to the system, as in Unity.
		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public MinMaxCurve rate { get { return new MinMaxCurve(system.emissionRate); } set { system.emissionRate = value.constant; } }
		}

		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float emissionRate { get; set; } = 10f;
		public float time { get; set; }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public bool isPlaying { get; private set; }
		internal bool isPaused;

		public void Play() { Play(true); }
		public void Play(bool withChildren) { Each(withChildren, p => { p.isPlaying = true; p.isPaused = false; }); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { Each(withChildren, p => { p.isPlaying = false; p.isPaused = false; }); }
		public void Pause() { Each(true, p => { if (p.isPlaying) { p.isPlaying = false; p.isPaused = true; } }); }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }

		void Each(bool withChildren, System.Action<ParticleSystem> act)
		{
			if (!withChildren) { act(this); return; }
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
		}
	}
}
