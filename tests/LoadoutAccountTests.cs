using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Headless;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The Loadout scene logged in: the cases, the credits and the gold, kept by the account server.</summary>
public class LoadoutAccountTests : LoadoutTest
{
	/// <summary>From the intro: the main menu's multiplayer button, a login (a new account, "pw"), the lobby's loadout button.</summary>
	static void OpenLoggedIn(string account)
	{
		Load(0);
		Frames(1);
		Tap("MultiplayerButton");
		LoginTests.TypeAndLogIn(account, "pw");
		Frames(3);
		Tap("LoadoutButton");
		Frames(2);
		Assert.Equal("Loadout", Scene);
		Assert.Equal("0\nGOLD", Text("GoldText"));
	}

	/// <summary>The account's gold and cases as the server keeps them in its file.</summary>
	static (int gold, int cases) Saved(string account)
	{
		string[] c = File.ReadAllLines(AccountServer.AccountsFile).First(l => l.StartsWith(account + "\t")).Split('\t');
		return (int.Parse(c[3]), int.Parse(c[4]));
	}

	/// <summary>Buys gold in the gold shop through a purchase the store approves.</summary>
	static void BuyGold(int amount)
	{
		Tap("GoldTab");
		Frames(1);
		StoreStandIn.ApprovePurchase(GoldManager.GetProductIDFromAmount(amount));
		Tap("Buy" + amount + "Gold");
		Frames(1);
	}

	static bool CaseGunShown { get { return UnityEngine.Object.FindObjectsOfType<BouncingTurningScript>().Any(b => b.name == "CaseTurningObject(Clone)"); } }

	[Fact]
	public void CasesAreBoughtWithGoldAndOpenedIntoCamosNotYetOwned()
	{
		OpenLoggedIn("CaseBuyer");
		BuyGold(1200);
		Tap("CasesTab");
		Frames(1);
		Assert.False(Named("OpenCase").activeSelf);
		for (int i = 0; i < 4; i++) Tap("BuyCase");
		Frames(1);
		Assert.Equal("OPEN CASE (4 AVAILABLE)", Text("OpenCaseLabel"));
		Assert.Equal("0\nGOLD", Text("GoldText"));
		Tap("BuyCase"); // 300 gold a case
		Assert.True(Named("GetMoreGold").activeSelf);
		Assert.Equal((0, 4), Saved("CaseBuyer"));
		Assert.Equal(0, ObscuredPrefs.GetInt("goldtoadd"));

		// Every gun owns every camo but the SCAR-H's Ghost: the first pick is that one, the second finds none left.
		foreach (string gun in new[] { "M4A1", "AK-12", "FAMAS", "M40A5", "SAIGA 12K", "SCAR-H", "MPX", "AS VAL", "SRR-61", "MG4",
			"MP412 REX", "COMPACT .45", "BUTTERFLY KNIFE", "G18", "870 MCS" })
			foreach (CamoManager.CamoType t in Enum.GetValues(typeof(CamoManager.CamoType)))
				ObscuredPrefs.SetInt(gun + "_HASCAMO_" + (int)t, gun == "SCAR-H" && t == CamoManager.CamoType.Ghost ? 0 : 1);
		Tap("CloseGetMoreGold");
		Tap("OpenCase");
		Frames(1);
		Assert.True(Named("CaseOpening").activeSelf);
		Assert.False(Named("Sidebar").activeSelf);
		Assert.Equal((0, 3), Saved("CaseBuyer"));
		Tap("Case2");
		Assert.Equal("Ghost\nSCAR-H", Text("CaseCamo2"));
		Assert.Equal(1, ObscuredPrefs.GetInt("SCAR-H_HASCAMO_" + (int)CamoManager.CamoType.Ghost));
		Assert.False(Named("DoneOpening").activeSelf);
		Tap("Case1");
		Assert.True(Named("DoneOpening").activeSelf);
		Assert.False(Named("CaseCamo1").activeSelf);
		Assert.True(CaseGunShown); // the won gun turns where its case was
		Tap("DoneOpening");
		Frames(1);
		Assert.False(CaseGunShown);
		Assert.True(Named("Sidebar").activeSelf);
	}

	[Fact]
	public void CreditsAreBoughtWithGoldOnceTheAccountHasTakenIt()
	{
		OpenLoggedIn("CreditBuyer");
		BuyGold(500);
		Tap("CreditsTab");
		Assert.Equal("Loadout", Scene);
		Tap("Buy5000Credits"); // 120 gold
		Assert.Equal(7000, Credits);
		Assert.Equal("7,000 \nCREDITS", Text("CreditsText"));
		Assert.Equal("380\nGOLD", Text("GoldText"));
		Assert.True(Named("CreditsMain").activeSelf);
		Assert.Equal((380, 0), Saved("CreditBuyer"));
		Tap("Buy50000Credits"); // 1,000 gold
		Assert.True(Named("GetMoreGold").activeSelf);
		Assert.Equal(7000, Credits);
	}

	[Fact]
	public void GoldIsBoughtOnlyThroughAnApprovedPurchaseWithAValidReceipt()
	{
		OpenLoggedIn("GoldBuyer");
		ObscuredPrefs.SetInt("goldtoadd", -500); // left pending by an earlier visit: more than the account has, so refused
		Tap("GoldTab"); // the shop asks the account for its balance
		Assert.Equal(0, ObscuredPrefs.GetInt("goldtoadd"));
		Assert.True(Named("GoldMain").activeSelf);
		Assert.Equal("0\nGOLD", Text("GoldAmount"));
		Assert.Equal("BUY 1200 GOLD\n($1.99)", Text("Buy1200GoldLabel"));

		Tap("Buy500Gold"); // declined (the store stand-in answers unpaid): the shop is back at once
		Assert.True(Named("GoldMain").activeSelf);
		Assert.Equal(new[] { GoldManager.GetProductIDFromAmount(500) }, StoreStandIn.purchasesRequested);
		GoldManager.singleton.BuyGold(700); // no such pack
		Assert.Single(StoreStandIn.purchasesRequested);

		StoreStandIn.ApprovePurchase(GoldManager.GetProductIDFromAmount(1200));
		Tap("Buy1200Gold");
		Frames(1);
		Assert.Equal("1,200\nGOLD", Text("GoldAmount"));
		Assert.Equal("1,200\nGOLD", Text("GoldText"));
		Assert.Equal((1200, 0), Saved("GoldBuyer"));

		// A receipt the store never issued does not pass the check.
		var product = new Product(new ProductDefinition(GoldManager.GetProductIDFromAmount(2500), ProductType.Consumable), new ProductMetadata("$2.99"), true);
		Assert.Equal(PurchaseProcessingResult.Complete, IAP.singleton.ProcessPurchase(new PurchaseEventArgs(product)));
		Frames(2);
		Assert.Equal(0, ObscuredPrefs.GetInt("goldtoadd"));
		Assert.Equal((1200, 0), Saved("GoldBuyer"));
	}
}
