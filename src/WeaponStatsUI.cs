/*
 * Sizes weapon stat bars as a fraction of their parent's width and fills rate-of-fire and price
 * text. Awake publishes the instance as singleton only when isSingleton is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponStatsUI : MonoBehaviour {
	
	public static WeaponStatsUI singleton;
	
	public RectTransform damage;
	public RectTransform accuracy;
	public RectTransform hipFire;
	public RectTransform range;
	public Text rateOfFire;
	public Text price;
	public bool isSingleton = true;
	void Awake () {
		if (isSingleton) {
			singleton = this;
		}
	}
	public void SetPrice(int value) {
	
		price.text = value.ToString();
	}
	
	public void SetDamage(float value) {
		
		// A damage of 120 or more fills the bar; 60 fills half the parent's width.
		damage.sizeDelta = new Vector2(Mathf.Clamp(value / 120f, 0f, 1f) * damage.parent.GetComponent<RectTransform>().sizeDelta.x, damage.sizeDelta.y);
	}
	
	public void SetAccuracy(float minAdsSpread, float spreadIncrease) {
		
		// For example, a spread sum of 0.5 gives 1 - 0.55 = 0.45 of the bar; sums of about 0.91 or
		// more give an empty bar.
		float value = 1 - ((minAdsSpread + spreadIncrease) * 1.1f);
		
		accuracy.sizeDelta = new Vector2(Mathf.Clamp(value, 0f, 1f) * accuracy.parent.GetComponent<RectTransform>().sizeDelta.x, accuracy.sizeDelta.y);
	}
	
	public void SetRange(float muzzleVelocity) {
		
		// A muzzle velocity of 650 or more fills the bar.
		range.sizeDelta = new Vector2(Mathf.Clamp(muzzleVelocity / 650f, 0f, 1f) * range.parent.GetComponent<RectTransform>().sizeDelta.x, range.sizeDelta.y);
	}
	
	public void SetHipFire(float minHipSpread, float spreadIncrease) {
		
		float value = 1 - ((minHipSpread + spreadIncrease) * 0.25f);
		
		// The 0.02 floor keeps a sliver of the bar visible even for very wide hip spread.
		hipFire.sizeDelta = new Vector2(Mathf.Clamp(value, 0.02f, 1f) * hipFire.parent.GetComponent<RectTransform>().sizeDelta.x, hipFire.sizeDelta.y);
	}
	
	public void SetRateOfFire(int rpm) {
		rateOfFire.text = rpm + " RPM";
	}
}
