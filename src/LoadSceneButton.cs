/*
 * A component whose Start and Update are empty, so it does nothing.
 */
#pragma warning disable 618, 108
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoadSceneButton : MonoBehaviour {
  void Start(){
  }
  void Update(){}
}
