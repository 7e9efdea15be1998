// The Loadout scene (build index 6): the loadout editor with its weapons, attachments and camos, the killstreak and
// perk menus, the camo cases, and the credits and gold shops, wired as the built scene wires them.
using System;
using System.Collections.Generic;
using System.Linq;
using Headless;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Registers scene 6 and every prefab that Build and its helpers later fetch with
	/// Engine.Prefab. Those lookups go by exact name, so a name changed on one side must be changed
	/// on the other.
	/// </summary>
	static partial void RegisterLoadout()
	{
		Engine.RegisterScene(6, "Loadout", LoadoutScene.Build);
		// This registers one prefab for each weapon and throwable, 21 in all (17 guns plus 4
		// throwables), each named "Loadout " plus its display name. The table in Build asks for
		// exactly these 21 names.
		foreach (string gun in LoadoutScene.guns.Concat(LoadoutScene.throwables))
		{
			string name = gun;
			// The lambda captures the per-iteration copy, so each factory builds its own model:
			// "Loadout MG4" always calls GunModel("MG4").
			Engine.RegisterPrefab("Loadout " + name, () => LoadoutScene.GunModel(name));
		}
		// Both menu items share one builder. The lambda picks which method of the freshly added
		// item component a tap calls, for example a perk item's own ShowPerkDescription.
		Engine.RegisterPrefab("KillstreakUIItem", () => LoadoutScene.MenuItem<KillstreakUIItem>("KillstreakUIItem", i => i.ShowKillstreakDescription));
		Engine.RegisterPrefab("PerkUIItem", () => LoadoutScene.MenuItem<PerkUIItem>("PerkUIItem", i => i.ShowPerkDescription));
		Engine.RegisterPrefab("CaseTurningObject", () => Obj("CaseTurningObject").AddComponent<BouncingTurningScript>().gameObject);
	}

	/// <summary>
	/// A menu item the game spawns from a prefab takes the name of the icon it shows once it shows one, so that the
	/// start's taps can find it as a player finds it by its icon (the engine's part: the icon is what is drawn).
	/// </summary>
	sealed class NamedByIcon : MonoBehaviour
	{
		/// <summary>
		/// This runs in Start, so a sprite that the spawning code assigns after instantiating the
		/// item is already set. An item with no Image, or with an Image but no sprite, keeps its
		/// prefab name.
		/// </summary>
		void Start()
		{
			Image icon = GetComponent<Image>();
			if (icon != null && icon.sprite != null) gameObject.name = icon.sprite.name;
		}
	}

	static class LoadoutScene
	{
		/// <summary>
		/// GunModel compares against these exact strings to choose sights and barrels, and to
		/// decide whether a model gets anchors. A renamed sniper or pistol therefore drops into the
		/// rifle sights, and a renamed shotgun gains the suppressor.
		/// </summary>
		public static readonly string[] guns = { "M4A1", "AK-12", "FAMAS", "M40A5", "SRR-61", "SAIGA 12K", "MP412 REX", "SCAR-H", "MPX",
			"COMPACT .45", "RPG-7V2", "MG4", "AS VAL", "BUTTERFLY KNIFE", "G18", "M320 HE", "870 MCS" };
		/// <summary>
		/// Names in this list get only a body renderer from GunModel, with no customize script.
		/// </summary>
		public static readonly string[] throwables = { "M67 FRAG", "M84 FLASHBANG", "M18 SMOKE GRENADE", "THROWING KNIFE" };

		/// <summary>
		/// These six sights go to every firearm that is neither a sniper nor a pistol. That covers
		/// the assault rifles, MPX, MG4, AS VAL and both shotguns.
		/// </summary>
		static readonly AttachmentManager.SightType[] rifleSights = { AttachmentManager.SightType.HOLO, AttachmentManager.SightType.RDS,
			AttachmentManager.SightType.MiniRDS, AttachmentManager.SightType.ACOG, AttachmentManager.SightType.Kobra, AttachmentManager.SightType.Coyote };
		/// <summary>
		/// The only sights for M40A5 and SRR-61.
		/// </summary>
		static readonly AttachmentManager.SightType[] sniperSights = { AttachmentManager.SightType.RifleScope, AttachmentManager.SightType.ACOG };
		/// <summary>
		/// The only sights for MP412 REX, COMPACT .45 and G18.
		/// </summary>
		static readonly AttachmentManager.SightType[] pistolSights = { AttachmentManager.SightType.MiniRDS, AttachmentManager.SightType.RDS };

		/// <summary>A weapon's loadout model: its renderer, attachment anchors and the attachments it takes; throwables are a plain model.</summary>
		public static GameObject GunModel(string name)
		{
			GameObject root = Obj(name);
			MeshRenderer body = Add<MeshRenderer>("Body", root.transform);
			// Throwables stop here, with just the root and its Body renderer.
			if (throwables.Contains(name)) return root;
			// Every non-throwable gets the customize script. The knife and both launchers return
			// just after this with only their renderer set, and no anchors or attachment lists.
			GunCustomizeScript gun = root.AddComponent<GunCustomizeScript>();
			gun.gunRenderers = new Renderer[] { body };
			bool firearm = name != "BUTTERFLY KNIFE" && name != "RPG-7V2" && name != "M320 HE";
			if (!firearm) return root;
			// Iron sights are a visible mesh child. The optics rail below starts inactive.
			gun.IronSights = Obj("IronSights", root.transform);
			gun.IronSights.AddComponent<MeshRenderer>();
			gun.OpticsRail = Obj("OpticsRail", root.transform, false);
			gun.sightTransformTarget = Obj("SightTarget", root.transform).transform;
			gun.laserSightTransformTarget = Obj("LaserTarget", root.transform).transform;
			gun.barrelTransformTarget = Obj("BarrelTarget", root.transform).transform;
			// Examples: "G18" is a pistol and gets MiniRDS and RDS. "SRR-61" is a sniper and gets
			// RifleScope and ACOG. "MPX" is neither, so it gets all six rifle sights.
			bool sniper = name == "M40A5" || name == "SRR-61", pistol = name == "MP412 REX" || name == "COMPACT .45" || name == "G18";
			// ToList makes a new list on each call, so editing one model's sights never touches
			// the shared static arrays or another model.
			gun.possibleSights = (sniper ? sniperSights : pistol ? pistolSights : rifleSights).ToList();
			gun.possibleAccessories = new List<AttachmentManager.AccessoryType> { AttachmentManager.AccessoryType.RedLaserSight, AttachmentManager.AccessoryType.GreenLaserSight };
			gun.possibleBarrels = new List<AttachmentManager.BarrelType>();
			// SAIGA 12K and 870 MCS keep an empty barrel list. Every other firearm can take only
			// the suppressor.
			if (name != "SAIGA 12K" && name != "870 MCS") gun.possibleBarrels.Add(AttachmentManager.BarrelType.Suppressor);
			return root;
		}

		/// <summary>A killstreak or perk item: its icon, the selection outline as its first child, a tap showing its description.</summary>
		public static GameObject MenuItem<T>(string name, Func<T, UnityEngine.Events.UnityAction> onClick) where T : Component
		{
			// The item keeps its prefab name until NamedByIcon renames it in Start.
			GameObject go = Obj(name);
			go.AddComponent<RectTransform>();
			go.AddComponent<Image>();
			// Added before any other child so it is child 0.
			Add<Image>("Outline", go.transform);
			// The item component exists before the Button, so onClick(item) binds the tap to this
			// very instance.
			T item = go.AddComponent<T>();
			go.AddComponent<Button>().onClick.AddListener(onClick(item));
			go.AddComponent<NamedByIcon>();
			return go;
		}

		/// <summary>
		/// Builds one blank sprite per enum name except "None", named after that member. The
		/// sprites come in the order Enum.GetNames returns, which is by underlying value. Items
		/// that show these icons get renamed to the member name by NamedByIcon.
		/// </summary>
		static Sprite[] Icons<TEnum>() where TEnum : struct, Enum
		{
			return Enum.GetNames(typeof(TEnum)).Where(n => n != "None").Select(n =>
			{
				// The rect spans the whole 64x64 texture, with the pivot at its centre.
				Sprite icon = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
				icon.name = n;
				return icon;
			}).ToArray();
		}

		static RectTransform Rect(string name, Transform parent, bool active = true)
		{
			return Obj(name, parent, active).AddComponent<RectTransform>();
		}

		static Button LabelledButton(string name, Transform parent, string text, UnityEngine.Events.UnityAction onClick, out Text label)
		{
			// The label is the button's child, named with the button name plus "Label". The out
			// parameter lets callers store the Text straight into a manager field.
			Button button = Button(name, parent, onClick);
			label = Label(name + "Label", button.transform, text);
			return button;
		}

		// A bar of the weapon stats: the filled part is a child of a 200 px wide frame.
		static RectTransform Bar(string name, Transform parent)
		{
			RectTransform frame = Rect(name, parent);
			// This is the 200 px frame. The fill that callers receive is its child.
			frame.sizeDelta = new Vector2(200f, 12f);
			RectTransform fill = Rect(name + "Fill", frame);
			// The fill starts at zero width, so the bar shows empty until its width is changed.
			fill.sizeDelta = new Vector2(0f, 12f);
			return fill;
		}

		static WeaponStatsUI StatsPanel(string name, Transform parent, bool isSingleton)
		{
			// Every child is prefixed with the panel name. For example, "WeaponStats" gets
			// "WeaponStatsDamage" with a child "WeaponStatsDamageFill".
			WeaponStatsUI stats = Add<WeaponStatsUI>(name, parent);
			stats.isSingleton = isSingleton;
			stats.damage = Bar(name + "Damage", stats.transform);
			stats.accuracy = Bar(name + "Accuracy", stats.transform);
			stats.hipFire = Bar(name + "HipFire", stats.transform);
			stats.range = Bar(name + "Range", stats.transform);
			stats.rateOfFire = Label(name + "RateOfFire", stats.transform, "");
			stats.price = Label(name + "Price", stats.transform, "");
			return stats;
		}

		public static void Build()
		{
			// Common returns the canvas under which all of this scene's UI is built.
			Transform canvas = Common();

			GameObject cameraObject = Obj("Main Camera");
			// The MainCamera tag is what lets Camera.main find this camera.
			cameraObject.tag = "MainCamera";
			Camera cam = cameraObject.AddComponent<Camera>();
			cameraObject.AddComponent<CameraPan>();

			Add<GunStats>("GunStats");
			Add<XPManager>("XPManager");
			Add<AS_CanvasUI>("AccountSystem");
			Add<IAP>("IAP");
			KillstreakManager killstreakManager = Add<KillstreakManager>("KillstreakManager");
			// The killstreak manager is put in menu mode and given one icon per non-None
			// killstreak.
			killstreakManager.inMenu = true;
			killstreakManager.killstreakSpritesInOrder = Icons<KillstreakManager.Killstreak>();
			AttachmentManager attachmentManager = Add<AttachmentManager>("AttachmentManager");
			CamoManager camoManager = Add<CamoManager>("CamoManager");
			LoadoutGuns models = Add<LoadoutGuns>("LoadoutGuns");
			// Each pair names a public LoadoutGuns field and the gun whose prefab goes into it.
			// GetField returns null for a name LoadoutGuns lacks, and SetValue then throws, so a
			// renamed field must be renamed here too.
			foreach (var (field, gun) in new[] { ("loadoutM4A1", "M4A1"), ("loadoutAK12", "AK-12"), ("loadoutFAMAS", "FAMAS"), ("loadoutM40A5", "M40A5"),
				("loadoutSRR61", "SRR-61"), ("loadoutSaiga12K", "SAIGA 12K"), ("loadoutMP412Rex", "MP412 REX"), ("loadoutSCARH", "SCAR-H"),
				("loadoutMPX", "MPX"), ("loadoutCompact45", "COMPACT .45"), ("loadoutRPG7", "RPG-7V2"), ("loadoutMG4", "MG4"), ("loadoutASVAL", "AS VAL"),
				("loadoutButterflyKnife", "BUTTERFLY KNIFE"), ("loadoutM67Frag", "M67 FRAG"), ("loadoutM84Flashbang", "M84 FLASHBANG"),
				("loadoutM18SmokeGrenade", "M18 SMOKE GRENADE"), ("loadoutThrowingKnife", "THROWING KNIFE"), ("loadoutG18", "G18"),
				("loadoutM320HE", "M320 HE"), ("loadout870MCS", "870 MCS") })
				typeof(LoadoutGuns).GetField(field).SetValue(models, Engine.Prefab("Loadout " + gun));

			// The pivot that LoadoutManager is given for turning the shown gun.
			GameObject turning = Obj("GunRotationPoint");
			turning.AddComponent<BouncingTurningScript>();

			LoadoutManager lm = Add<LoadoutManager>("LoadoutManager");
			lm.cam = cam;
			lm.gunRotationPoint = turning.transform;

			// ---- the sidebar: credits, gold, and the tabs ----
			Transform sidebar = Obj("Sidebar", canvas).transform;
			lm.sidebar = sidebar.gameObject;
			// Single-element arrays: one credits label and one gold label in the sidebar.
			lm.moneyTexts = new[] { Label("CreditsText", sidebar, "") };
			lm.goldTexts = new[] { Label("GoldText", sidebar, "") };

			// Of the six panels, only the loadout panel starts active. The shops, cases and both
			// "get more" popups start hidden.
			GameObject loadoutPanel = Obj("LoadoutPanel", canvas);
			GameObject cases = Obj("CamoCases", canvas, false);
			GameObject creditsShop = Obj("CreditsShop", canvas, false);
			GameObject goldShop = Obj("GoldShop", canvas, false);
			GameObject getMoreCredits = Obj("GetMoreCredits", canvas, false);
			GameObject getMoreGold = Obj("GetMoreGold", canvas, false);
			lm.getMoreCredits = getMoreCredits;
			// These are the panels OpenPanel switches between. A panel left out of this array
			// would stay visible when another tab opens.
			GameObject[] panels = { loadoutPanel, cases, creditsShop, goldShop, getMoreCredits, getMoreGold };
			// These start as null because OpenPanel's lambda captures the variables. They are
			// assigned further down, before any tap can run that lambda.
			GameObject weaponView = null, killstreakView = null, perkView = null;
			UnityEngine.Events.UnityAction OpenPanel(GameObject panel)
			{
				return () =>
				{
					// Exactly one of the six panels ends up active. Opening the credits shop from
					// the "not enough credits" popup therefore also closes the popup.
					foreach (GameObject p in panels) p.SetActive(p == panel);
					bool loadout = panel == loadoutPanel;
					// Going back to the loadout always resets to the weapon view and slot 0, the
					// primary weapon.
					if (loadout)
					{
						weaponView.SetActive(true);
						killstreakView.SetActive(false);
						perkView.SetActive(false);
						lm.SetSlotType(0);
					}
					// Example: the gold tab passes false here, so the bottom gun models and the
					// current gun are hidden while the shop is open.
					lm.ShowBottomGuns(loadout);
					lm.ShowCurrentGunObject(loadout);
				};
			}
			Button("LoadoutTab", sidebar, OpenPanel(loadoutPanel));
			Button("CasesTab", sidebar, OpenPanel(cases));
			Button("CreditsTab", sidebar, OpenPanel(creditsShop));
			Button("GoldTab", sidebar, OpenPanel(goldShop));
			Button("MultiplayerButton", sidebar, lm.LoadMultiplayerScene);
			// The main-menu button is a mainMenuButton component with an Image but no Button added
			// here.
			Add<mainMenuButton>("MainMenuButton", sidebar).gameObject.AddComponent<Image>();

			Label("GetMoreCreditsText", getMoreCredits.transform, "NOT ENOUGH CREDITS");
			Button("GetCreditsButton", getMoreCredits.transform, OpenPanel(creditsShop));
			// Close only hides the popup and leaves the panel underneath as it was.
			Button("CloseGetMoreCredits", getMoreCredits.transform, () => getMoreCredits.SetActive(false));
			Label("GetMoreGoldText", getMoreGold.transform, "NOT ENOUGH GOLD");
			Button("GetGoldButton", getMoreGold.transform, OpenPanel(goldShop));
			Button("CloseGetMoreGold", getMoreGold.transform, () => getMoreGold.SetActive(false));

			// ---- the loadout panel: loadouts, slots, and the weapon, killstreak and perk views ----
			Transform panel = loadoutPanel.transform;
			lm.loadoutText = Label("LoadoutText", panel, "LOADOUT");
			var loadoutTexts = new Text[3];
			// A for loop shares one variable across iterations, so the copy to loadout is needed.
			// Without it, all three buttons would call SetActiveLoadout(3).
			for (int i = 0; i < 3; i++)
			{
				int loadout = i;
				LabelledButton("Loadout" + (i + 1), panel, "LOADOUT " + (i + 1), () => lm.SetActiveLoadout(loadout), out loadoutTexts[i]);
			}
			lm.loadoutButtonTexts = loadoutTexts;

			weaponView = Obj("WeaponView", panel);
			killstreakView = Obj("KillstreakView", panel, false);
			perkView = Obj("PerkView", panel, false);
			// Slots 0 to 2 use the weapon view, 3 the killstreak view and 4 the perk view. For
			// example, Slot(4) shows only the perk view, calls SetSlotType(4) and shows no gun
			// object.
			UnityEngine.Events.UnityAction Slot(int slot)
			{
				return () =>
				{
					weaponView.SetActive(slot < 3);
					killstreakView.SetActive(slot == 3);
					perkView.SetActive(slot == 4);
					lm.SetSlotType(slot);
					if (slot < 3) lm.ShowCurrentGunObject(true);
				};
			}
			// The three weapon buttons start with empty text. Their Text objects go straight into
			// lm through the out parameters.
			Button primary = LabelledButton("PrimaryButton", panel, "", Slot(0), out lm.primaryGunText);
			Button secondary = LabelledButton("SecondaryButton", panel, "", Slot(1), out lm.secondaryGunText);
			Button throwable = LabelledButton("ThrowableButton", panel, "", Slot(2), out lm.throwableText);
			Button killstreaks = LabelledButton("KillstreaksButton", panel, "KILLSTREAKS", Slot(3), out Text killstreaksText);
			Button perks = LabelledButton("PerksButton", panel, "PERKS", Slot(4), out Text perksText);
			// Each button's colourable pair is its own Image and its label.
			lm.primaryButtonColorables = new Graphic[] { primary.GetComponent<Image>(), lm.primaryGunText };
			lm.secondaryButtonColorables = new Graphic[] { secondary.GetComponent<Image>(), lm.secondaryGunText };
			lm.throwableButtonColorables = new Graphic[] { throwable.GetComponent<Image>(), lm.throwableText };
			lm.killstreakButtonColorables = new Graphic[] { killstreaks.GetComponent<Image>(), killstreaksText };
			lm.perksButtonColorables = new Graphic[] { perks.GetComponent<Image>(), perksText };
			// The gun position markers are children of their slot buttons.
			lm.primaryGunPosition = Rect("PrimaryGunPosition", primary.transform);
			lm.secondaryGunPosition = Rect("SecondaryGunPosition", secondary.transform);
			lm.throwablePosition = Rect("ThrowablePosition", throwable.transform);
			// Three killstreak icons and eight perk icons, numbered from 1, as children of their
			// slot buttons.
			lm.killstreakImages = Enumerable.Range(1, 3).Select(i => Add<Image>("KillstreakIcon" + i, killstreaks.transform)).ToArray();
			lm.perkImages = Enumerable.Range(1, 8).Select(i => Add<Image>("PerkIcon" + i, perks.transform)).ToArray();

			// These run after the views exist. The killstreak and perk builders move their views
			// under their own manager objects.
			BuildWeaponView(lm, weaponView.transform, attachmentManager, camoManager);
			BuildKillstreakMenu(panel, killstreakView);
			BuildPerkMenu(panel, perkView);
			BuildCases(cases, sidebar.gameObject, getMoreGold);
			BuildCreditsShop(creditsShop, getMoreGold);
			BuildGoldShop(goldShop);
		}

		static void BuildWeaponView(LoadoutManager lm, Transform view, AttachmentManager attachmentManager, CamoManager camoManager)
		{
			lm.gunNameText = Label("GunName", view, "");
			lm.gunScreenPosition = Rect("GunScreenPosition", view);
			Button("PreviousGun", view, lm.PreviousGun);
			Button("NextGun", view, lm.NextGun);
			// The purchase "button" is the label itself with a Button added, so its text and its
			// tap share one object.
			lm.purchaseButtonText = Label("PurchaseButton", view, "");
			lm.purchaseButtonText.gameObject.AddComponent<Button>().onClick.AddListener(lm.PurchaseGun);
			// Only the customize stats panel is stored on lm. The first panel is the one marked as
			// singleton.
			StatsPanel("WeaponStats", view, true);
			lm.weaponStatsCustomizeGun = StatsPanel("CustomizeStats", view, false);

			// The camo list and the attachment tabs, with a list for each kind of attachment.
			GameObject camoList = Obj("CamoList", view);
			lm.camoList = camoList;
			GameObject attachments = Obj("AttachmentsButton", view);
			lm.attachmentsButton = attachments;
			lm.sightsList = Obj("SightsList", view, false);
			lm.accessoriesList = Obj("AccessoriesList", view, false);
			lm.barrelsList = Obj("BarrelsList", view, false);
			// The camo tab ends attachment editing and hides all three attachment lists before
			// showing the camo list.
			LabelledButton("CamoTab", view, "CAMO", () =>
			{
				lm.StopEditingAttachments();
				lm.sightsList.SetActive(false);
				lm.accessoriesList.SetActive(false);
				lm.barrelsList.SetActive(false);
				camoList.SetActive(true);
				lm.ShowCamosList(camoList);
			}, out lm.camoButtonText);
			// All three attachment tabs share this action. It starts editing, hides the camo list
			// and passes its list to the given show method. It does not itself hide the other two
			// attachment lists.
			UnityEngine.Events.UnityAction Edit(Action<GameObject> show, GameObject list)
			{
				return () =>
				{
					lm.StartEditingAttachments();
					camoList.SetActive(false);
					show(list);
				};
			}
			LabelledButton("SightsTab", attachments.transform, "SIGHT", Edit(lm.ShowSightsList, lm.sightsList), out lm.sightButtonText);
			LabelledButton("AccessoriesTab", attachments.transform, "ACCESSORY", Edit(lm.ShowAccessoriesList, lm.accessoriesList), out lm.accessoryButtonText);
			LabelledButton("BarrelsTab", attachments.transform, "BARREL", Edit(lm.ShowBarrelsList, lm.barrelsList), out lm.barrelButtonText);

			// Every enum value gets a button, None included. None's object is named "NoSight",
			// while its label and the string passed to select and buy come from
			// GetSightNameFromType.
			foreach (AttachmentManager.SightType t in Enum.GetValues(typeof(AttachmentManager.SightType)))
				Attachment(lm, lm.sightsList.transform, t == AttachmentManager.SightType.None ? "NoSight" : t.ToString(), attachmentManager.GetSightNameFromType(t),
					b => { b.attachmentType = AttachmentManager.AttachmentType.Sight; b.sightType = t; }, lm.SetGunSight, lm.BuyGunSight);
			// This is the same pattern for accessories, with None named "NoAccessory".
			foreach (AttachmentManager.AccessoryType t in Enum.GetValues(typeof(AttachmentManager.AccessoryType)))
				Attachment(lm, lm.accessoriesList.transform, t == AttachmentManager.AccessoryType.None ? "NoAccessory" : t.ToString(), attachmentManager.GetAccessoryNameFromType(t),
					b => { b.attachmentType = AttachmentManager.AttachmentType.Accessory; b.accessoryType = t; }, lm.SetGunAccessory, lm.BuyGunAccessory);
			// This is the same pattern for barrels, with None named "NoBarrel".
			foreach (AttachmentManager.BarrelType t in Enum.GetValues(typeof(AttachmentManager.BarrelType)))
				Attachment(lm, lm.barrelsList.transform, t == AttachmentManager.BarrelType.None ? "NoBarrel" : t.ToString(), attachmentManager.GetBarrelNameFromType(t),
					b => { b.attachmentType = AttachmentManager.AttachmentType.Barrel; b.barrelType = t; }, lm.SetGunBarrel, lm.BuyGunBarrel);

			foreach (CamoManager.CamoType t in Enum.GetValues(typeof(CamoManager.CamoType)))
			{
				if (t == CamoManager.CamoType.Mobcrush || t == CamoManager.CamoType.SxC) continue; // not sold: no button
				// The display name is what the select and buy taps pass on. The enum value goes
				// only to the CamoButton.
				string camo = camoManager.GetCamoNameFromType(t), name = t == CamoManager.CamoType.None ? "NoCamo" : t.ToString();
				GameObject button = Obj(name, camoList.transform);
				Label(name + "Label", button.transform, camo);
				button.AddComponent<Image>();
				button.AddComponent<Button>().onClick.AddListener(() => lm.SetGunCamo(camo));
				button.AddComponent<CamoButton>().camoType = t;
				// None gets a select button but no buy button.
				if (t != CamoManager.CamoType.None) Button("Buy" + name, button.transform, () => lm.BuyGunCamo(camo));
			}
		}

		// An attachment's button: its name as the first child, its buy button (with its price as first child) beside it.
		static void Attachment(LoadoutManager lm, Transform list, string name, string shown, Action<AttachmentButton> kind,
			Action<string> select, Action<string> buy)
		{
			// The object is named after the enum member, for example "NoSight", while the label
			// shows the display name.
			GameObject go = Obj(name, list);
			Label(name + "Label", go.transform, shown);
			go.AddComponent<Image>();
			// Both select and buy receive the display name, not the enum value.
			go.AddComponent<Button>().onClick.AddListener(() => select(shown));
			AttachmentButton button = go.AddComponent<AttachmentButton>();
			// The kind callback sets which attachment type this button stands for and its value of
			// that type.
			kind(button);
			// None needs no purchase: its buy button stays hidden.
			button.buyButton = Button("Buy" + name, go.transform, () => buy(shown), shown != "None").gameObject;
			// The price label starts empty and is the buy button's first child.
			Label("Buy" + name + "Price", button.buyButton.transform, "");
		}

		static void BuildKillstreakMenu(Transform panel, GameObject view)
		{
			KillstreakMenuManager menu = Add<KillstreakMenuManager>("KillstreakMenu", panel);
			// The view moves under the menu object without keeping its world position, so its
			// local layout stays as built.
			view.transform.SetParent(menu.transform, false);
			Transform v = view.transform;
			menu.killstreakUIItemPrefab = Engine.Prefab("KillstreakUIItem");
			menu.killstreakUIItemsParent = Obj("KillstreakItems", v).transform;
			menu.killstreakName = Label("KillstreakName", v, "");
			menu.killstreakDescription = Label("KillstreakDescription", v, "");
			menu.killstreakPrice = Label("KillstreakPrice", v, "");
			// One image for each of the three killstreak slots.
			menu.killstreaks = Enumerable.Range(1, 3).Select(i => Add<Image>("KillstreakSlot" + i, v)).ToArray();
			menu.useKillstreak = Obj("UseKillstreak", v);
			// The three slot buttons sit under useKillstreak and place the selected killstreak in
			// slot 0, 1 or 2.
			menu.setInFirstSlot = Button("SetInFirstSlot", menu.useKillstreak.transform, () => menu.SetInSlot(0)).gameObject;
			menu.setInSecondSlot = Button("SetInSecondSlot", menu.useKillstreak.transform, () => menu.SetInSlot(1)).gameObject;
			menu.setInThirdSlot = Button("SetInThirdSlot", menu.useKillstreak.transform, () => menu.SetInSlot(2)).gameObject;
			Button("StopUsingKillstreak", v, menu.StopUsingKillstreak);
		}

		static void BuildPerkMenu(Transform panel, GameObject view)
		{
			PerkManager menu = Add<PerkManager>("PerkMenu", panel);
			view.transform.SetParent(menu.transform, false);
			Transform v = view.transform;
			// One icon per non-None perk, built the same way as the killstreak icons.
			menu.perkSpritesInOrder = Icons<PerkManager.Perk>();
			menu.perkUIItemPrefab = Engine.Prefab("PerkUIItem");
			menu.perkUIItemsParent = Obj("PerkItems", v).transform;
			menu.loadoutText = Label("PerkLoadoutText", v, "LOADOUT");
			menu.perkName = Label("PerkName", v, "");
			menu.perkDescription = Label("PerkDescription", v, "");
			menu.perkPrice = Label("PerkPrice", v, "");
			menu.pointsUsedParent = Obj("PointsUsed", v).transform;
			// Eight point images are created under pointsUsedParent but not stored elsewhere.
			for (int i = 1; i <= 8; i++) Add<Image>("Point" + i, menu.pointsUsedParent);
			menu.usePerk = Button("UsePerk", v, menu.UsePerk).gameObject;
			menu.stopUsingPerk = Button("StopUsingPerk", v, menu.StopUsingPerk).gameObject;
			menu.perkLocked = Obj("PerkLocked", v);
			menu.perkLockedText = Label("PerkLockedText", menu.perkLocked.transform, "");
		}

		static void BuildCases(GameObject panel, GameObject sidebar, GameObject getMoreGold)
		{
			// The script's first child holds the shop; the rest come after it.
			Transform main = Obj("CasesMain", panel.transform).transform;
			CamoCaseManager cases = panel.AddComponent<CamoCaseManager>();
			// The loading label is a direct child of the panel, beside CasesMain rather than
			// inside it.
			cases.loading = Label("CasesLoading", panel.transform, "LOADING...").gameObject;
			cases.sidebar = sidebar;
			cases.getMoreGold = getMoreGold;
			cases.turningObjectPrefab = Engine.Prefab("CaseTurningObject");
			// The button text shows the case price, read from CamoCaseManager.casePrice when the
			// scene is built.
			cases.purchaseCases = LabelledButton("BuyCase", main, "BUY CASE (" + CamoCaseManager.casePrice + " GOLD)", cases.BuyOneCase, out cases.buyCasesText).gameObject;
			cases.openCase = LabelledButton("OpenCase", main, "OPEN CASE", cases.TryOpenCase, out cases.openCaseText).gameObject;

			// The opening view starts hidden and holds three camo slots plus the Done button.
			GameObject opening = Obj("CaseOpening", panel.transform, false);
			cases.caseOpeningContainer = opening;
			var slots = new RectTransform[3];
			var texts = new Text[3];
			for (int i = 0; i < 3; i++)
			{
				// This copy is needed for the same reason as in the loadout buttons: each slot
				// must unlock its own index, 0 to 2.
				int index = i;
				slots[i] = Button("Case" + (i + 1), opening.transform, () => cases.UnlockCamo(index)).gameObject.AddComponent<RectTransform>();
				texts[i] = Label("CaseCamo" + (i + 1), opening.transform, "");
			}
			cases.camoButtons = slots;
			cases.camoTexts = texts;
			// Done undoes the opening view. It deletes the spawned gun objects, hides the opening
			// container, and shows the shop and sidebar again.
			cases.doneOpeningButton = Button("DoneOpening", opening.transform, () =>
			{
				cases.DeleteAllGunObjects();
				opening.SetActive(false);
				main.gameObject.SetActive(true);
				sidebar.SetActive(true);
			}).gameObject;
		}

		static void BuildCreditsShop(GameObject panel, GameObject getMoreGold)
		{
			Transform main = Obj("CreditsMain", panel.transform).transform;
			CreditsManager credits = panel.AddComponent<CreditsManager>();
			credits.mainContainer = main.gameObject;
			credits.loading = Label("CreditsLoading", panel.transform, "LOADING...").gameObject;
			// The credits loading label starts hidden. The gold shop's loading label is left
			// active.
			credits.loading.SetActive(false);
			credits.getMoreGold = getMoreGold;
			// Example: 20000 yields "20,000 CREDITS" with the gold cost from
			// GetPriceOfCredits(20000) on the next line. The n0 separators follow the current
			// culture.
			foreach (int amount in new[] { 5000, 20000, 50000 })
				LabelledButton("Buy" + amount + "Credits", main, string.Format("{0:n0} CREDITS\n({1:n0} GOLD)", amount, CreditsManager.GetPriceOfCredits(amount)),
					() => credits.BuyCredits(amount), out _);
		}

		static void BuildGoldShop(GameObject panel)
		{
			Transform main = Obj("GoldMain", panel.transform).transform;
			GoldManager gold = panel.AddComponent<GoldManager>();
			gold.mainContainer = main.gameObject;
			gold.loading = Label("GoldLoading", panel.transform, "LOADING...").gameObject;
			gold.goldAmountText = Label("GoldAmount", main, "");
			// The three gold tiers start with empty labels. Their Text objects are stored on the
			// GoldManager.
			LabelledButton("Buy500Gold", main, "", () => gold.BuyGold(500), out gold.buyTierOneText);
			LabelledButton("Buy1200Gold", main, "", () => gold.BuyGold(1200), out gold.buyTierTwoText);
			LabelledButton("Buy2500Gold", main, "", () => gold.BuyGold(2500), out gold.buyTierThreeText);
		}
	}
}
