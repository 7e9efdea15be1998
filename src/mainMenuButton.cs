using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
// ReSharper disable All

public class mainMenuButton : MonoBehaviour, IPointerUpHandler {
	public bool ignoreMultiplayer;
	public bool doBoth;

	#region Implementation of IPointerUpHandler

	public void OnPointerUp(PointerEventData data){
		if (UIAudioManager.Instance) {
			UIAudioManager.Instance.PlayClip(UIAudioManager.Instance.MainMenuSound);
		}

		if (PhotonNetwork.inRoom) {
			if (Application.platform == RuntimePlatform.WebGLPlayer) {
				try {
					Application.ExternalEval("midrollSurprise()");
					PlayerPrefs.SetInt("adShowing", 1);
				}
				catch (System.Exception) {
					
				}
			}
			
			PhotonNetwork.Disconnect();
			
			#if !MARMALADE
			System.GC.Collect();
			#endif
			Resources.UnloadUnusedAssets();
			PlayerPrefs.SetInt("InGameMenu", 1);
			SceneManager.LoadScene("MultiplayerScene");
		}else if (GameManager.multiplayer == true && !ignoreMultiplayer || doBoth) {
			if (PhotonNetwork.connected) {
				PhotonNetwork.Disconnect();
			}

			#if !MARMALADE
			System.GC.Collect();
			#endif
			Resources.UnloadUnusedAssets();
			SceneManager.LoadScene("MainMenu");
		}else{
			#if !MARMALADE
			System.GC.Collect();
			#endif
			Resources.UnloadUnusedAssets();
			SceneManager.LoadScene("MainMenu");
		}
	}

	#endregion
}
