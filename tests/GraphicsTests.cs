/*
 * Checks how the saved "graphics" level and the platform steer the game: the settings dropdown
 * that reads and writes that pref, the quality settings a level applies, the components that pick
 * materials, shaders and enabled objects, and the 30 FPS toggle. Each test sets prefs or
 * Application.platform before a load so that the scene's scripts see them. These values carry over
 * from one load to the next within a test, so the order of the steps matters.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GraphicsTests : GameTest
{
	[Fact]
	public void TheGraphicsDropdownShowsAndSavesTheLevel()
	{
		OpenSettings();
		// With fresh prefs the panel stores Medium and shows index 2; from the checks here index 2
		// is Medium, 3 is High and 4 is Ultra.
		Assert.Equal("Medium", PlayerPrefs.GetString("graphics"));
		Assert.Equal(2, Get<Dropdown>("Graphics").value);
		Get<GraphicsOptions>("Graphics").SetValue(4);
		Assert.Equal("Ultra", PlayerPrefs.GetString("graphics"));
		// An index outside the list falls back to Medium.
		Get<GraphicsOptions>("Graphics").SetValue(-1);
		Assert.Equal("Medium", PlayerPrefs.GetString("graphics"));

		PlayerPrefs.SetString("graphics", "High");
		OpenSettings();
		Assert.Equal(3, Get<Dropdown>("Graphics").value);
		// The dropdown shows a name it lacks as Medium (index 2), yet the stored string is left as
		// it was.
		PlayerPrefs.SetString("graphics", "Extreme");
		OpenSettings();
		Assert.Equal(2, Get<Dropdown>("Graphics").value);
		Assert.Equal("Extreme", PlayerPrefs.GetString("graphics"));
	}

	[Fact]
	public void ALevelAppliesTheSavedGraphicsOnceThePlayerIsThere()
	{
		Load(0); // the intro fills the loadout the level's player reads
		PlayerPrefs.SetString("graphics", "High");
		// Captured before the level so that the check after 50 frames can show nothing has been
		// applied yet.
		float unset = QualitySettings.shadowDistance;
		Load("Urban");
		Frames(50);
		Assert.Equal(unset, QualitySettings.shadowDistance);
		// By 70 frames the player is there and the High settings are in place.
		Frames(20);
		Assert.Equal(50f, QualitySettings.shadowDistance);
		Assert.Equal(2, QualitySettings.pixelLightCount);
		GameObject shadowLight = Named("ShadowLight(Clone)");
		Assert.True(shadowLight.activeSelf);
		// The cloned shadow light should match the Sun's rotation to within 0.01 degrees.
		Assert.True(Quaternion.Angle(Named("Sun").transform.rotation, shadowLight.transform.rotation) < 0.01f);

		PlayerPrefs.SetString("graphics", "Very Low");
		Load("Urban");
		Frames(70);
		// Very Low gives a texture limit of 1, which in Unity drops one mip level to half
		// resolution. It also turns shadows off and deactivates the shadow light.
		Assert.Equal(1, QualitySettings.masterTextureLimit);
		Assert.Equal(0f, QualitySettings.shadowDistance);
		Assert.False(Named("ShadowLight(Clone)").activeSelf);

		PlayerPrefs.SetString("graphics", "Extreme");
		Load("Urban");
		Frames(70);
		// After the Very Low load, the unknown Extreme name is expected to leave a texture limit
		// of 1.
		Assert.Equal(1, QualitySettings.masterTextureLimit);
	}

	[Fact]
	public void MaterialsShadersAndImagesFollowThePlatformAndTheLowLevel()
	{
		// Three distinct materials let Assert.Same show which slot the component chose.
		var mobile = new Material(Shader.Find("Mobile/Diffuse"));
		var desktop = new Material(Shader.Find("Standard"));
		var low = new Material(Shader.Find("Unlit"));
		MeshRenderer renderer = null;
		Image image = null;
		// Build runs inside each Bench, so every load makes fresh objects and the captured
		// renderer and image point at the newest ones.
		void Build()
		{
			renderer = Scenes.Add<MeshRenderer>("Wall");
			PlatformDependentMaterial material = renderer.gameObject.AddComponent<PlatformDependentMaterial>();
			material.mobileMaterial = mobile;
			material.desktopMaterial = desktop;
			material.lowMaterial = low;
			PlatformDependentEnabling enabling = Scenes.Add<PlatformDependentEnabling>("KeyboardHint");
			enabling.platformToEnable = RuntimePlatform.WindowsPlayer;
			enabling.disableGameObject = true;
			image = enabling.gameObject.AddComponent<Image>();
			enabling.imagesToDisable = new[] { image };
		}

		// The base class starts on Android, so the mobile material is used and the Windows-only
		// hint is hidden, both its image and its object.
		Bench(Build);
		Assert.Same(mobile, renderer.sharedMaterial);
		Assert.False(image.enabled);
		Assert.False(image.gameObject.activeSelf);

		Application.platform = RuntimePlatform.WindowsPlayer;
		Bench(Build);
		Assert.Same(desktop, renderer.sharedMaterial);
		Assert.True(image.gameObject.activeSelf);

		// The low level wins over the platform: Windows is still set, yet the low material is
		// chosen.
		PlayerPrefs.SetString("graphics", "Very Low");
		Bench(Build);
		Assert.Same(low, renderer.sharedMaterial);
	}

	[Fact]
	public void ShadersAndDesktopMaterialSlotsFollowThePlatform()
	{
		Shader mobile = Shader.Find("Mobile/Diffuse"), desktop = Shader.Find("Standard"), low = Shader.Find("Unlit");
		var desktopMaterial = new Material(desktop);
		MeshRenderer renderer = null;
		void Build()
		{
			renderer = Scenes.Add<MeshRenderer>("Crate");
			PlatformDependentShader shader = renderer.gameObject.AddComponent<PlatformDependentShader>();
			shader.mobileShader = mobile;
			shader.desktopShader = desktop;
			shader.lowShader = low;
			PlatformMaterial slot = renderer.gameObject.AddComponent<PlatformMaterial>();
			slot.renderer = renderer;
			slot.materialIndexToChange = 0;
			slot.desktopMaterial = desktopMaterial;
		}

		// On Android High keeps the mobile shader, while Low, not only Very Low, switches to the
		// low shader.
		PlayerPrefs.SetString("graphics", "High");
		Bench(Build);
		Assert.Same(mobile, renderer.material.shader);
		PlayerPrefs.SetString("graphics", "Low");
		Bench(Build);
		Assert.Same(low, renderer.material.shader);

		// On macOS the desktop material replaces slot 0 even though graphics is still Low.
		Application.platform = RuntimePlatform.OSXPlayer;
		Bench(Build);
		Assert.Same(desktopMaterial, renderer.sharedMaterial);
	}

	[Fact]
	public void ThirtyFPSModeIsSavedAndSetsTheFrameRate()
	{
		OpenSettings();
		// The defaults are 60 frames a second, with the Off label active.
		Assert.Equal(60, Application.targetFrameRate);
		Assert.True(Named("Off").activeSelf);
		Get<ThirtyFPSMode>("30FPS").SetEnabled(true);
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(1, PlayerPrefs.GetInt("30FPSMode"));
		Assert.True(Get<Toggle>("30FPS").isOn);

		// Reopening the panel reads the saved 1 back and applies 30 again.
		OpenSettings();
		Assert.Equal(30, Application.targetFrameRate);
		Get<ThirtyFPSMode>("30FPS").SetEnabled(false);
		Assert.Equal(60, Application.targetFrameRate);
	}
}
