/*
 * Tracks XP in PlayerPrefs, maps it to ranks, and animates rank progress on a results screen. Rank
 * thresholds and per-rank money rewards are built in Awake, along with the rank at which each perk
 * unlocks. With useUI set, Start captures the XP from the last screen visit and stores the current
 * XP for the next one. ShowIncrease then starts Update, which moves a slider from old to new XP.
 * Each rank crossed pauses the animation to award money and can queue a perk screen.
 * HideMoneyAndPerkText resumes it once FinishScalingMoneyText or FinishShowingUnlockedPerk is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class XPManager : MonoBehaviour {
	
	public static XPManager singleton;
	
	public bool useUI = false;
	public Slider rankSlider;
	public Text rankText;
	public Text addedXPText;
	public Text addedMoneyText;
	public GameObject continueButton;
	
	public GameObject perkUnlockedScreen;
	public Text perkUnlockedText;
	public Image perkUnlockedImage;
	PerkManager.Perk queuedUnlockedPerkToShow;
	
	int pastXP;
	
	bool showingIncrease = false;
	
	int increase;
	
	int shownMovingXP;
	
	int[] ranks;
	int[] moneyForRanks;
	
	public Dictionary<PerkManager.Perk, int> perkUnlocksPerRank;
	
	void Awake () {
		singleton = this;
		FillRanksAndMoneyForRanks();
		
		// Perks unlock one per rank, from rank 2 through rank 23.
		perkUnlocksPerRank = new Dictionary<PerkManager.Perk, int>();
		perkUnlocksPerRank.Add(PerkManager.Perk.AimFaster, 2);
		perkUnlocksPerRank.Add(PerkManager.Perk.DecreaseExplosiveHurtDamage, 3);
		perkUnlocksPerRank.Add(PerkManager.Perk.DontShowOnMiniMap, 4);
		perkUnlocksPerRank.Add(PerkManager.Perk.ExtendedMagazines, 5);
		perkUnlocksPerRank.Add(PerkManager.Perk.ExtraMags, 6);
		perkUnlocksPerRank.Add(PerkManager.Perk.ExtraThrowable, 7);
		perkUnlocksPerRank.Add(PerkManager.Perk.FasterReload, 8);
		perkUnlocksPerRank.Add(PerkManager.Perk.FasterSprinting, 9);
		perkUnlocksPerRank.Add(PerkManager.Perk.FastRegen, 10);
		perkUnlocksPerRank.Add(PerkManager.Perk.FastSwitching, 11);
		perkUnlocksPerRank.Add(PerkManager.Perk.IncreaseExplosiveDamage, 12);
		perkUnlocksPerRank.Add(PerkManager.Perk.MoveFasterWhileAiming, 13);
		perkUnlocksPerRank.Add(PerkManager.Perk.ShowOnMiniMapForLessTime, 14);
		perkUnlocksPerRank.Add(PerkManager.Perk.SilentFootsteps, 15);
		perkUnlocksPerRank.Add(PerkManager.Perk.SprintWhileReloading, 16);
		perkUnlocksPerRank.Add(PerkManager.Perk.TriggerFinger, 17);
		perkUnlocksPerRank.Add(PerkManager.Perk.KillStreakRequiresOneLessKill, 18);
		perkUnlocksPerRank.Add(PerkManager.Perk.HeadshotsGiveMoreXP, 19);
		perkUnlocksPerRank.Add(PerkManager.Perk.HearFootstepsLouder, 20);
		perkUnlocksPerRank.Add(PerkManager.Perk.InvisibleNametag, 21);
		perkUnlocksPerRank.Add(PerkManager.Perk.FasterKnife, 22);
		perkUnlocksPerRank.Add(PerkManager.Perk.FMJ, 23);
	}
	
	void FillRanksAndMoneyForRanks() {
		// ranks[i] is the cumulative XP where rank i + 1 ends. The step between thresholds grows
		// by 1.2 each time: 2500, 4300, 6460. The money rewards rise by 60 each: 260, 320, 380.
		ranks = new int[140];
		moneyForRanks = new int[140];
		int currentXP = 1000;
		int currentMoney = 200;
		int lastAmountXPIncreaseTo = 1500;
		int moneyMultiply = 60;
		for (int i = 0; i < ranks.Length; i ++) {
			currentXP += lastAmountXPIncreaseTo;
			ranks[i] = currentXP;
			currentMoney += moneyMultiply;
			moneyForRanks[i] = currentMoney;
			lastAmountXPIncreaseTo = (int)(lastAmountXPIncreaseTo * 1.2f);
			
		}
		
		
	}

	// Use this for initialization
	void Start () {
		if (useUI) {
			PlayerPrefs.SetInt("ShowRankScene", 0);//make sure player doesn't go to rank scene
			if (Application.platform == RuntimePlatform.LinuxPlayer) {
				Application.LoadLevel("MultiplayerScene");
			}
			// pastXP is read before the PastXP key is overwritten below, so the animation covers
			// only XP gained since the last visit.
			pastXP = GetPastXP();
			int [] rankFloorCeil = GetRankFloorCeil(GetRank(pastXP));
			float floor = rankFloorCeil[0];
			float ceiling = rankFloorCeil[1];
			
			// Slider shows progress within the current rank, from 0 at its floor to 1 at its
			// ceiling.
			rankSlider.value = (GetPastXP() - floor) / (ceiling - floor);
			rankText.text = "RANK " + GetRank(pastXP);
			
			PlayerPrefs.SetInt("PastXP", GetXP());
			PlayerPrefs.Save();
		}
	}
	
	public void ShowIncrease() {
		
		increase = GetXP() - pastXP;
		showingIncrease = true;
		shownMovingXP = pastXP;
		addedXPText.text = "+ " + increase + " XP";
		
		addedXPText.GetComponent<UIFadeInScript>().Play();
	}
	
	void Update() {
		
		if (showingIncrease) {
			int lastRank = GetRank(shownMovingXP);
			// The display advances one full rank length of XP per second, so rank 1 (2500 XP)
			// fills in one second. Mathf.Min clamps it at the target, so the equality check below
			// is eventually reached.
			shownMovingXP = (int)Mathf.Min(shownMovingXP + (GetRankXPLength(lastRank) * Time.deltaTime), pastXP + increase);
			
			int newRank = GetRank(shownMovingXP);
			// ShowMoneyAdd clears showingIncrease, so the animation stays paused until
			// HideMoneyAndPerkText sets it again.
			if (newRank != lastRank) {
				rankText.text = "RANK " + GetRank(shownMovingXP);
				ShowMoneyAdd(newRank);
				
				if (perkUnlocksPerRank.ContainsValue(newRank)) {
					
					// If several perks shared a rank only the last one found would be queued; the
					// table above gives each rank one perk.
					foreach (KeyValuePair<PerkManager.Perk, int> entry in perkUnlocksPerRank) {
						if (entry.Value == newRank) {
							queuedUnlockedPerkToShow = entry.Key;												
						}
					}
				
				}
			}
			
			int [] rankFloorCeil = GetRankFloorCeil(newRank);
			float floor = rankFloorCeil[0];
			float ceiling = rankFloorCeil[1];
			
			rankSlider.value = (shownMovingXP - floor) / (ceiling - floor);
			
			if (shownMovingXP == (pastXP + increase)) {
				FinishShowingMovingXP();
			}
			
		}
		
	}
	
	void FinishShowingMovingXP() {
		
		showingIncrease = false;
		// Invoke looks the method up by name, so renaming ShowContinueButton would silently stop
		// the button from appearing.
		Invoke ("ShowContinueButton", 0.5f);
	}
	
	void ShowContinueButton() {
		continueButton.gameObject.SetActive(true);
	}
	
	void ShowPerkUnlocked(PerkManager.Perk perk) {
		
		perkUnlockedScreen.SetActive(true);
		showingIncrease = false;
		
		rankText.enabled = false;
		addedXPText.enabled = false;
		rankSlider.gameObject.SetActive(false);
		
		perkUnlockedText.GetComponent<TextScaleDown>().Play();
		perkUnlockedImage.sprite = PerkManager.singleton.perkSpritesDictionary[perk];
	}
	
	void ShowMoneyAdd(int rank) {
		
		showingIncrease = false;
		
		rankText.enabled = false;
		addedXPText.enabled = false;
		rankSlider.gameObject.SetActive(false);
		
		addedMoneyText.color = addedMoneyText.GetComponent<UIInitialColorScript>().originalColor;
		addedMoneyText.GetComponent<TextScaleDown>().Play();
		int moneyToAdd = GetMoneyForEarningRank(rank);
		addedMoneyText.text = "+ $" + moneyToAdd;
		
		AddMoney(moneyToAdd);
	}
	
	void AddMoney(int amount) {
		// Credits live in ObscuredPrefs under the CreditsManager key, unlike XP, which uses plain
		// PlayerPrefs.
		int credits = ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey);
		credits += amount;
		ObscuredPrefs.SetInt(CreditsManager.creditsPrefsKey, credits);
	}
	
	public void FinishScalingMoneyText() {
		Invoke ("HideMoneyAndPerkText", 1);
	}
	
	public void FinishShowingUnlockedPerk() {
		Invoke ("HideMoneyAndPerkText", 2);
	}
	
	/// <summary>
	/// Resumes the XP animation. A queued perk is shown next, which pauses it again, and the queue
	/// is then cleared so each perk appears once.
	/// </summary>
	void HideMoneyAndPerkText() {
		showingIncrease = true;
		
		rankText.enabled = true;
		addedXPText.enabled = true;
		rankSlider.gameObject.SetActive(true);
		
		addedMoneyText.color = Color.clear;
		perkUnlockedScreen.SetActive(false);
	
		if (queuedUnlockedPerkToShow != PerkManager.Perk.None) {
			ShowPerkUnlocked(queuedUnlockedPerkToShow);
			queuedUnlockedPerkToShow = PerkManager.Perk.None;
		}
		
	}
	
	int GetMoneyForEarningRank(int rank) {
		// Ranks are 1-based; reaching rank 2 pays moneyForRanks[1], which is 320.
		return moneyForRanks[rank - 1];
	}
	
	int GetRankXPLength(int rank) {
		int [] floorAndCeiling = GetRankFloorCeil(rank);
		return floorAndCeiling[1] - floorAndCeiling[0];
	}
	
	int GetPastXP() {
		return PlayerPrefs.GetInt("PastXP");
	}
	
	/// <summary>
	/// Returns the first rank whose ceiling is above xp; for example, 3000 XP gives rank 2, since
	/// 2500 ≤ 3000 &lt; 4300. XP below zero, or at or beyond the last threshold, falls through to
	/// rank 1.
	/// </summary>
	public int GetRank(int xp) {
		int lastFloor = 0;
		for(int i = 0; i < ranks.Length; i ++) {
			if (xp >= lastFloor && xp < ranks[i]) {
				return i + 1;
			}
			lastFloor = ranks[i];
		}
		
			
		return 1;
	}
	
	/// <summary>
	/// Returns the XP bounds of a rank; rank 1 spans 0 to 2500, and rank 2 spans 2500 to 4300.
	/// </summary>
	public int [] GetRankFloorCeil(int rank) {
		int [] rankFloorCeil = new int[2];
		if (rank == 1) {
			rankFloorCeil[0] = 0;
		} else {
			rankFloorCeil[0] = ranks[rank - 2];
		}
		
		rankFloorCeil[1] = ranks[rank - 1];
		return rankFloorCeil;
	}
	
	public int GetXP() {
		return PlayerPrefs.GetInt("XP");
	}
	
	public void addXP(int amt) {
		int xp = PlayerPrefs.GetInt("XP");
		xp += amt;
		// Only sets the value; nothing here calls PlayerPrefs.Save.
		PlayerPrefs.SetInt("XP", xp);
	}
}
