// The start: does the engine's part for a headless run. Registers the scenes and prefabs, loads scene 0 and runs
// the player loop for the seconds given on the command line (10 by default), printing what the game logs.
using System;
using System.Globalization;
using Headless;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
		PlayerPrefs.FilePath = Environment.GetEnvironmentVariable("GAME_PLAYERPREFS") ?? "game.playerprefs";
		Scenes.Register();
		Engine.LoadScene(0);
		Engine.Run(seconds);
		Engine.SendToAll("OnApplicationQuit");
		PlayerPrefs.Save();
		Console.WriteLine("Ran " + seconds + " s; scene now: " + Engine.activeScene.name);
		return 0;
	}
}
