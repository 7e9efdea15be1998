/*
 * Each test sets up its objects with Bench or a scene load, then calls one method or runs frames
 * and checks the state left behind.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The scripts many others lean on: the UpdateFast loop, the menu sounds and the small UI effects.</summary>
public class SharedScriptTests : GameTest
{
	[Fact]
	public void TheMethodManagerCallsEachRegisteredMethodOnceAFrameWhileTheListChanges()
	{
		Bench(() => { });
		int a = 0, b = 0, c = 0;
		System.Action second = () => b++;
		System.Action third = () => c++;
		// Each frame the first method removes the second before that one runs, so b stays 0; third
		// is added in frame 1 and runs only from frame 2, so three frames give a 3 and c 2.
		MethodManager.singleton.AddMethod(() =>
		{
			a++;
			MethodManager.singleton.RemoveMethod(second);
			if (a == 1) MethodManager.singleton.AddMethod(third);
		});
		MethodManager.singleton.AddMethod(second);
		Frames(3);
		Assert.Equal(3, a);
		Assert.Equal(0, b);
		Assert.Equal(2, c);
	}

	[Fact]
	public void MenuSoundsPlayOnTheAudioManager()
	{
		Load("MainMenu");
		AudioSource source = UIAudioManager.Instance.GetComponent<AudioSource>();
		Assert.False(source.isPlaying);
		// Loading the loadout plays the select sound through the menu audio manager's AudioSource.
		IntroScript.Instance.LoadLoadout();
		Assert.Same(UIAudioManager.Instance.SelectSound, source.clip);
		Assert.True(source.isPlaying);
	}

	[Fact]
	public void TheHealthLowSoundPlaysOnWhileHealthStaysLow()
	{
		AudioManager audio = null;
		Bench(() =>
		{
			GameObject go = Scenes.Obj("AudioManager");
			for (int i = 0; i < 6; i++) go.AddComponent<AudioSource>();
			audio = go.AddComponent<AudioManager>();
		});
		audio.bleedingOutSounds = new[] { audio.step1Clip, audio.step2Clip, audio.explosion1, audio.explosion2 };
		// The fifth of the six sources carries the health-low sound; repeated calls while it plays
		// leave its clip unchanged.
		AudioSource source = audio.GetComponents<AudioSource>()[4];
		audio.playHealthLowSound();
		AudioClip clip = source.clip;
		Assert.True(source.isPlaying);
		for (int hit = 0; hit < 8; hit++)
		{
			audio.playHealthLowSound();
			Assert.Same(clip, source.clip);
		}
	}

	[Fact]
	public void TextsFadeInToTheirColourAndKeepTheirFirstColour()
	{
		Text xp = null, money = null;
		Bench(() =>
		{
			xp = Scenes.Label("AddedXP", null, "+ 100 XP");
			xp.color = new Color(1f, 0.8f, 0f, 0.9f);
			xp.gameObject.AddComponent<UIFadeInScript>().fadeTime = 1f;
			money = Scenes.Label("AddedMoney", null, "+ $50");
			money.color = Color.green;
			money.gameObject.AddComponent<UIInitialColorScript>();
		});
		// The alpha drops to 0, is about half of 0.9 after 30 frames and reaches the set colour
		// after 70.
		xp.GetComponent<UIFadeInScript>().Play();
		Assert.Equal(0f, xp.color.a);
		Frames(30);
		Assert.InRange(xp.color.a, 0.4f, 0.5f);
		Frames(40);
		Assert.Equal(new Color(1f, 0.8f, 0f, 0.9f), xp.color);

		// originalColor keeps the colour from before the change to clear.
		money.color = Color.clear;
		Assert.Equal(Color.green, money.GetComponent<UIInitialColorScript>().originalColor);
	}

	[Fact]
	public void ACameraShakesForTheGivenTimeThenSettlesWhereItWas()
	{
		ShakeCamera shake = null;
		Bench(() =>
		{
			shake = Scenes.Add<ShakeCamera>("Camera");
			shake.transform.localPosition = new Vector3(0f, 1.6f, 0f);
		});
		// Half a second of shake moves the camera, and after 40 frames it is back at exactly its
		// starting position.
		shake.DoShake(0.5f);
		Frames(10);
		Assert.NotEqual(new Vector3(0f, 1.6f, 0f), shake.transform.localPosition);
		Frames(30);
		Assert.Equal(new Vector3(0f, 1.6f, 0f), shake.transform.localPosition);
	}
}
