// Stand-in for the UnityReplayKit plugin (screen recording, a MonoBehaviour, headless): Instance while one lives; recording only toggles IsRecording.
using UnityEngine;

public class UnityReplayKit : MonoBehaviour
{
	public static UnityReplayKit Instance;

	public bool IsRecording;
	public int previewsShown { get; private set; }

	void Awake() { Instance = this; }

	void OnDestroy() { if (ReferenceEquals(Instance, this)) Instance = null; }

	public void StartRecording() { IsRecording = true; }

	public void StopRecordingAndShowPreview()
	{
		IsRecording = false;
		previewsShown++;
	}
}
