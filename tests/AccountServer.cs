/*
 * Before any test runs, writes three accounts into a new temporary folder, picks a free loopback
 * port and launches the stub server's dll on it with dotnet. It then polls until the port accepts
 * connections and publishes the address through Url and AS_PHP_SCRIPTS_LOCATION. When the process
 * exits, the server is killed and the folder deleted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

/// <summary>The account server stand-in, started once for the test run on a free port of 127.0.0.1 with an accounts file of
/// the tests' own (AS_PHP_SCRIPTS_LOCATION points at it), and stopped when the run ends.</summary>
static class AccountServer
{
	public static string Url { get; private set; }
	public static string AccountsFile { get; private set; }
	static Process process;

	[ModuleInitializer]
	internal static void Start()
	{
		string folder = Directory.CreateTempSubdirectory("accounts-").FullName;
		AccountsFile = Path.Combine(folder, "accounts.txt");
		// A moderator, an overpowered player and a banned one.
		File.WriteAllLines(AccountsFile, new[] {
			"Moddy\t" + AS_Methods.Hash("modpass") + "\t1\t0\t0\t0\t1\t0",
			"Oppy\t" + AS_Methods.Hash("oppass") + "\t2\t0\t0\t0\t0\t1",
			"Banny\t" + AS_Methods.Hash("banpass") + "\t3\t0\t0\t1\t0\t0" });
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		// Binding port 0 lets the system choose a free port; the probe stops so the server can
		// bind it.
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		string here = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
		// For a base directory ending bin/Debug/net10.0 this yields "Debug", so the stub is taken
		// from the same build configuration.
		string configuration = Path.GetFileName(Path.GetDirectoryName(here));
		string dll = Path.GetFullPath(Path.Combine(here, "../../../../stubs/AccountServer/bin", configuration, "net10.0/AccountServer.dll"));
		var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
		foreach (string arg in new[] { dll, port.ToString(), "--accounts", AccountsFile }) start.ArgumentList.Add(arg);
		process = Process.Start(start);
		// Reading the redirected output keeps the child from blocking once the pipe's buffer
		// fills.
		process.OutputDataReceived += (s, e) => { };
		process.BeginOutputReadLine();
		AppDomain.CurrentDomain.ProcessExit += (s, e) =>
		{
			if (!process.HasExited) process.Kill();
			Directory.Delete(folder, true);
		};
		// Checks every 50 ms for up to 20 seconds, and fails at once if the server has exited.
		for (DateTime until = DateTime.Now.AddSeconds(20); !Listening(port); Thread.Sleep(50))
			if (process.HasExited || DateTime.Now > until) throw new InvalidOperationException("the account server stand-in did not start: " + dll);
		Url = "http://127.0.0.1:" + port;
		Environment.SetEnvironmentVariable("AS_PHP_SCRIPTS_LOCATION", Url);
	}

	static bool Listening(int port)
	{
		try { using (new TcpClient("127.0.0.1", port)) return true; }
		catch (SocketException) { return false; }
	}
}
