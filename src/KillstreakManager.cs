/*
 * Tracks the local player's kill streak and matches it against up to four equipped killstreaks
 * read from PlayerPrefs. Awake and Start load the equipped killstreaks into currentKillstreaks,
 * sorted by kill cost, one per button. SetCurrentKillStreak enables a button once the streak
 * reaches that entry's cost. UseKillstreak spends it, applies its effect and schedules
 * DisableKillstreak after its duration. Each type can be used only once per life, until
 * ResetCurrentKillStreak clears the used list. UpdateFast runs through MethodManager for arrow-key
 * input and pulsing colors; in menu mode only the sprite lookup is built.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class KillstreakManager : MonoBehaviour
{
	/// <summary>
	/// Singleplayer is fixed here by whether a Photon room is joined. The two size deltas are
	/// captured once as the baseline for ResizeButtons. With inMenu set, only the sprite dictionary
	/// is built, which is all GetKillstreakSpritesFromLoadout needs.
	/// </summary>
	private void Awake()
	{
		KillstreakManager.singleton = this;
		if (!this.inMenu)
		{
			if (PhotonNetwork.inRoom)
			{
				this.singleplayer = false;
			}
			else
			{
				this.singleplayer = true;
			}
			this.killStreakText = base.GetComponent<GraphicColorExtra>();
			this.currentStreak = 0;
			this.originalSizeDelta = this.killstreakButtonParent.GetComponent<Graphic>().rectTransform.sizeDelta;
			this.originalButtonSizeDelta = this.killstreakButtons[0].GetComponent<Graphic>().rectTransform.sizeDelta;
		}
		this.killstreakSpritesDictionary = new Dictionary<KillstreakManager.Killstreak, Sprite>();
		this.FillSpritesDictionary();
	}

	/// <summary>
	/// Pairs sprites with enum values in ascending order, skipping None. killstreakSpritesInOrder
	/// must therefore list UAV, SuperSoldier, CounterUAV, AdvancedUAV, Haste, Nuke, EMP in that
	/// order and hold at least seven entries.
	/// </summary>
	private void FillSpritesDictionary()
	{
		int spriteIndex = 0;
		foreach (KillstreakManager.Killstreak killstreak in Enum.GetValues(typeof(KillstreakManager.Killstreak)))
		{
			if (killstreak != KillstreakManager.Killstreak.None)
			{
				this.killstreakSpritesDictionary.Add(killstreak, this.killstreakSpritesInOrder[spriteIndex]);
				spriteIndex++;
			}
		}
	}

	private void Start()
	{
		// UpdateFast is registered here and removed again in OnDestroy.
		MethodManager.singleton.AddMethod(this.UpdateFast);
		if (!this.inMenu)
		{
			this.killStreakText.enabled = false;
			if (this.singleplayer)
			{
				this.killstreakButtonParent.gameObject.SetActive(false);
			}
			this.LoadKillstreaks();
			// All buttons start disabled; SetCurrentKillStreak enables them as the streak grows.
			for (int i = 0; i < this.killstreakButtons.Length; i++)
			{
				this.SetButtonActive(i, false);
			}
		}
	}

	/// <summary>
	/// Reads the same four PlayerPrefs keys as LoadKillstreaks, for any loadout, and returns the
	/// sprites sorted by kill cost without touching buttons or state, so it works in menu mode.
	/// </summary>
	public Sprite[] GetKillstreakSpritesFromLoadout(int loadout)
	{
		List<KillstreakManager.KillstreakStats> equippedStats = new List<KillstreakManager.KillstreakStats>();
		for (int i = 0; i < 4; i++)
		{
			// The key is the loadout number, then "killstreak", then the slot; for example,
			// loadout 1 slot 2 reads "1killstreak2". A missing key yields 0, which is None and is
			// skipped.
			KillstreakManager.Killstreak killstreak = (KillstreakManager.Killstreak)PlayerPrefs.GetInt(loadout + "killstreak" + i);
			if (killstreak != KillstreakManager.Killstreak.None)
			{
				equippedStats.Add(this.GetKillstreakStats(killstreak));
			}
		}
		equippedStats.Sort((KillstreakManager.KillstreakStats a, KillstreakManager.KillstreakStats b) => a.kills.CompareTo(b.kills));
		Sprite[] sprites = new Sprite[equippedStats.Count];
		for (int j = 0; j < equippedStats.Count; j++)
		{
			sprites[j] = this.killstreakSpritesDictionary[equippedStats[j].killstreak];
		}
		return sprites;
	}

	public void ReloadKillstreaks()
	{
		// Types whose button is currently enabled are remembered by value, so their availability
		// carries over even if the new loadout puts them on different buttons.
		List<byte> availableKillstreaks = new List<byte>();
		for (int i = 0; i < this.killstreakButtons.Length; i++)
		{
			if (this.killstreakButtons[i].raycastTarget)
			{
				availableKillstreaks.Add(this.currentKillstreaks[i]);
			}
		}
		// Cleared first because LoadKillstreaks appends to this list rather than replacing it.
		this.currentKillstreaks = new List<ObscuredByte>();
		this.LoadKillstreaks();
		for (int j = 0; j < this.killstreakButtons.Length; j++)
		{
			this.SetButtonActive(j, false);
			if (j < this.currentKillstreaks.Count && availableKillstreaks.Contains(this.currentKillstreaks[j]))
			{
				this.SetButtonActive(j, true);
			}
		}
		// Re-applying the current streak enables any newly equipped type the streak already
		// qualifies for.
		this.SetCurrentKillStreak((int)this.currentStreak);
	}

	/// <summary>
	/// raycastTarget also serves as the "available" flag read by UseKillstreak,
	/// SetCurrentKillStreak and ReloadKillstreaks; the color is a highlight when available and a
	/// translucent grey otherwise.
	/// </summary>
	private void SetButtonActive(int buttonIndex, bool active)
	{
		this.killstreakButtons[buttonIndex].raycastTarget = active;
		if (active)
		{
			this.killstreakButtons[buttonIndex].color = new Color(1f, 0.47450983f, 0f, 0.78431374f);
		}
		else
		{
			this.killstreakButtons[buttonIndex].color = new Color(0.8156863f, 0.8156863f, 0.8156863f, 0.39215687f);
		}
	}

	public void ResizeButtons()
	{
		for (int i = 0; i < this.killstreakButtons.Length; i++)
		{
			// Scales each button by the parent's width change. For example, a parent 200 wide
			// originally and 300 now gives 1.5, so a 60x60 button becomes 90x90.
			this.killstreakButtons[i].rectTransform.sizeDelta = this.killstreakButtonParent.rectTransform.sizeDelta.x / this.originalSizeDelta.x * this.originalButtonSizeDelta;
			this.killstreakButtons[i].rectTransform.localScale = Vector3.one;
		}
	}

	private void LoadKillstreaks()
	{
		// Falls back to loadout 0 when no local player exists yet.
		int loadout = 0;
		if (GameManager.playerScript)
		{
			loadout = GameManager.playerScript.activeLoadout;
		}
		List<KillstreakManager.KillstreakStats> equippedStats = new List<KillstreakManager.KillstreakStats>();
		for (int i = 0; i < 4; i++)
		{
			KillstreakManager.Killstreak killstreak = (KillstreakManager.Killstreak)PlayerPrefs.GetInt(loadout + "killstreak" + i);
			if (killstreak != KillstreakManager.Killstreak.None)
			{
				equippedStats.Add(this.GetKillstreakStats(killstreak));
			}
		}
		// Ascending kill cost puts the cheapest killstreak on button 0, so a button's index equals
		// its index in currentKillstreaks.
		equippedStats.Sort((KillstreakManager.KillstreakStats a, KillstreakManager.KillstreakStats b) => a.kills.CompareTo(b.kills));
		for (int j = 0; j < equippedStats.Count; j++)
		{
			this.currentKillstreaks.Add((byte)equippedStats[j].killstreak);
			this.killstreakButtons[j].sprite = this.killstreakSpritesDictionary[equippedStats[j].killstreak];
		}
	}

	public void DisableKillstreak()
	{
		// Cancels the pending timer so an early call does not leave a second call queued. The
		// button stays disabled afterward because the type remains in
		// killstreaksUsedInCurrentLife.
		base.CancelInvoke("DisableKillstreak");
		this.SetButtonActive((int)this.killstreakIndexInUse, false);
		if (GameManager.playerScript)
		{
			GameManager.playerScript.DisableKillstreak();
		}
		this.killstreakInUse = KillstreakManager.Killstreak.None;
	}

	public float TimeLeftInKillstreak()
	{
		float duration = this.GetKillstreakStats(this.killstreakInUse).duration;
		// For example, a 30 s UAV activated at time 100 gives 18 at time 112; with nothing in use,
		// the default stats give duration 0, so the result is negative.
		return duration - (Time.time - this.timeActivatedKillstreak);
	}

	public void UseKillstreak(int buttonIndex)
	{
		// Out-of-range indexes are ignored, because the arrow keys always pass 0 to 2 no matter
		// how many killstreaks are equipped.
		if (this.currentKillstreaks.Count <= buttonIndex)
		{
			return;
		}
		KillstreakManager.Killstreak killstreak = (KillstreakManager.Killstreak)(byte)this.currentKillstreaks[buttonIndex];
		// Only one killstreak runs at a time. The button must be shown and enabled, its type
		// unused this life, and a local player must exist.
		if (this.killstreakInUse == KillstreakManager.Killstreak.None && this.killstreakButtons[buttonIndex].gameObject.activeSelf && this.killstreakButtons[buttonIndex].raycastTarget && !this.killstreaksUsedInCurrentLife.Contains((byte)killstreak) && GameManager.playerScript)
		{
			this.killstreakInUse = killstreak;
			this.killstreakIndexInUse = buttonIndex;
			this.killstreaksUsedInCurrentLife.Add((byte)killstreak);
			this.SetButtonActive(buttonIndex, false);
			if (GameManager.playerScript)
			{
				GameManager.playerScript.UseKillstreak(killstreak);
				this.timeActivatedKillstreak = Time.time;
				// Each case shows a popup, grants money and XP equal to the popup's amount, and
				// schedules DisableKillstreak after the type's duration.
				switch (killstreak)
				{
				case KillstreakManager.Killstreak.UAV:
					PopupMenuScript.Instance.showPopup("UAV", string.Empty, 250, PlayerScript.WeaponType.M4A1, 0.7f);
					GameManager.Instance.AddMoney(250);
					GameManager.Instance.AddXP(250);
					foreach (KeyValuePair<int, PlayerScript> entry in GameManager.players)
					{
						// Flashes only living enemies outside the local team that have a map item
						// and lack the DontShowOnMiniMap perk.
						if (entry.Value && entry.Value.mpHealth > 0f && !entry.Value.HasPerk(PerkManager.Perk.DontShowOnMiniMap) && !entry.Value.mPhotonView.isMine && entry.Value.mapItem && !GameManager.playerScript.IsPlayerOnTeam(entry.Value, GameManager.playerScript))
						{
							entry.Value.mapItem.Flash(this.GetKillstreakStats(killstreak).duration);
						}
					}
					base.Invoke("DisableKillstreak", this.GetKillstreakStats(killstreak).duration);
					break;
				case KillstreakManager.Killstreak.AdvancedUAV:
					PopupMenuScript.Instance.showPopup("ADVANCED UAV", string.Empty, 600, PlayerScript.WeaponType.M4A1, 0.7f);
					GameManager.Instance.AddMoney(600);
					GameManager.Instance.AddXP(600);
					foreach (KeyValuePair<int, PlayerScript> entry in GameManager.players)
					{
						// Unlike UAV, this ignores health and that perk, and also switches the
						// markers to triangles.
						if (entry.Value && !entry.Value.mPhotonView.isMine && entry.Value.mapItem && !GameManager.playerScript.IsPlayerOnTeam(entry.Value, GameManager.playerScript))
						{
							entry.Value.mapItem.Flash(this.GetKillstreakStats(killstreak).duration);
							entry.Value.mapItem.SetAsTriangle(true);
						}
					}
					base.Invoke("DisableKillstreak", this.GetKillstreakStats(killstreak).duration);
					break;
				case KillstreakManager.Killstreak.SuperSoldier:
					PopupMenuScript.Instance.showPopup("SUPER SOLDIER ACTIVATED", string.Empty, 650, PlayerScript.WeaponType.M4A1, 0.7f);
					GameManager.Instance.AddMoney(650);
					GameManager.Instance.AddXP(650);
					base.Invoke("DisableKillstreak", this.GetKillstreakStats(killstreak).duration);
					break;
				case KillstreakManager.Killstreak.Haste:
					PopupMenuScript.Instance.showPopup("HASTE ACTIVATED", string.Empty, 500, PlayerScript.WeaponType.M4A1, 0.7f);
					GameManager.Instance.AddMoney(500);
					GameManager.Instance.AddXP(500);
					CustomizeHUDScript.Instance.RecolorImages(new Color(0.86f, 1f, 0f, 0.5f));
					GameManager.playerScript.SetOriginalFOV(66f);
					base.Invoke("DisableKillstreak", this.GetKillstreakStats(killstreak).duration);
					break;
				case KillstreakManager.Killstreak.Nuke:
					PopupMenuScript.Instance.showPopup("NUKE", string.Empty, 4000, PlayerScript.WeaponType.M4A1, 0.7f);
					GameManager.Instance.AddMoney(4000);
					GameManager.Instance.AddXP(4000);
					AudioManager.Instance.PlayNukeSiren();
					// The overlay appears 6 s into the nuke's 10 s duration, after the siren has
					// started.
					base.Invoke("ShowNukeOverlay", 6f);
					base.Invoke("DisableKillstreak", this.GetKillstreakStats(killstreak).duration);
					break;
				case KillstreakManager.Killstreak.EMP:
					PopupMenuScript.Instance.showPopup("EMP", string.Empty, 800, PlayerScript.WeaponType.M4A1, 0.7f);
					GameManager.Instance.AddMoney(800);
					GameManager.Instance.AddXP(800);
					base.Invoke("DisableKillstreak", this.GetKillstreakStats(killstreak).duration);
					break;
				case KillstreakManager.Killstreak.CounterUAV:
					PopupMenuScript.Instance.showPopup("COUNTER UAV", string.Empty, 500, PlayerScript.WeaponType.M4A1, 0.7f);
					GameManager.Instance.AddMoney(500);
					GameManager.Instance.AddXP(500);
					base.Invoke("DisableKillstreak", this.GetKillstreakStats(killstreak).duration);
					break;
				}
			}
		}
	}

	private void ShowNukeOverlay()
	{
		NukeOverlay.singleton.ShowNuke();
	}

	private bool HasKillstreak(KillstreakManager.Killstreak k)
	{
		return this.currentKillstreaks.Contains((byte)k);
	}

	private List<KillstreakManager.Killstreak> GetValidKillstreaks()
	{
		// The perk lowers every threshold by one by counting an extra kill: UAV needs 4, so 3
		// kills with the perk count as 4.
		int streak = (int)this.currentStreak;
		if (GameManager.playerScript && GameManager.playerScript.HasPerk(PerkManager.Perk.KillStreakRequiresOneLessKill))
		{
			streak++;
		}
		List<KillstreakManager.Killstreak> validKillstreaks = new List<KillstreakManager.Killstreak>();
		for (int i = 0; i < this.currentKillstreaks.Count; i++)
		{
			if (streak >= this.GetKillstreakStats((KillstreakManager.Killstreak)(byte)this.currentKillstreaks[i]).kills)
			{
				validKillstreaks.Add((KillstreakManager.Killstreak)(byte)this.currentKillstreaks[i]);
			}
		}
		return validKillstreaks;
	}

	public void ShowWarning(KillstreakManager.Killstreak k)
	{
		this.killstreakWarningText.enabled = true;
		// A repeat call restarts the 3 s hide timer rather than stacking hides.
		this.killstreakWarningText.text = "[ " + this.GetKillstreakStats(k).warningText + " ]";
		base.CancelInvoke("HideKillstreakWarningText");
		base.Invoke("HideKillstreakWarningText", 3f);
	}

	private void HideKillstreakWarningText()
	{
		this.killstreakWarningText.enabled = false;
	}

	/// <summary>
	/// Fixed per-type values. None matches no case and returns defaults: kills 0, null texts and
	/// duration 0.
	/// </summary>
	public KillstreakManager.KillstreakStats GetKillstreakStats(KillstreakManager.Killstreak killstreak)
	{
		KillstreakManager.KillstreakStats result;
		result = default(KillstreakManager.KillstreakStats);
		result.killstreak = killstreak;
		switch (killstreak)
		{
		case KillstreakManager.Killstreak.UAV:
			result.name = "UAV";
			result.kills = 4;
			result.description = "Show all enemies on the map for 20 seconds.";
			result.warningText = "ENEMY UAV INBOUND";
			result.duration = 30f;
			break;
		case KillstreakManager.Killstreak.CounterUAV:
			result.name = "Counter UAV";
			result.kills = 5;
			result.description = "Disables enemy's minimaps for 20 seconds.";
			result.warningText = "COUNTER UAV INBOUND";
			result.duration = 30f;
			break;
		case KillstreakManager.Killstreak.SuperSoldier:
			result.name = "Super Soldier";
			result.kills = 13;
			result.description = "Bullets turn blue and have increased damage for 30 seconds.";
			result.warningText = "AN ENEMY HAS USED SUPER SOLDIER";
			result.duration = 25f;
			break;
		case KillstreakManager.Killstreak.AdvancedUAV:
			result.name = "Advanced UAV";
			result.kills = 8;
			result.description = "Show all enemies on the map as triangles for 30 seconds.";
			result.warningText = "HOSTILE A-UAV INBOUND";
			result.duration = 30f;
			break;
		case KillstreakManager.Killstreak.Haste:
			result.name = "Haste";
			result.kills = 9;
			result.description = "Increase sprinting speed, aiming speed, jumping height, and reload speed for 25 seconds.";
			result.warningText = "AN ENEMY HAS USED HASTE";
			result.duration = 25f;
			break;
		case KillstreakManager.Killstreak.Nuke:
			result.name = "Nuke";
			result.kills = 25;
			result.description = "Kills everyone in the game including you.";
			result.warningText = "TACTICAL NUKE INCOMING!";
			result.duration = 10f;
			break;
		case KillstreakManager.Killstreak.EMP:
			result.name = "EMP";
			result.kills = 15;
			result.description = "Disables the enemy team's HUD";
			result.warningText = "EMP! HUD OFFLINE";
			result.duration = 30f;
			break;
		}
		return result;
	}

	public void ResetCurrentKillStreak()
	{
		// Starts a new life: types used before become available again once the streak reaches
		// their cost.
		this.killstreaksUsedInCurrentLife.Clear();
		this.SetCurrentKillStreak(0);
	}

	public void AddKillToKillStreak()
	{
		this.SetCurrentKillStreak((int)this.currentStreak + 1);
	}

	private int GetKillstreakIndex(KillstreakManager.Killstreak k)
	{
		// Returns 0 when the type is not equipped, so callers must pass equipped types, as the
		// results of GetValidKillstreaks are.
		if (this.currentKillstreaks.Contains((byte)k))
		{
			return this.currentKillstreaks.IndexOf((byte)k);
		}
		return 0;
	}

	public void SetCurrentKillStreak(int streak)
	{
		// The streak is stored even in singleplayer, where no buttons or text are updated.
		this.currentStreak = streak;
		if (this.singleplayer)
		{
			return;
		}
		List<KillstreakManager.Killstreak> validKillstreaks = this.GetValidKillstreaks();
		for (int i = 0; i < validKillstreaks.Count; i++)
		{
			int killstreakIndex = this.GetKillstreakIndex(validKillstreaks[i]);
			// Skips buttons that are already enabled, so the "NOW AVAILABLE" message fires only
			// once per type per life.
			if (!this.killstreakButtons[killstreakIndex].raycastTarget && !this.killstreaksUsedInCurrentLife.Contains((byte)validKillstreaks[i]))
			{
				this.SetButtonActive(killstreakIndex, true);
				this.killstreakAvailableText.enabled = true;
				this.killstreakAvailableText.text = "[ " + this.GetKillstreakStats((KillstreakManager.Killstreak)(byte)this.currentKillstreaks[killstreakIndex]).name + " NOW AVAILABLE ]";
				base.CancelInvoke("HideKillstreakAvailableText");
				base.Invoke("HideKillstreakAvailableText", 3.5f);
			}
		}
		// The counter shows from 3 kills, for example "5 KILLSTREAK", and hides below that.
		if ((int)this.currentStreak >= 3)
		{
			if (!this.killStreakText.enabled)
			{
				this.killStreakText.enabled = true;
			}
			this.killStreakText.text = this.currentStreak.ToString() + " KILLSTREAK";
		}
		else if (this.killStreakText.enabled)
		{
			this.killStreakText.enabled = false;
		}
	}

	private void HideKillstreakAvailableText()
	{
		this.killstreakAvailableText.enabled = false;
	}

	private void OnDestroy()
	{
		// Removes the callback only if it is still registered and MethodManager still exists.
		if (MethodManager.singleton && MethodManager.singleton.methods.Contains(this.UpdateFast))
		{
			MethodManager.singleton.RemoveMethod(this.UpdateFast);
		}
	}

	private void UpdateFast()
	{
		// In singleplayer the button panel is kept hidden, except while the HUD is being edited.
		if (this.singleplayer)
		{
			if (!CustomizeHUDScript.Instance.isEditing && this.killstreakButtonParent.gameObject.activeSelf)
			{
				this.killstreakButtonParent.gameObject.SetActive(false);
			}
			return;
		}
		if (!GameManager.mobile)
		{
			// On non-mobile, the left, up and right arrows map to button slots 0, 1 and 2.
			if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				this.UseKillstreak(0);
			}
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				this.UseKillstreak(1);
			}
			if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				this.UseKillstreak(2);
			}
		}
		if (!this.inMenu)
		{
			if (this.killStreakText.enabled)
			{
				// This alpha, and the green pulse brightness below, follow |sin(7t)|·0.5+0.5,
				// which swings between 0.5 and 1.
				this.killStreakText.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(Time.time * 7f)) * 0.5f + 0.5f);
			}
			if (this.killstreakInUse != KillstreakManager.Killstreak.None)
			{
				float pulse = Mathf.Abs(Mathf.Sin(Time.time * 7f)) * 0.5f + 0.5f;
				this.killstreakButtons[(int)this.killstreakIndexInUse].color = new Color(0.4f * pulse, 0.9f * pulse, 0.4f * pulse, 0.78431374f);
			}
		}
	}

	/// <summary>
	/// Button slot of the running killstreak, used to pulse and later disable it; it only matters
	/// while killstreakInUse is not None.
	/// </summary>
	private ObscuredInt killstreakIndexInUse = 0;

	public static KillstreakManager singleton;

	public GraphicColorExtra killstreakAvailableText;

	public GraphicColorExtra killstreakWarningText;

	public bool inMenu;

	private float timeActivatedKillstreak;

	public GraphicColorExtra[] killstreakButtons;

	public GraphicColorExtra killstreakButtonParent;

	public KillstreakManager.Killstreak killstreakInUse;

	/// <summary>
	/// Equipped types as byte values, parallel to killstreakButtons: entry i is the killstreak on
	/// button i.
	/// </summary>
	private List<ObscuredByte> currentKillstreaks = new List<ObscuredByte>();

	private Vector2 originalSizeDelta;

	private Vector2 originalButtonSizeDelta;

	/// <summary>
	/// Types already spent since the last ResetCurrentKillStreak; this list blocks both reuse and
	/// re-enabling.
	/// </summary>
	private List<ObscuredByte> killstreaksUsedInCurrentLife = new List<ObscuredByte>();

	private ObscuredInt currentStreak = 0;

	public Sprite[] killstreakSpritesInOrder;

	public Dictionary<KillstreakManager.Killstreak, Sprite> killstreakSpritesDictionary;

	private GraphicColorExtra killStreakText;

	private bool singleplayer;

	/// <summary>
	/// FillSpritesDictionary depends on this order and on None being the first value.
	/// </summary>
	public enum Killstreak
	{
		None,
		UAV,
		SuperSoldier,
		CounterUAV,
		AdvancedUAV,
		Haste,
		Nuke,
		EMP
	}

	public struct KillstreakStats
	{
		public KillstreakManager.Killstreak killstreak;

		public int kills;

		public string name;

		public string description;

		public string warningText;

		public float duration;
	}
}
