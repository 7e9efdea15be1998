/*
 * Flips the referenced object's active state each time a pointer is released over this object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class ToggleActivity : MonoBehaviour, IPointerUpHandler {
    public GameObject gObject;
    
    public void OnPointerUp(PointerEventData data)
    {
        gObject.SetActive(!gObject.activeSelf);
    }
}
