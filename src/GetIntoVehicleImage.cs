/*
 * Shows the desktop get-into-vehicle prompt, an image with child text, while the player is within
 * 8 m of any vehicle, and hides it while the vehicle camera is in use. UpdateFast is registered
 * with MethodManager in Start and removed on destroy. On mobile or in multiplayer it does nothing,
 * leaving the prompt as enableImage and disableImage set it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetIntoVehicleImage : MonoBehaviour {

    public static GetIntoVehicleImage Instance;
    Image m_Image;          // this image
    Text m_Text;            // text on the image
    float m_TimeSinceLastDistanceCheck = 0f;

    bool mobile = false;     // is mobile enabled

	void Awake () {
        Instance = this;
        mobile = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
        m_Image = GetComponent<Image>();
        // Expects the prompt text on the first child.
        m_Text = transform.GetChild(0).GetComponent<Text>();

        m_Image.enabled = false;
        m_Text.enabled = false;
    }

    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    public void enableImage() {
        m_Image.enabled = true;
        m_Text.enabled = true;
    }

    public void disableImage() {
        m_Image.enabled = false;
        m_Text.enabled = false;
    }

    void OnDestroy()
    {
        if(MethodManager.singleton)
        {
            if(MethodManager.singleton.methods.Contains(UpdateFast))
            {
                MethodManager.singleton.RemoveMethod(UpdateFast);
            }
        }
    }

    void UpdateFast()
    {
        // if using mobile do nothing
        if (mobile || GameManager.multiplayer) return;

        // if using vehicle camera then make everything disabled
        if (GlobalVehicleCamera.Instance.inUse) {
            if (m_Image.enabled)
                m_Image.enabled = false;

            if (m_Text.enabled)
                m_Text.enabled = false;
            return;
        }

        m_TimeSinceLastDistanceCheck += Time.deltaTime;
        // The distance scan runs at most every 0.3 s; resetting to 0 drops any overshoot beyond
        // that.
        if (m_TimeSinceLastDistanceCheck >= 0.3f) {
            m_TimeSinceLastDistanceCheck = 0;
            bool foundVehicle = false;

            // search for any vehicle closer than 8m
            for(int i = 0; i < GameManager.vehicles.Count; i++) {
                // sqrMagnitude below 64 means closer than 8 m without a square root; an offset of
                // (6, 0, 6) gives 72, so it does not count.
                if((GameManager.vehicles[i].transform.position - GameManager.playerColliderGlobal.transform.position).sqrMagnitude < 64f) {
                    foundVehicle = true;
                }
            }
            
            m_Image.enabled = foundVehicle;
            m_Text.enabled = foundVehicle;
        }
    }

}
