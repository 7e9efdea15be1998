/*
 * Flash shows the white image and holds it for the given number of seconds. UpdateFast, run
 * through MethodManager, then fades it out over half a second and disables it.
 */
using UnityEngine;
using UnityEngine.UI;
public class FlashScript : MonoBehaviour {

	public static FlashScript singleton;

	Image mImage;

	float timeToFlash;

	/// <summary>
	/// Starting at 1000 keeps the image from fading in or showing until Flash is called.
	/// </summary>
	float timeSinceFlashed = 1000;

	void Awake() {

		singleton = this;

		mImage = GetComponent<Image>();

	}

	void Start() {

		MethodManager.singleton.AddMethod(UpdateFast);

	}

	public void Flash(float time) {

		timeSinceFlashed = 0;
		timeToFlash = time;
		mImage.enabled = true;
		mImage.color = Color.white;

	}

	/// <summary>
	/// Jumping the timer past any normal hold plus fade makes the next update disable the image.
	/// </summary>
	public void ClearFlash() {

		timeSinceFlashed = 1000;
	}

	void OnDestroy() {
		
		if (MethodManager.singleton  &&  MethodManager.singleton.methods.Contains(UpdateFast)) 
			MethodManager.singleton.RemoveMethod(UpdateFast);
		
		
	}

	void UpdateFast() {

		timeSinceFlashed += Time.deltaTime;

		if (timeSinceFlashed < timeToFlash) {

			return;

		} 

		if (timeSinceFlashed < timeToFlash + 0.5f) {

			// The factor doubles the elapsed fade time, so 0.25 seconds in gives half alpha.
			mImage.color = Color.Lerp(Color.white, new Color(1,1,1,0), (timeSinceFlashed - timeToFlash)*2f);

		} else if (mImage.enabled) {

			mImage.enabled = false;

		}


	}


}
