/*
 * Runs one Conquest capture point. The master client counts who stands within 8 units, moves a
 * capture value between -1 and 1, and reports the value and ownership changes through
 * MatchManager. Every client draws the shared value as a raised flag and an on-screen marker.
 * MethodManager drives UpdateFast from Start until OnDestroy; it does nothing until both the local
 * player and MatchManager exist, and its first such call registers the flag and builds the marker.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Flag : MonoBehaviour {

	/// <summary>
	/// Local heights the raised flag moves between, from neutral to full capture.
	/// </summary>
	const float MAX_HEIGHT = 8.81f;
	const float MIN_HEIGHT = 4.35f;

	public GameObject usFlag, russianFlag;
	public Transform flagUITransform;
	[HideInInspector]
	public Image flagUIImage;
	[HideInInspector]
	public Text flagUIText;

	// 0 means the flag is neutral, -1 means it is taken by team 0, 1 by team 1
	[HideInInspector]
	public float takenValue;

	// this is updated on only the master client
	float localTakenValue;
	public int flagID;

	bool registeredWithMatchManager;
	float timeSinceTakenValueUpdated;

	[HideInInspector]
	public int ownerTeam;

	[HideInInspector]
	public List<Transform> spawns;

	void Awake() {

		spawns = new List<Transform>();

		// add the spawn points for the flag to the flag's spawns list
		Transform[] transforms = GetComponentsInChildren<Transform>();
		for (int i=0; i<transforms.Length; i++) {
			// Matches by name, and GetComponentsInChildren includes this object's own transform as
			// well.
			if (transforms[i].gameObject.name.Contains("Spawn")) {
				spawns.Add(transforms[i]);
			}
		}

		// The flag survives only in a Photon room whose modeName property is Conquest; offline it
		// is always destroyed.
		if (PhotonNetwork.inRoom) {
			
			string modeName = (string)PhotonNetwork.room.customProperties["modeName"];
			
			if (modeName != "Conquest") {
				
				Destroy(gameObject);
				return;
				
			} 
		} else {
			
			Destroy(gameObject);
			return;
			
		}
	}

	// Use this for initialization
	void Start () {


		MethodManager.singleton.AddMethod(UpdateFast);
	
	}

	/// <summary>
	/// Sets the shared value and the master's working copy together, so the master carries on from
	/// the reported value.
	/// </summary>
	public void UpdateTakenValue(float value ) {
		takenValue = value;
		localTakenValue = value;
	}

	public void UpdateOwnerTeam(int team) {
		ownerTeam = team;

		// The reward goes only to a local player within 8 units (64 squared) whose team is the new
		// owner: team 0 owns at -1, team 1 at 1.
		if ((GameManager.playerScript.transform.position - transform.position).sqrMagnitude < 64f) {

			if ((GameManager.playerScript.teamNumber == 0 && team == -1) || (GameManager.playerScript.teamNumber == 1 && team == 1)) {
				PopupMenuScript.Instance.showPopup("CONQUEST CAPTURE", string.Empty, 300, PlayerScript.WeaponType.M4A1, 0.9f);
				GameManager.Instance.AddMoney(300);
				GameManager.Instance.AddXP(300);
			}

		}
	}

	/// <summary>
	/// Switches the visible flag and recolours the marker only when the state changes, so calling
	/// it every frame costs little.
	/// </summary>
	void SetFlag(bool isTeamFlag) {

		if (isTeamFlag) {

			if (!usFlag.activeSelf) {

				usFlag.SetActive(true);

				SetFlagOutlineColor(GameManager.blueColor);

				flagUIImage.rectTransform.localEulerAngles = Vector3.zero;
				flagUIText.rectTransform.localEulerAngles = Vector3.zero;

			}

			if (russianFlag.activeSelf) {

				russianFlag.SetActive(false);

			}

		} else {

			if (usFlag.activeSelf) {
				
				usFlag.SetActive(false);
				
			}
			
			if (!russianFlag.activeSelf) {
				
				russianFlag.SetActive(true);

				SetFlagOutlineColor(GameManager.orangeColor);
				
				// The text is a child of the marker image, so its +45 cancels the image's -45 and
				// the letter stays upright.
				flagUIImage.rectTransform.localEulerAngles = new Vector3(0, 0, -45);
				flagUIText.rectTransform.localEulerAngles = new Vector3(0, 0, 45);
				
			}

		}

	}

	void SetFlagOutlineColor(Color c) {
		
		// The marker is created lazily in UpdateFast, so colour changes before registration are
		// skipped.
		if (!flagUIImage)
			return;
		flagUIImage.color = c;
		flagUIText.color = c;
		
	}

	void OnDestroy() {

		if (MethodManager.singleton  &&  MethodManager.singleton.methods.Contains(UpdateFast)) 
			MethodManager.singleton.RemoveMethod(UpdateFast);

		
	}
	
	void UpdateFast() {

		if (GameManager.playerScript && MatchManager.singleton) {

			if (!registeredWithMatchManager) {
				
				MatchManager.singleton.flags.Add(flagID, this);
				
				registeredWithMatchManager = true;
				
				GameObject flagUIObject = Instantiate(PrefabManager.Instance.flagUI);
				
				flagUIObject.transform.SetParent(GameManager.Instance.overheadCanvas.transform);
				
				flagUIObject.transform.SetAsFirstSibling();
				
				flagUIImage = flagUIObject.GetComponent<Image>();
				flagUIText = flagUIObject.transform.GetChild(0).GetComponent<Text>();
				flagUIObject.transform.localScale = Vector3.one;
				
				// IDs 0 to 6 get the letters A to G; any other ID keeps the prefab's text.
				switch (flagID) {
					
				case 0:
					
					flagUIText.text = "A";

					break;
				
				case 1:
					
					flagUIText.text = "B";
					
					break;
					
				case 2:
					
					flagUIText.text = "C";
					
					break;
					
				case 3:
					
					flagUIText.text = "D";
					
					break;
				
				case 4:
					
					flagUIText.text = "E";
					
					break;
					
				case 5:
					
					flagUIText.text = "F";
					
					break;
					
				case 6:
					
					flagUIText.text = "G";
					
					break;
					
				}
				
			} 
		
			if (flagUIImage  &&  GameManager.playerScript  &&  GameManager.Instance.activeCamera) {
				
				
				Camera camera = GameManager.Instance.activeCamera;
				Vector3 camDif = flagUITransform.position - camera.transform.position;
				
				// A positive dot product means the point is in front of the camera. Behind it, or
				// with the HUD off, the marker is hidden rather than projected to a mirrored
				// screen spot.
				if ((Vector3.Dot(camera.transform.forward, camDif) > 0)   &&  GameManager.Instance.hudEnabled) {
					
					flagUIImage.rectTransform.position = camera.WorldToScreenPoint(flagUITransform.position);
					
					if (!flagUIImage.enabled) {
						
						flagUIImage.enabled = true;
						flagUIText.enabled = true;
						
					}
					
				} else if (flagUIImage.enabled) {
				
					flagUIImage.enabled = false;
					flagUIText.enabled = false;

				}
			}
				

			// Only the master client computes capture progress; other clients only display
			// takenValue.
			if (PhotonNetwork.isMasterClient) {

				timeSinceTakenValueUpdated += Time.deltaTime;
				
				int score = 0;
				
				// Each living player within 8 units counts -1 for team 0 and +1 for team 1, so
				// equal numbers cancel and the value does not move.
				foreach (KeyValuePair<int, PlayerScript> p in GameManager.players) {
					if (p.Value  &&  p.Value.mpHealth > 0) {

					if ((p.Value.transform.position - transform.position).sqrMagnitude < 64f) {
								
								if (p.Value.teamNumber == 0) 
									score-=1;
								else if (p.Value.teamNumber == 1) 
									score+=1;
						}
					}
				}
				
				if (score != 0) {
					float push = 0;
					
					if (score > 0) {
						push = 1f;
					} else if (score < 0) {
						push = -1f;
					}
					
					// Capped at three: e.g. 5 team 1 players against 1 team 0 player gives score
					// 4, push 3, so 0.36 per second; a full swing from -1 to 1 takes about 5.6
					// seconds.
					push = Mathf.Min(3f, Mathf.Abs(score)) * Mathf.Sign(push);
					
					localTakenValue = Mathf.Clamp(localTakenValue +  push*0.12f*Time.deltaTime, -1f, 1f);

					// Ownership changes only when the value is pinned at an end. The cast gives -1
					// or 1, and MatchManager is told once per change.
					if ((localTakenValue == 1f  &&  ownerTeam != 1)  ||  (localTakenValue == -1f  &&  ownerTeam != -1)) {
						ownerTeam = (int)localTakenValue;
						MatchManager.singleton.UpdateFlagOwnerTeam(flagID, (int)localTakenValue);
					}
				}
				
				// Sends at most about once every 0.3 seconds, and only when the local value
				// differs from the shared one.
				if (localTakenValue != takenValue  &&  timeSinceTakenValueUpdated > 0.3f) {
					
					timeSinceTakenValueUpdated = 0;
					
					
					MatchManager.singleton.UpdateFlagTakenValue(flagID, localTakenValue);
					
				}
			}

			// A neutral value hides both flags.
			if (takenValue == 0) {

				if (usFlag.activeSelf) 
					usFlag.SetActive(false);
				if (russianFlag.activeSelf)
					russianFlag.SetActive(false);
			} else {

				if (Mathf.Abs(takenValue) != 1) {

					// While contested, the marker alpha pulses between about 0.12 and 0.72
					// (184/255 plus 0.3 times sin minus 1). At full capture it is set back to
					// opaque once.
					SetFlagOutlineColor(new Color(flagUIText.color.r, flagUIText.color.g, flagUIText.color.b, (184f/255f) + 0.3f*(Mathf.Sin(Time.time * 3f) -1f)));


				} else if (flagUIText.color.a != 1f) {

					SetFlagOutlineColor(new Color(flagUIText.color.r, flagUIText.color.g, flagUIText.color.b,1f));


				}
				
				// For example, takenValue -0.5 gives 0.5 × 4.46 + 4.35 = 6.58.
				float height = Mathf.Abs(takenValue) *(MAX_HEIGHT - MIN_HEIGHT) + MIN_HEIGHT;
				
				Transform movingFlagTransform = null;
				
				if (takenValue < 0) {
					
					// the blue team should have the us flag
					if (GameManager.playerScript.teamNumber == 0) {
						
						movingFlagTransform = usFlag.transform;
						SetFlag(true);
						
					}
					// the orange team should have the russian flag
					else if (GameManager.playerScript.teamNumber == 1) {
						
						movingFlagTransform = russianFlag.transform;
						SetFlag(false);
						
					}
					
				} else if (takenValue > 0) {
					
					// the blue team should have the russian flag
					if (GameManager.playerScript.teamNumber == 0) {
						
						movingFlagTransform = russianFlag.transform;
						SetFlag(false);
						
					}
					// the orange team should have the us flag
					else if (GameManager.playerScript.teamNumber == 1) {
						
						movingFlagTransform = usFlag.transform;
						SetFlag(true);
						
					}
					
				}
				
				// Stays null if the local team number is neither 0 nor 1, and then no flag is
				// moved.
				if (movingFlagTransform) {
					
					// Each frame it covers 5 × deltaTime of the remaining gap along local z, using
					// usFlag's x and y for both flags.
					movingFlagTransform.localPosition = Vector3.Lerp(movingFlagTransform.localPosition, new Vector3(usFlag.transform.localPosition.x, usFlag.transform.localPosition.y, height), Time.deltaTime*5f);
					
				}
			}
		}
	}
}
