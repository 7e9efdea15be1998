// The start: does the engine's part for a headless run. Registers the scenes and prefabs, loads scene 0 and runs the
// steps given on the command line (10 seconds by default), printing what the game logs:
//   a number     runs the player loop that many seconds of game time
//   tap:NAME     taps the active object of that name (pointer down, up and click; a Button's onClick, a Toggle's flip)
//   set:NAME=V   gives the Slider, Dropdown or InputField of that name a value as a player would
//                (a tap or a value is handed to the game in a frame of its own)
//   key:NAME     holds a key or mouse button ("e", "space", "mouse 0") through the next run of seconds
//   hold:NAME    holds a finger on the active object of that name through the next run of seconds (the fire button)
//   axis:NAME=V  holds a virtual axis ("Horizontal", "Vertical", "Mouse X") through the next run of seconds
//   drag:X,Y=DX,DY  a finger put down at screen point (X, Y), moved by (DX, DY) pixels evenly over the next run of seconds
//                and lifted after it (Input.touches); drag:NAME=DX,DY the same on the active UI object of that name
//   screen       prints the scene's name and the text of each active Text by its object's name
//   join:NAME    another player joins the local client's match (body, team request, deploy), played through Photon's stand-in
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Headless;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Object = UnityEngine.Object;

public static class Program
{
	static readonly List<string> heldKeys = new List<string>();
	static readonly Dictionary<string, float> heldAxes = new Dictionary<string, float>();
	static readonly List<GameObject> heldPointers = new List<GameObject>();
	static Vector2? dragFrom;
	static GameObject dragOn;
	static Vector2 dragBy;

