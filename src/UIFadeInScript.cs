using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Play fades this object's graphic in, from clear to the colour it had at the start.
/// </summary>
public class UIFadeInScript : MonoBehaviour
{
	public float fadeTime = 0.5f;

	private Graphic mGraphic;
	private Color mColor;
	private float mTimeSincePlay = -1f;

	void Awake()
	{
		mGraphic = GetComponent<Graphic>();
		mColor = mGraphic.color;
	}

	public void Play()
	{
		mTimeSincePlay = 0f;
		mGraphic.color = new Color(mColor.r, mColor.g, mColor.b, 0f);
	}

	void Update()
	{
		// Negative while not fading.
		if (mTimeSincePlay < 0f)
			return;

		mTimeSincePlay += Time.deltaTime;
		float t = Mathf.Clamp01(mTimeSincePlay / fadeTime);
		mGraphic.color = new Color(mColor.r, mColor.g, mColor.b, mColor.a * t);
		if (t >= 1f)
			mTimeSincePlay = -1f;
	}
}
