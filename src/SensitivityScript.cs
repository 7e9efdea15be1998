/*
 * Backs two sliders, one for look sensitivity and one for aiming sensitivity. Start loads the
 * saved multipliers into them. Each setter saves a new value, passes it to the live player if
 * there is one, and shows it as a percent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SensitivityScript : MonoBehaviour {

	public Slider aimingSensitivitySlider;
	float aimingSensitivityMultiplier;

	float sensitivityMultiplier;
	Slider slider;
	
	public Text sensitivityPercentText;
	public Text aimingSensitivityPercentText;

	// Use this for initialization
	void Start () {
		slider = GetComponent<Slider>();
		// GetFloat returns 0 for a missing key, so 0 is treated as unset and replaced with 1, i.e.
		// 100%.
		float sens = PlayerPrefs.GetFloat("sensitivityMultiplier");

		if(sens == 0 ){
			PlayerPrefs.SetFloat("sensitivityMultiplier", 1);
			sens = 1;
		}

		slider.value = sens;

		float aiming = PlayerPrefs.GetFloat("aimingSensitivityMultiplier");
		
		if(aiming == 0 ){
			PlayerPrefs.SetFloat("aimingSensitivityMultiplier", 1);
			aiming = 1;
		}
		
		aimingSensitivitySlider.value = aiming;
	}

	public void setSensitivity(float sensitivity){
		PlayerPrefs.SetFloat("sensitivityMultiplier", sensitivity);
		if (GameManager.playerScript) {
			GameManager.playerScript.updateSensitivity (sensitivity);
		}
		// The cast truncates: 0.755 shows as "75%".
		int percentTextValue = ((int)(sensitivity * 100));
		sensitivityPercentText.text = percentTextValue + "%";
	}

	public void setAimingSensitivity(float sensitivity){
		PlayerPrefs.SetFloat("aimingSensitivityMultiplier", sensitivity);
		if (GameManager.playerScript) {
			GameManager.playerScript.updateAimingSensitivity (sensitivity);
		}
		int percentTextValue = ((int)(sensitivity * 100));
		aimingSensitivityPercentText.text = percentTextValue + "%";
	}
}
