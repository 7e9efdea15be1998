// The singleplayer scenes: the campaign levels (the map scenes with their spawners), the Skirmish menu and LevelComplete.
using Headless;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterSingleplayer()
	{
		RegisterMapPrefabs();
	}

	/// <summary>A campaign level: the map, and the campaign's enemies (their spawners remove themselves in skirmish and
	/// multiplayer).</summary>
	static void Level()
	{
		Map();
	}
}
