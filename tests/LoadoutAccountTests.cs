using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using Headless;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The account server stand-in on 127.0.0.1, with an accounts file of the test's own.</summary>
public sealed class LoadoutServer : IDisposable
{
	public readonly string accounts = Path.Combine(Path.GetTempPath(), "loadout-accounts-" + Guid.NewGuid() + ".txt");
	Process server;

	/// <summary>(Re)starts the server on an accounts file holding one account, "ana" (password "pw"), with this gold and cases.</summary>
	public void Start(int gold, int cases)
	{
		Stop();
		File.WriteAllText(accounts, "ana\t" + AS_Methods.Hash("pw") + "\t1\t" + gold + "\t" + cases + "\t0\t0\t0\n");
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		string root = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
		server = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(root, "stubs/AccountServer/bin/Debug/net10.0/AccountServer.dll"),
			port.ToString(), "--accounts", accounts }) { RedirectStandardOutput = true });
		server.StandardOutput.ReadLine();
		Environment.SetEnvironmentVariable("AS_PHP_SCRIPTS_LOCATION", "http://127.0.0.1:" + port);
	}

	/// <summary>The account's gold and cases as the server keeps them in its file.</summary>
	public (int gold, int cases) Saved
	{
		get
		{
			string[] c = File.ReadAllLines(accounts).First(l => l.StartsWith("ana")).Split('\t');
			return (int.Parse(c[3]), int.Parse(c[4]));
		}
	}

	void Stop()
	{
		if (server == null) return;
		server.Kill();
		server.WaitForExit();
		server = null;
	}

	public void Dispose()
	{
		Stop();
		Environment.SetEnvironmentVariable("AS_PHP_SCRIPTS_LOCATION", null);
		File.Delete(accounts);
	}
}

/// <summary>The Loadout scene logged in: the cases, the credits and the gold, kept by the account server.</summary>
public class LoadoutAccountTests : LoadoutTest, IClassFixture<LoadoutServer>
{
	readonly LoadoutServer server;

	public LoadoutAccountTests(LoadoutServer server) { this.server = server; }

	void OpenLoggedIn(int gold, int cases)
	{
		server.Start(gold, cases);
		Load(0);
		Frames(1);
		ObscuredPrefs.SetInt("loginID", 1);
		ObscuredPrefs.SetString("username", "ana");
		ObscuredPrefs.SetString("password", "pw");
		Load("Loadout");
		Until(() => Text("GoldText") != "");
	}

	// The account server answers in real time: frames go on until it has.
	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 2000 && !done(); i++)
		{
			Frames(1);
			Thread.Sleep(2);
		}
		Assert.True(done());
	}

	static bool CaseGunShown { get { return UnityEngine.Object.FindObjectsOfType<BouncingTurningScript>().Any(b => b.name == "CaseTurningObject(Clone)"); } }

	[Fact]
	public void CasesAreBoughtWithGoldAndOpenedIntoCamosNotYetOwned()
	{
		OpenLoggedIn(700, 0);
		Assert.Equal("700\nGOLD", Text("GoldText"));
		Tap("CasesTab");
		Until(() => Named("BuyCase").activeInHierarchy);
		Assert.False(Named("OpenCase").activeSelf);
		Tap("BuyCase");
		Until(() => Named("OpenCase").activeInHierarchy);
		Tap("BuyCase");
		Until(() => Text("OpenCaseLabel") == "OPEN CASE (2 AVAILABLE)");
		Assert.Equal("100\nGOLD", Text("GoldText"));
		Tap("BuyCase"); // 300 gold a case
		Assert.True(Named("GetMoreGold").activeSelf);
		Assert.Equal((100, 2), server.Saved);
		Assert.Equal(0, ObscuredPrefs.GetInt("goldtoadd"));

		// Every gun owns every camo but the SCAR-H's Ghost: the first pick is that one, the second finds none left.
		foreach (string gun in new[] { "M4A1", "AK-12", "FAMAS", "M40A5", "SAIGA 12K", "SCAR-H", "MPX", "AS VAL", "SRR-61", "MG4",
			"MP412 REX", "COMPACT .45", "BUTTERFLY KNIFE", "G18", "870 MCS" })
			foreach (CamoManager.CamoType t in Enum.GetValues(typeof(CamoManager.CamoType)))
				ObscuredPrefs.SetInt(gun + "_HASCAMO_" + (int)t, gun == "SCAR-H" && t == CamoManager.CamoType.Ghost ? 0 : 1);
		Tap("CloseGetMoreGold");
		Tap("OpenCase");
		Until(() => Named("CaseOpening").activeSelf);
		Assert.False(Named("Sidebar").activeSelf);
		Assert.Equal((100, 1), server.Saved);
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
		ObscuredPrefs.SetInt("goldtoadd", -1000); // left pending by an earlier run: more than the account has, so refused
		OpenLoggedIn(500, 0);
		Assert.Equal("500\nGOLD", Text("GoldText"));
		Assert.Equal(0, ObscuredPrefs.GetInt("goldtoadd"));
		Tap("CreditsTab");
		Assert.Equal("Loadout", Scene);
		Tap("Buy5000Credits");
		Assert.True(Named("CreditsLoading").activeSelf);
		Assert.False(Named("Sidebar").activeSelf);
		Until(() => Credits == 7000);
		Assert.Equal("7,000 \nCREDITS", Text("CreditsText"));
		Assert.Equal("380\nGOLD", Text("GoldText"));
		Assert.True(Named("CreditsMain").activeSelf);
		Assert.Equal((380, 0), server.Saved);
		Tap("Buy50000Credits"); // 1,000 gold
		Assert.True(Named("GetMoreGold").activeSelf);
		Assert.Equal(7000, Credits);
	}

	[Fact]
	public void GoldIsBoughtOnlyThroughAnApprovedPurchaseWithAValidReceipt()
	{
		OpenLoggedIn(0, 0);
		Tap("GoldTab");
		Until(() => Named("GoldMain").activeSelf);
		Assert.Equal("0\nGOLD", Text("GoldAmount"));
		Assert.Equal("BUY 1200 GOLD\n($1.99)", Text("Buy1200GoldLabel"));

		Tap("Buy500Gold"); // declined (the store stand-in answers unpaid): the shop is back at once
		Assert.True(Named("GoldMain").activeSelf);
		Assert.Equal(new[] { GoldManager.GetProductIDFromAmount(500) }, StoreStandIn.purchasesRequested);
		GoldManager.singleton.BuyGold(700); // no such pack
		Assert.Single(StoreStandIn.purchasesRequested);

		StoreStandIn.ApprovePurchase(GoldManager.GetProductIDFromAmount(1200));
		Tap("Buy1200Gold");
		Until(() => Text("GoldAmount") == "1,200\nGOLD");
		Assert.Equal("1,200\nGOLD", Text("GoldText"));
		Assert.Equal((1200, 0), server.Saved);

		// A receipt the store never issued does not pass the check.
		var product = new Product(new ProductDefinition(GoldManager.GetProductIDFromAmount(2500), ProductType.Consumable), new ProductMetadata("$2.99"), true);
		Assert.Equal(PurchaseProcessingResult.Complete, IAP.singleton.ProcessPurchase(new PurchaseEventArgs(product)));
		Frames(2);
		Assert.Equal(0, ObscuredPrefs.GetInt("goldtoadd"));
		Assert.Equal((1200, 0), server.Saved);
	}
}
