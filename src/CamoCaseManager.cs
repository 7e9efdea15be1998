/*
 * Runs the case-opening panel: buying a case for gold, opening it and revealing three random camos
 * the player does not yet own. Buying and opening only write pending changes to ObscuredPrefs,
 * call AS_CanvasUI.OnSuccessfulLogin and show the loading view. SetCases is what restores the
 * panel; when TryOpenCase has set waitingToOpenCase, that same call also starts the opening.
 * During an opening, each UnlockCamo call fills one slot, shared through camosToBeOpened,
 * camoButtons, camoTexts and gunObjects. A player with loginID -1 is sent to the Login scene
 * before any of this runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

public class CamoCaseManager : MonoBehaviour
{
	/// <summary>
	/// BuyOneCase compares the gold balance with this and sends its negative as the gold change.
	/// </summary>
	public static int casePrice = 300;

	public static CamoCaseManager singleton;

	public GameObject turningObjectPrefab;

	public GameObject purchaseCases;
	public GameObject openCase;
	public GameObject getMoreGold;

	public Text openCaseText;
	public Text buyCasesText;

	public GameObject doneOpeningButton;

	public GameObject caseOpeningContainer;
	public GameObject sidebar;

	/// <summary>
	/// Slots still to reveal in the current opening. OpenCase sets it to three, and each UnlockCamo
	/// call counts it down until the done button shows.
	/// </summary>
	int camosToBeOpened;

	/// <summary>
	/// camoButtons and camoTexts are read with the same slot index from UnlockCamo, so both arrays
	/// must have an entry for every index a button passes.
	/// </summary>
	public RectTransform[] camoButtons;
	public Text[] camoTexts;

	public GameObject loading;

	/// <summary>
	/// Holds the rotating parent objects made by UnlockCamo, so DeleteAllGunObjects can destroy
	/// each shown gun along with its parent.
	/// </summary>
	private List<GameObject> gunObjects = new List<GameObject>();

	[HideInInspector]
	public ObscuredInt cases;
	private bool casesSet;

	/// <summary>
	/// Set by TryOpenCase so that the next SetCases call goes straight into OpenCase.
	/// </summary>
	private bool waitingToOpenCase;

	void Awake()
	{
		singleton = this;

		casesSet = false;
		// The panel starts hidden behind the loading view until SetCases reveals it.
		ShowLoading();
		waitingToOpenCase = false;
	}

	/// <summary>
	/// Hides every child of the first child transform and shows the loading object. SetCases
	/// reverses both steps.
	/// </summary>
	void ShowLoading()
	{
		for(int i = 0; i < transform.GetChild(0).childCount; i++)
			transform.GetChild(0).GetChild(i).gameObject.SetActive(false);

		loading.SetActive(true);
	}

	private void Start()
	{
		if (ObscuredPrefs.GetInt("loginID") == -1)
		{
			SceneManager.LoadScene("Login");
			return;
		}
		
		AS_CanvasUI.singleton.OnSuccessfulLogin(ObscuredPrefs.GetInt("loginID"), false);
	}

	public void TryOpenCase()
	{
		if (ObscuredPrefs.GetInt("loginID") == -1)
		{
			SceneManager.LoadScene("Login");
			return;
		}
		
		// Asks for one case to be taken away (-1) in the same request that reloads the account
		// data.
		ObscuredPrefs.SetInt("casestoadd", -1);
		AS_CanvasUI.singleton.OnSuccessfulLogin(ObscuredPrefs.GetInt("loginID"), false);

		waitingToOpenCase = true;

		ShowLoading();
	}

	public void OpenCase()
	{
		transform.GetChild(0).gameObject.SetActive(false);
		caseOpeningContainer.SetActive(true);
		sidebar.SetActive(false);

		// One opening always reveals three camos.
		camosToBeOpened = 3;

		doneOpeningButton.SetActive(false);

		for(int i = 0; i < camoButtons.Length; i++)
			camoButtons[i].gameObject.SetActive(true);

		for(int i = 0; i < camoTexts.Length; i++)
			camoTexts[i].gameObject.SetActive(false);
	}

	public void DeleteAllGunObjects()
	{
		PlayerPrefs.Save();

		for(int i = 0; i < gunObjects.Count; i++)
		{
			Destroy(gunObjects[i]);
		}
	}

	public void UnlockCamo(int index)
	{
		// When the count hits zero on the third pick, the done button appears.
		camosToBeOpened--;

		if(camosToBeOpened == 0)
			doneOpeningButton.SetActive(true);

		List<string> gunNames = new List<string>();

		gunNames.Add("M4A1");
		gunNames.Add("AK-12");
		gunNames.Add("FAMAS");
		gunNames.Add("M40A5");
		gunNames.Add("SAIGA 12K");
		gunNames.Add("SCAR-H");
		gunNames.Add("MPX");
		gunNames.Add("AS VAL");
		gunNames.Add("SRR-61");
		gunNames.Add("MG4");
		gunNames.Add("MP412 REX");
		gunNames.Add("COMPACT .45");
		gunNames.Add("BUTTERFLY KNIFE");
		gunNames.Add("G18");
		gunNames.Add("870 MCS");

		// Tries random guns until one still lacks a camo. A gun whose camos are all owned is
		// removed, so the loop ends after at most one pick per gun.
		while(gunNames.Count != 0)
		{
			string randomGun = gunNames[Random.Range(0, gunNames.Count)];

			List<CamoManager.CamoType> camosForThisGun = new List<CamoManager.CamoType>();

			foreach(CamoManager.CamoType t in System.Enum.GetValues(typeof(CamoManager.CamoType)))
			{
				//this gun doesn't have this camo
				if(t != CamoManager.CamoType.None && t != CamoManager.CamoType.SxC && t != CamoManager.CamoType.Mobcrush && ObscuredPrefs.GetInt(randomGun + "_HASCAMO_" + (int)t) == 0)
					camosForThisGun.Add(t);
			}

			//This gun doesn't have any unlockable camos
			if(camosForThisGun.Count == 0)
			{
				// Dropping the gun stops it from being drawn again, so the loop cannot spin on a
				// fully unlocked gun.
				gunNames.Remove(randomGun);
				continue;
			}

			CamoManager.CamoType randomCamo = camosForThisGun[Random.Range(0, camosForThisGun.Count)];

			camoButtons[index].gameObject.SetActive(false);
			
			// Takes the slot's screen point and pushes it eight units in front of the main camera.
			// The 3D gun then appears where the button was.
			Vector3 screenPosition = Camera.main.WorldToScreenPoint(camoButtons[index].position);
			screenPosition = new Vector3(screenPosition.x, screenPosition.y, 8f);
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
			GameObject turningObject = Instantiate(turningObjectPrefab, worldPosition, Quaternion.identity);
			
			// The gun is tilted -35 degrees about z and parented to the turning object, so it
			// rotates with that object.
			GameObject gunObject = Instantiate(LoadoutGuns.singleton.GetGunPrefabWithName(randomGun), worldPosition, Quaternion.Euler(0f, 0f, -35f));
			gunObject.transform.SetParent(turningObject.transform);
			
			GunCustomizeScript gunCustomizeScript = gunObject.GetComponent<GunCustomizeScript>();
			gunCustomizeScript.AddCamo(randomCamo);
			gunCustomizeScript.SetGunCamo(CamoManager.Instance.GetCamoColors(randomCamo));

			gunObjects.Add(turningObject);
			
			camoTexts[index].text = CamoManager.Instance.GetCamoStatsFromType(randomCamo).name + "\n" + randomGun;
			camoTexts[index].gameObject.SetActive(true);

			// Marks the camo as owned. For example, a gun G and Tiger (enum value 1) give the key
			// "G_HASCAMO_1".
			ObscuredPrefs.SetInt(randomGun + "_HASCAMO_" + (int)randomCamo, 1);

			break;
		}

		// If every gun already had every camo, the slot stays unfilled, and the done button is
		// shown anyway so the player can leave.
		if(gunNames.Count == 0)
		{
			doneOpeningButton.SetActive(true);
		}
	}

	public void BuyOneCase()
	{
		if (ObscuredPrefs.GetInt("loginID") == -1)
		{
			SceneManager.LoadScene("Login");
			return;
		}

		// With a casePrice of 300, a balance of 300 passes (300 - 300 = 0), while 299 gives -1 and
		// opens the get-more-gold prompt.
		if(LoadoutManager.Instance.goldAmount - casePrice >= 0)
		{
			ShowLoading();
			
			// Writes the pending case and gold changes, then reloads the account through the login
			// call.
			ObscuredPrefs.SetInt("casestoadd", 1);
			
			ObscuredPrefs.SetInt("goldtoadd", -casePrice);
			
			AS_CanvasUI.singleton.OnSuccessfulLogin(ObscuredPrefs.GetInt("loginID"), false);
		}
		else
			getMoreGold.SetActive(true);
	}


	/// <summary>
	/// Brings the panel back from loading and stores the case count. OPEN CASE shows only when at
	/// least one case is available.
	/// </summary>
	public void SetCases(int amount)
	{
		for(int i = 0; i < transform.GetChild(0).childCount; i++)
			transform.GetChild(0).GetChild(i).gameObject.SetActive(true);
		
		loading.SetActive(false);
		getMoreGold.SetActive(false);

		casesSet = true;
		cases = amount;

		if (cases > 0)
		{
			openCase.SetActive(true);
			openCaseText.text = ("OPEN CASE (" + cases + " AVAILABLE)");
		}
		else
		{
			openCase.SetActive(false);
		}
		
		// The flag is cleared before OpenCase, so one TryOpenCase leads to exactly one opening.
		if(waitingToOpenCase)
		{
			waitingToOpenCase = false;
			OpenCase();
		}
	}
}
