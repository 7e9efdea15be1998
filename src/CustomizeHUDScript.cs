/*
 * Runs HUD edit mode. UIPositionScript and RecolorImage objects are added through registerUIObject
 * and RegisterRecolorObject into lists created in Awake, so registration has to come after this
 * Awake. toggleEditing flips edit mode and swaps the pause and customisation containers; it shows
 * each registered element that was hidden when editing began and hides those elements again on
 * exit. SetLastEditedObject highlights one element and moves the shared size slider onto it, and
 * slider changes then rescale that element.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CustomizeHUDScript : MonoBehaviour {
    public static CustomizeHUDScript Instance;

    private List<UIPositionScript> uiObjects;
    private List<RecolorImage> recolorObjects;
    /// <summary>
    /// This is the target of the size slider, and it is cleared whenever edit mode is toggled.
    /// </summary>
    private UIPositionScript lastEditedObject;
    public Slider sizeSlider;

    public bool isEditing;

    void Awake() {
        Instance = this;
        uiObjects = new List<UIPositionScript>();
        recolorObjects = new List<RecolorImage>();
    }

    public void registerUIObject(UIPositionScript uiObject) {
        uiObjects.Add(uiObject);
    }

    public void ScaleSliderValueChanged(float newValue) {
        // Slider changes made before any element has been picked are ignored.
        if (lastEditedObject) {
            lastEditedObject.SetScale(newValue);
        }
    }

    public void RegisterRecolorObject(RecolorImage recolorObject) {
        recolorObjects.Add(recolorObject);
    }

    public void RecolorImages(Color c) {
        for (int i = 0; i < recolorObjects.Count; i++) {
            recolorObjects[i].SetColor(c);
        }
    }

    public void FixImageColors() {
        for(int i = 0; i < recolorObjects.Count; i++) {
            recolorObjects[i].SetOriginalColor();
        }
    }

    public void SetLastEditedObject(UIPositionScript uiObject) {
        // Every element's flag and color is reset first, so only the new one stays highlighted.
        for (int i = 0; i < uiObjects.Count; i++) {
            uiObjects[i].wasLastEdited = false;
            uiObjects[i].SetOriginalGraphicColor();
        }
        sizeSlider.gameObject.SetActive(false);
        uiObject.wasLastEdited = true;
        // Semi-transparent green marks the selected element.
        uiObject.targetGraphic.color = new Color(0.3f, 1, 0.3f, 0.6f);
        lastEditedObject = uiObject;
        sizeSlider.value = uiObject.GetScale();
        sizeSlider.gameObject.SetActive(true);
        // The slider is reparented under the chosen element and centred on it by zeroing its
        // anchored position.
        sizeSlider.transform.SetParent(uiObject.gameObject.transform);
        sizeSlider.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public void toggleEditing() {
        isEditing = !isEditing;
        lastEditedObject = null;
        if (isEditing) {
            GameManager.Instance.empHUDItemsParent.SetActive(true);
            PauseScript.Instance.pauseMenuContainer.SetActive(false);
	        PauseScript.Instance.customizeHUDContainer.SetActive(true);
        } else {
            // Leaving edit mode restores the pause menu only if the game is paused, and in that
            // case it also hides the minimap.
            if (GameManager.paused) {
                PauseScript.Instance.pauseMenuContainer.SetActive(true);
                PauseScript.Instance.customizeHUDContainer.SetActive(false);
                Minimap.Instance.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < uiObjects.Count; i++) {
            uiObjects[i].wasLastEdited = false;
            uiObjects[i].SetOriginalGraphicColor();
            sizeSlider.gameObject.SetActive(false);

            if (isEditing) {
                // On entering edit mode, each element's current visibility is recorded, and
                // elements that were already visible are left alone both now and on exit.
                uiObjects[i].isAlreadyActive = uiObjects[i].gameObject.activeSelf;
            }
            if (!uiObjects[i].isAlreadyActive) {
                uiObjects[i].gameObject.SetActive(isEditing);
            }
        }
        if (!isEditing) {
            PickUpWeapon.Instance.show(false);
        }
    }

    public void SetButtonsVisible(bool visible) {
        for (int i = 0; i < uiObjects.Count; i++) {
            uiObjects[i].wasLastEdited = false;
            uiObjects[i].SetOriginalGraphicColor();
            sizeSlider.gameObject.SetActive(false);

            // The same recorded-visibility rule as toggleEditing applies here, showing or hiding
            // the recorded-hidden elements without changing edit mode.
            if (isEditing) {
                uiObjects[i].isAlreadyActive = uiObjects[i].gameObject.activeSelf;
            }
            if (!uiObjects[i].isAlreadyActive) {
                uiObjects[i].gameObject.SetActive(visible);
            }
        }
    }

    public void startEditing() {
        // The flag is set directly, without the container, slider or visibility changes that
        // toggleEditing makes.
        isEditing = true;
    }

    public void stopEditing() {
        // The full exit path runs only when edit mode is on.
        if (isEditing) {
            toggleEditing();
        }
    }

}