	public static int Main(string[] args)
	{
		PlayerPrefs.FilePath = Environment.GetEnvironmentVariable("GAME_PLAYERPREFS") ?? "game.playerprefs";
		Scenes.demoBuild = Environment.GetEnvironmentVariable("GAME_DEMO") == "1";
		if (Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), out RuntimePlatform platform)) Application.platform = platform;
		Scenes.Register();
		heldKeys.Clear();
		heldAxes.Clear();
		heldPointers.Clear();
		dragFrom = null;
		dragOn = null;
		Engine.LoadScene(0);
		float seconds = 0f;
		foreach (string step in args.Length > 0 ? args : new[] { "10" }) seconds += Run(step);
		Engine.SendToAll("OnApplicationQuit");
		PlayerPrefs.Save();
		Console.WriteLine("Ran " + seconds + " s; scene now: " + Engine.activeScene.name);
		return 0;
	}

	/// <summary>Runs one step; returns the seconds of game time it ran.</summary>
	public static float Run(string step)
	{
		int colon = step.IndexOf(':');
		string verb = colon < 0 ? step : step.Substring(0, colon), what = colon < 0 ? "" : step.Substring(colon + 1);
		int eq = what.IndexOf('=');
		string name = eq < 0 ? what : what.Substring(0, eq), value = eq < 0 ? null : what.Substring(eq + 1);
		switch (verb)
		{
			case "tap": return Frame(() => Tap(name));
			case "set": return Frame(() => Set(name, value));
			case "key": heldKeys.Add(name); return 0f;
			case "hold": Hold(name); return 0f;
			case "axis":
				if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float axis)) heldAxes[name] = axis;
				else Console.WriteLine("axis: '" + value + "' is not a number");
				return 0f;
			case "screen": Screen(); return 0f;
			case "join": return Frame(() => Scenes.JoinMatch(name));
			case "drag": Drag(name, value); return 0f;
		}
		if (!float.TryParse(step, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
		{
			Console.WriteLine("unknown step '" + step + "'");
			return 0f;
		}
		foreach (string key in heldKeys) Input.SetKey(key, true);
		foreach (var held in heldAxes) SetAxis(held.Key, held.Value);
		if (dragFrom.HasValue || dragOn != null) RunDrag(seconds);
		else Engine.Run(seconds);
		foreach (string key in heldKeys) Input.SetKey(key, false);
		foreach (string axisName in heldAxes.Keys) SetAxis(axisName, null);
		heldKeys.Clear();
		heldAxes.Clear();
		foreach (GameObject held in heldPointers) Release(held);
		heldPointers.Clear();
		return seconds;
	}

	// The event system hands a touch to the game within a frame: the event, then the rest of that frame.
	static float Frame(Action deliver)
	{
		try { deliver(); }
		catch (Exception e) { Engine.LogException(e); }
		Engine.Step();
		return Time.step;
	}

	// The thumb stays on the joystick through the run, as on a phone (the joystick recentres only when let go).
	static void SetAxis(string name, float? value)
	{
		CrossPlatformInputManager.HoldAxis(name, value);
		Input.SetAxis(name, value ?? 0f);
	}

	static GameObject Active(string name)
	{
		GameObject found = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
			.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		if (found == null) Console.WriteLine("no active object named '" + name + "'");
		return found;
	}

	// As the event system does: each event goes to the handlers of the nearest object, from the tapped one up, that has one.
	static void Send<T>(GameObject go, Action<T> handle) where T : class, IEventSystemHandler
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			var handlers = t.GetComponents<Component>().OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
			if (handlers.Length == 0) continue;
			foreach (T handler in handlers) handle(handler);
			return;
		}
	}

	public static void Tap(string name)
	{
		GameObject go = Active(name);
		if (go == null) return;
		var data = new PointerEventData(Object.FindObjectOfType<EventSystem>());
		Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
		Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
		Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
	}

	// A finger put down on the object, lifted after the next run of seconds.
	static void Hold(string name)
	{
		GameObject go = Active(name);
		if (go == null) return;
		Send<IPointerDownHandler>(go, h => h.OnPointerDown(new PointerEventData(Object.FindObjectOfType<EventSystem>())));
		heldPointers.Add(go);
	}

	static void Release(GameObject go)
	{
		if (go == null) return;
		var data = new PointerEventData(Object.FindObjectOfType<EventSystem>());
		Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
		Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
	}

	static void Drag(string where, string by)
	{
		dragFrom = null;
		dragOn = null;
		if (!TryPoint(by, out dragBy)) Console.WriteLine("drag: '" + by + "' is not DX,DY");
		else if (!TryPoint(where, out Vector2 at)) dragOn = Active(where);
		else if (at.x < 0f || at.y < 0f || at.x >= UnityEngine.Screen.width || at.y >= UnityEngine.Screen.height) Console.WriteLine("drag: " + where + " is off the screen");
		else dragFrom = at;
	}

	static bool TryPoint(string text, out Vector2 point)
	{
		point = Vector2.zero;
		string[] xy = (text ?? "").Split(',');
		if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
			|| !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) return false;
		point = new Vector2(x, y);
		return true;
	}

	// The finger goes down in a frame of its own, moves an even share of the drag in each frame of the run (standing
	// still when there is none), and is lifted in a frame after it. On a UI object: its pointer and drag handlers.
	static void RunDrag(float seconds)
	{
		int frames = Mathf.RoundToInt(seconds / Time.step);
		Vector2 at = dragFrom ?? Vector2.zero, delta = frames > 0 ? dragBy / frames : Vector2.zero;
		var data = new PointerEventData(Object.FindObjectOfType<EventSystem>());
		for (int i = -1; i <= frames; i++)
		{
			TouchPhase phase = i < 0 ? TouchPhase.Began : i == frames ? TouchPhase.Ended : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
			Vector2 moved = phase == TouchPhase.Began || phase == TouchPhase.Ended ? Vector2.zero : delta;
			at += moved;
			if (dragOn == null) Input.SetTouches(new Touch { fingerId = 9, position = at, deltaPosition = moved, phase = phase });
			else if (dragOn.activeInHierarchy)
			{
				data.delta = moved;
				if (phase == TouchPhase.Began) Send<IPointerDownHandler>(dragOn, h => h.OnPointerDown(data));
				else if (phase == TouchPhase.Ended) Send<IPointerUpHandler>(dragOn, h => h.OnPointerUp(data));
				else if (phase == TouchPhase.Moved)
				{
					if (!data.dragging) Send<IBeginDragHandler>(dragOn, h => h.OnBeginDrag(data));
					data.dragging = true;
					Send<IDragHandler>(dragOn, h => h.OnDrag(data));
				}
			}
			Engine.Step();
		}
		Input.SetTouches();
		dragFrom = null;
		dragOn = null;
	}

	static void Set(string name, string value)
	{
		GameObject go = Active(name);
		if (go == null) return;
		Slider slider = go.GetComponent<Slider>();
		Dropdown dropdown = go.GetComponent<Dropdown>();
		InputField field = go.GetComponent<InputField>();
		if (slider != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) slider.value = f;
		else if (dropdown != null && int.TryParse(value, out int i)) dropdown.value = i;
		else if (field != null)
		{
			field.text = value ?? "";
			field.onEndEdit.Invoke(field.text);
		}
		else Console.WriteLine("set: '" + name + "' takes no value '" + value + "'");
	}

	static void Screen()
	{
		Console.WriteLine("[" + Engine.activeScene.name + "]");
		foreach (Text text in Object.FindObjectsOfType<Text>())
			if (text.isActiveAndEnabled && text.text != "") Console.WriteLine("  " + text.gameObject.name + ": " + text.text.Replace("\n", " / "));
	}
}
