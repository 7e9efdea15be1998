/*
 * Checks UI widget components in a scene harness. Each test builds objects with Scenes inside
 * Bench and checks their state as soon as Bench returns. It then drives them with the shared
 * pointer event or direct calls, and uses Frames to let time-based effects run before asserting
 * again. PlayerPrefs, Screen and Application values are set before Bench so that the state checked
 * straight after Bench reflects them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WidgetTests : GameTest
{
	/// <summary>
	/// A single pointer event, built with a null EventSystem, passed to every OnPointerDown and
	/// OnPointerUp call in this class.
	/// </summary>
	static readonly PointerEventData tap = new PointerEventData(null);

	[Fact]
	public void PreferenceWidgetsWriteAndFollowTheSavedValues()
	{
		// Saved before Bench so the widgets created inside it pick these values up. The stored
		// region is "EU" while the components hold "eu" and "us", and the EU object is expected to
		// be active, so the region match checked here ignores case.
		PlayerPrefs.SetInt("enemies", 3);
		PlayerPrefs.SetInt("showFPS", 1);
		PlayerPrefs.SetString("region", "EU");
		Dropdown dropdown = null;
		GameObject shown = null, hidden = null, sameRegion = null, otherRegion = null;
		Bench(() =>
		{
			dropdown = Scenes.Add<Dropdown>("Enemies");
			// Five options, indices 0 to 4, so the saved 3 and the later 4 are both valid
			// selections.
			for (int i = 0; i < 5; i++) dropdown.options.Add(new Dropdown.OptionData(i.ToString()));
			dropdown.gameObject.AddComponent<DropdownLoadValue>().playerprefsName = "enemies";
			shown = Scenes.Add<GOActivePlayerPrefs>("FPS").gameObject;
			shown.GetComponent<GOActivePlayerPrefs>().playerprefsInt = "showFPS";
			hidden = Scenes.Add<GOActivePlayerPrefs>("Ping").gameObject;
			// "showPing" is never saved, so a missing key is expected to leave its object
			// inactive.
			hidden.GetComponent<GOActivePlayerPrefs>().playerprefsInt = "showPing";
			GOActivePlayerPrefsString eu = Scenes.Add<GOActivePlayerPrefsString>("EUServers");
			eu.key = "region";
			eu.value = "eu";
			GOActivePlayerPrefsString us = Scenes.Add<GOActivePlayerPrefsString>("USServers");
			us.key = "region";
			us.value = "us";
			sameRegion = eu.gameObject;
			otherRegion = us.gameObject;
			Scenes.Add<SetPlayerPrefs>("Prefs");
		});
		Assert.Equal(3, dropdown.value);
		Assert.True(shown.activeSelf);
		Assert.False(hidden.activeSelf);
		Assert.True(sameRegion.activeSelf);
		Assert.False(otherRegion.activeSelf);

		// SetIntValue and SetFloatValue write straight to PlayerPrefs. "volume" did not exist
		// before, so the float setter creates new keys as well as overwriting existing ones.
		Get<SetPlayerPrefs>("Prefs").SetIntValue("enemies", 4);
		Get<SetPlayerPrefs>("Prefs").SetFloatValue("volume", 0.25f);
		Assert.Equal(4, PlayerPrefs.GetInt("enemies"));
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("volume"));
	}

	[Fact]
	public void ButtonsToggleMoveCountAndOpenLinks()
	{
		GameObject panel = null, other = null;
		NumberCounter counter = null;
		Bench(() =>
		{
			panel = Scenes.Obj("Panel");
			Scenes.Add<ToggleActivity>("PanelButton").gObject = panel;
			other = Scenes.Obj("Other");
			SetOtherGameObjectActive setter = Scenes.Add<SetOtherGameObjectActive>("Setter");
			setter.gameObjectToToggle = other;
			// With flipped set, the argument is inverted: SetGameObjectActive(true) leaves the
			// target inactive.
			setter.flipped = true;
			ChangeTransformWithEvent mover = Scenes.Add<ChangeTransformWithEvent>("Mover");
			// SetToPosition(1) later picks this second entry and moves the Mover's own transform
			// to (4, 5, 6).
			mover.positions = new[] { Vector3.zero, new Vector3(4f, 5f, 6f) };
			counter = Scenes.Add<Text>("Count").gameObject.AddComponent<NumberCounter>();
			counter.startingNumber = 9;
			Scenes.Add<ButtonNumberCounterChange>("Plus").counter = counter;
			Scenes.Add<ButtonNumberCounterChange>("Minus").counter = counter;
			Scenes.Add<Image>("Site").gameObject.AddComponent<openLink>().link = "http://127.0.0.1/site";
		});
		Assert.Equal("9", counter.GetComponent<Text>().text);

		Get<ToggleActivity>("PanelButton").OnPointerUp(tap);
		Assert.False(panel.activeSelf);
		Get<ToggleActivity>("PanelButton").OnPointerUp(tap);
		Assert.True(panel.activeSelf);
		Get<SetOtherGameObjectActive>("Setter").SetGameObjectActive(true);
		Assert.False(other.activeSelf);
		Get<ChangeTransformWithEvent>("Mover").SetToPosition(1);
		Assert.Equal(new Vector3(4f, 5f, 6f), Named("Mover").transform.position);

		Get<ButtonNumberCounterChange>("Plus").increment = 5;
		Get<ButtonNumberCounterChange>("Plus").OnPointerUp(tap);
		Assert.Equal(10, counter.getValue());
		Get<ButtonNumberCounterChange>("Minus").increment = -20;
		Get<ButtonNumberCounterChange>("Minus").OnPointerUp(tap);
		Assert.Equal("1", counter.GetComponent<Text>().text);

		// While its Image is disabled, a press opens nothing and lastOpenedURL stays null.
		// Re-enabling the Image makes the same press open the link.
		Get<openLink>("Site").GetComponent<Image>().enabled = false;
		Get<openLink>("Site").OnPointerUp(tap);
		Assert.Null(Application.lastOpenedURL);
		Get<openLink>("Site").GetComponent<Image>().enabled = true;
		Get<openLink>("Site").OnPointerUp(tap);
		Assert.Equal("http://127.0.0.1/site", Application.lastOpenedURL);
	}

	[Fact]
	public void PressedButtonsGrowAndTextsShrinkBackThenCallBack()
	{
		int pressed = 0, shrunk = 0;
		ButtonPressScaleUp button = null;
		Text label = null;
		Bench(() =>
		{
			button = Scenes.Add<Image>("Fire").gameObject.AddComponent<ButtonPressScaleUp>();
			label = Scenes.Label("Reward", null, "+100");
			label.fontSize = 40;
			TextScaleDown scale = label.gameObject.AddComponent<TextScaleDown>();
			// Turned off so the shrink starts only when Play is called, and the label keeps its 40
			// size until then.
			scale.playOnAwake = false;
		});
		button.buttonPressed.AddListener(() => pressed++);
		label.GetComponent<TextScaleDown>().finishScalingCallback.AddListener(() => shrunk++);
		// Holding the button for 30 frames grows it to 1.2 scale. Releasing it and waiting 30
		// frames returns it to 1, and across the whole press the buttonPressed event fires exactly
		// once.
		button.OnPointerDown(tap);
		Frames(30);
		Assert.Equal(1.2f, button.transform.localScale.x, 3);
		button.OnPointerUp(tap);
		Frames(30);
		Assert.Equal(1f, button.transform.localScale.x, 3);
		Assert.Equal(1, pressed);

		// Play jumps the size to 60, which is 1.5 times the 40 set above. Over 60 frames the size
		// eases back to between 40 and 43, and the finish callback fires once.
		label.GetComponent<TextScaleDown>().Play();
		Assert.Equal(60, label.fontSize);
		Frames(60);
		Assert.InRange(label.fontSize, 40, 43);
		Assert.Equal(1, shrunk);
	}

	[Fact]
	public void LayoutFollowsTheScreen()
	{
		// Set before Bench because the layout components size things on start. Expected results:
		// the image goes from 200×100 to 250×125 and the font from 14 to 17, both matching a
		// factor of 1.25 (14 × 1.25 = 17.5, kept as 17). The background becomes 1920×3840, twice
		// the screen size, and the drag threshold becomes 20.
		Screen.width = 960;
		Screen.height = 1920;
		Screen.dpi = 400f;
		Image image = null, background = null;
		Text text = null;
		MoveUIObject slider = null;
		Bench(() =>
		{
			ResizeObjects resize = Scenes.Add<ResizeObjects>("Logo");
			image = resize.imageToResize = Scenes.Add<Image>("LogoImage");
			image.rectTransform.sizeDelta = new Vector2(200f, 100f);
			text = resize.textToResize = Scenes.Label("LogoText", null, "TITLE");
			text.fontSize = 14;
			resize.transform.SetAsLastSibling();
			background = Scenes.Add<Image>("Background");
			background.gameObject.AddComponent<ImageFillScreen>();
			slider = Scenes.Add<Image>("Drawer").gameObject.AddComponent<MoveUIObject>();
		});
		Assert.Equal(new Vector2(250f, 125f), image.rectTransform.sizeDelta);
		Assert.Equal(17, text.fontSize);
		Assert.Equal(new Vector2(1920f, 3840f), background.rectTransform.sizeDelta);
		Assert.Equal(20, Get<EventSystem>("EventSystem").pixelDragThreshold);

		// After 120 frames anchorMin.x is within 0.01 of 1, and anchorMin equals anchorMax, so the
		// two anchors move together.
		slider.MoveAnchor(new Vector2(1f, 0.5f));
		Frames(120);
		RectTransform drawer = slider.GetComponent<RectTransform>();
		Assert.Equal(1f, drawer.anchorMin.x, 2);
		Assert.Equal(drawer.anchorMin, drawer.anchorMax);
	}

	[Fact]
	public void TouchOnlyControlsHideWhenMarkedForDesktop()
	{
		Image image = null, extraImage = null;
		Text text = null;
		Button button = null;
		Bench(() =>
		{
			OnlyVisibleOnMobile hint = Scenes.Add<OnlyVisibleOnMobile>("KeyHint");
			// Inverted: the component disables the Image, Button and Text on its own object. The
			// non-inverted TouchHint keeps its Image enabled.
			hint.invert = true;
			image = hint.gameObject.AddComponent<Image>();
			button = hint.gameObject.AddComponent<Button>();
			text = Scenes.Label("KeyHintText", null, "PRESS E");
			text.gameObject.AddComponent<OnlyVisibleOnMobile>().invert = true;
			extraImage = Scenes.Add<Image>("TouchHint");
			extraImage.gameObject.AddComponent<OnlyVisibleOnMobile>();
		});
		Assert.False(image.enabled);
		Assert.False(button.enabled);
		Assert.False(text.enabled);
		Assert.True(extraImage.enabled);

		// Building again after switching to the macOS editor platform flips the result, so the
		// inverted control stays enabled.
		Application.platform = RuntimePlatform.OSXEditor;
		Bench(() =>
		{
			image = Scenes.Add<Image>("KeyHint");
			image.gameObject.AddComponent<OnlyVisibleOnMobile>().invert = true;
		});
		Assert.True(image.enabled);
	}

	[Fact]
	public void AGraphicKeepsItsColourWhileHiddenAndShowsTheNewOne()
	{
		GraphicColorExtra extra = null;
		Text label = null;
		Bench(() =>
		{
			label = Scenes.Label("Ammo", null, "30");
			label.color = Color.red;
			extra = label.gameObject.AddComponent<GraphicColorExtra>();
			extra.graphic = label;
			// The component is disabled, yet its property setters still update the graphic.
			extra.enabled = false;
		});
		// Hiding sets the colour to clear. A colour assigned while hidden is kept and only applied
		// once visible is set back to true.
		extra.visible = false;
		Assert.Equal(Color.clear, label.color);
		extra.color = Color.green;
		Assert.Equal(Color.clear, label.color);
		extra.visible = true;
		Assert.Equal(Color.green, label.color);
		// The text property forwards straight to the Text component.
		extra.text = "29";
		Assert.Equal("29", label.text);
	}

	[Fact]
	public void ALoaderSceneGoesOnToItsScene()
	{
		// One frame after Bench, the harness reports the scene at index 1 as "MainMenu".
		Bench(() => Scenes.Add<LoadScene>("Loader").sceneIndex = 1);
		Frames(1);
		Assert.Equal("MainMenu", Scene);
	}
}
