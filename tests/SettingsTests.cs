/*
 * Drives the settings menu through its own components and checks what each choice writes to
 * PlayerPrefs and how a reopened menu reads it back. Most tests check a default, change it through
 * the component, then reopen the menu; the last test builds a small HUD by hand.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class SettingsTests : GameTest
{
	[Fact]
	public void TheChosenLanguageIsSavedAndLabelsTakeItWhenTheMenuLoads()
	{
		// With nothing saved, "english" is written, the dropdown sits at 0 and the title is in
		// English.
		OpenSettings();
		Assert.Equal("english", PlayerPrefs.GetString("language"));
		Assert.Equal(0, Get<Dropdown>("Language").value);
		Assert.Equal("SINGLEPLAYER", Get<Text>("Title").text);

		// Index 3 is saved and reapplied on reopening: the dropdown keeps 3 and the title changes
		// language.
		Get<LanguageOptions>("Language").SetValue(3);
		OpenSettings();
		Assert.Equal(3, Get<Dropdown>("Language").value);
		Assert.Equal("ОДИНОЧНАЯ ИГРА", Get<Text>("Title").text);

		// A name set directly in PlayerPrefs is picked up when the main menu loads.
		PlayerPrefs.SetString("language", "Japanese");
		Load("MainMenu");
		Assert.Equal("シングルプレイ", Get<Text>("Title").text);

		// An index past the list, such as 42, saves "english".
		Get<LanguageOptions>("Language").SetValue(42);
		Assert.Equal("english", PlayerPrefs.GetString("language"));
		// An unknown saved name keeps the title in English; the dropdown lands on 2 and "spanish"
		// is saved.
		PlayerPrefs.SetString("language", "klingon");
		OpenSettings();
		Assert.Equal("SINGLEPLAYER", Get<Text>("Title").text);
		Assert.Equal(2, Get<Dropdown>("Language").value);
		Assert.Equal("spanish", PlayerPrefs.GetString("language"));
	}

	[Fact]
	public void BothSensitivitiesStartAtOneAndAreSavedAsPercentages()
	{
		OpenSettings();
		Assert.Equal(1f, Get<Slider>("Sensitivity").value);
		Assert.Equal(1f, Get<Slider>("AimingSensitivity").value);
		Assert.Equal(1f, PlayerPrefs.GetFloat("aimingSensitivityMultiplier"));

		SensitivityScript sensitivity = Get<SensitivityScript>("Sensitivity");
		// 0.756 is saved as given but shown truncated, so 75.6 per cent reads "75%"; 1.5 reads
		// "150%".
		sensitivity.setSensitivity(0.756f);
		sensitivity.setAimingSensitivity(1.5f);
		Assert.Equal(0.756f, PlayerPrefs.GetFloat("sensitivityMultiplier"));
		Assert.Equal("75%", Get<Text>("SensitivityPercent").text);
		Assert.Equal("150%", Get<Text>("AimingSensitivityPercent").text);

		OpenSettings();
		Assert.Equal(0.756f, Get<Slider>("Sensitivity").value);
		Assert.Equal(1.5f, Get<Slider>("AimingSensitivity").value);
	}

	[Fact]
	public void AimAssistIsOnUnlessSavedOffAndHidesItselfOnceLoaded()
	{
		// The setting is saved as 2 for on and 1 for off; once loaded, the toggle's own object is
		// inactive.
		OpenSettings();
		Assert.Equal(2, PlayerPrefs.GetInt("aimassist"));
		Assert.True(AimAssistButton.singleton.isAimAssistEnabled);
		Assert.True(Get<Toggle>("AimAssist").isOn);
		Assert.False(Named("AimAssist").activeSelf);

		AimAssistButton.singleton.ToggleChanged(false);
		Assert.Equal(1, PlayerPrefs.GetInt("aimassist"));
		OpenSettings();
		Assert.False(AimAssistButton.singleton.isAimAssistEnabled);

		// A value other than 1, such as 7, still reads as on.
		PlayerPrefs.SetInt("aimassist", 7);
		OpenSettings();
		Assert.True(AimAssistButton.singleton.isAimAssistEnabled);
	}

	[Fact]
	public void TheSprintButtonIsOffUntilChosenAndTheStaticJoystickOnUntilChosen()
	{
		// Both toggles use the same 1-off, 2-on scheme, with opposite defaults; the joystick's
		// first child shows while it is on, its second while it is off.
		OpenSettings();
		Assert.Equal(1, PlayerPrefs.GetInt("SprintButton"));
		Assert.False(SprintButtonToggle.singleton.isEnabled);
		Assert.Equal(2, PlayerPrefs.GetInt("StaticJoystick"));
		Assert.True(JoystickToggle.singleton.isEnabled);
		Assert.True(Named("Joystick").transform.GetChild(0).gameObject.activeSelf);

		SprintButtonToggle.singleton.ToggleChanged(true);
		JoystickToggle.singleton.ToggleChanged(false);
		Assert.Equal(2, PlayerPrefs.GetInt("SprintButton"));
		Assert.True(Named("SprintButton").transform.GetChild(0).gameObject.activeSelf);
		Assert.True(Get<Toggle>("SprintButton").isOn);
		Assert.Equal(1, PlayerPrefs.GetInt("StaticJoystick"));
		Assert.True(Named("Joystick").transform.GetChild(1).gameObject.activeSelf);

		// An out-of-range sprint value, such as 5, reads as on and is rewritten as 2.
		PlayerPrefs.SetInt("SprintButton", 5);
		OpenSettings();
		Assert.True(SprintButtonToggle.singleton.isEnabled);
		Assert.Equal(2, PlayerPrefs.GetInt("SprintButton"));
		Assert.False(JoystickToggle.singleton.isEnabled);
	}

	[Fact]
	public void TheJoystickSettingSwitchesAJoystickThatIsThere()
	{
		// It is saved as off beforehand, so the stick starts non-static and the area's colour
		// starts clear.
		PlayerPrefs.SetInt("StaticJoystick", 1);
		Image area = null;
		Bench(() =>
		{
			Scenes.Add<CustomizeHUDScript>("HUD");
			area = Scenes.Add<Image>("JoystickArea");
			area.rectTransform.sizeDelta = new Vector2(300f, 300f);
			area.gameObject.AddComponent<UIPositionScript>();
			Hidden(area);
			Hidden(Scenes.Add<Image>("Stick", area.transform)).gameObject.AddComponent<ActualJoystick>();
			GameObject setting = Scenes.Obj("JoystickSetting");
			setting.AddComponent<Toggle>();
			JoystickToggle toggle = setting.AddComponent<JoystickToggle>();
			toggle.enabledGO = Scenes.Obj("On", setting.transform);
			toggle.disabledGO = Scenes.Obj("Off", setting.transform);
		});
		Assert.False(ActualJoystick.singleton.staticJoystick);
		Assert.Equal(Color.clear, area.color);

		// Turning it on makes the stick static and paints the area white, in both its colour and
		// the colour UIPositionScript remembers.
		JoystickToggle.singleton.ToggleChanged(true);
		Assert.True(ActualJoystick.singleton.staticJoystick);
		Assert.Equal(Color.white, area.color);
		Assert.Equal(Color.white, area.GetComponent<UIPositionScript>().originalColor);
	}

	/// <summary>A HUD graphic whose GraphicColorExtra starts disabled (hidden until the HUD shows it).</summary>
	static Image Hidden(Image image)
	{
		GraphicColorExtra extra = image.gameObject.AddComponent<GraphicColorExtra>();
		extra.graphic = image;
		extra.enabled = false;
		return image;
	}
}
