// The engine stand-in's own runtime (no Unity counterpart): the object registry, the lifecycle and player loop,
// Invoke timers, Destroy at the end of the frame, Instantiate, and the scene and prefab tables the start fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Headless
{
	public static class Engine
	{
		public sealed class Timer
		{
			internal float due;
			internal Action action;
			internal string name;
			internal bool cancelled;
		}

		public sealed class SceneEntry
		{
			public int buildIndex;
			public string name;
			public Action build;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<SceneEntry> scenes = new List<SceneEntry>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static List<GameObject> collecting;
		static int loading;
		static float fixedTime;
		static SceneEntry pendingScene;

		/// <summary>Exceptions thrown by game code during the loop, logged as Unity logs them and kept here.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();
		public static SceneEntry activeScene { get; private set; }
		public static bool BuildingAsset { get; private set; }
		public static IEnumerable<SceneEntry> Scenes { get { return scenes; } }

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			if (!go.isAsset) objects.Add(go);
			collecting?.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed).ToArray(); }

		static IEnumerable<MonoBehaviour> Behaviours(IEnumerable<GameObject> gos)
		{
			return gos.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
		}

		// ---- messages ----

		static MethodInfo Find(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
			return methodCache[key] = found;
		}

		/// <summary>Calls a message method by name as Unity does (private methods included); logs what it throws.</summary>
		public static bool Call(Component target, string method, params object[] args)
		{
			MethodInfo m = Find(target.GetType(), method, args.Length);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		public static void LogException(Exception e)
		{
			exceptions.Add(e);
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		/// <summary>Sends a message to every enabled MonoBehaviour of the active objects that has the method.</summary>
		public static void SendToAll(string method, params object[] args)
		{
			foreach (MonoBehaviour mb in Behaviours(objects))
				if (!mb.destroyed && mb.enabled) Call(mb, method, args);
		}

		internal static void SendMessage(GameObject go, string method, object[] args)
		{
			foreach (Component c in go.components.ToArray()) Call(c, method, args ?? new object[0]);
		}

		// ---- lifecycle ----

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
		}

		internal static void ComponentAdded(Component c)
		{
			if (loading == 0 && c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Activate(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled) Call(mb, "OnEnable");
			else Call(mb, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive || go.isAsset || loading > 0) return;
			foreach (GameObject g in Subtree(go))
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
				{
					if (now) Activate(mb);
					else
					{
						Deactivate(mb);
						foreach (Coroutine co in mb.coroutines.ToArray()) co.Stop();
					}
				}
		}

		// The objects below go whose active state follows go's (children that are themselves inactive are left out).
		static List<GameObject> Subtree(GameObject go)
		{
			var list = new List<GameObject> { go };
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) list.AddRange(Subtree(child.gameObject));
			return list;
		}

		static void AwakeAll(IEnumerable<GameObject> created)
		{
			foreach (GameObject go in created.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) Activate(mb);
		}

		// ---- destroy ----

		internal static void MarkForDestroy(Object obj)
		{
			if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		// A behaviour destroyed before its first frame (in its Awake) never starts, as in Unity.
		static bool PendingDestroy(MonoBehaviour mb)
		{
			for (Transform t = mb.transform; t != null; t = t.parent) if (toDestroy.Contains(t.gameObject)) return true;
			return toDestroy.Contains(mb);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				bool active = go.activeInHierarchy;
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (GameObject placeholder in go.transform.placeholders) DestroyNow(placeholder);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
				go.transform.parent?.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Component c && !(c is Transform)) DestroyComponent(c, c.gameObject.activeInHierarchy);
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is MonoBehaviour mb)
			{
				if (active) Deactivate(mb);
				if (mb.awoken) Call(mb, "OnDestroy");
				mb.CancelInvoke();
				foreach (Coroutine co in mb.coroutines.ToArray()) co.Stop();
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		// ---- timers ----

		public static Timer Schedule(float delay, Action action)
		{
			var timer = new Timer { due = Time.time + delay, action = action };
			timers.Add(timer);
			return timer;
		}

		static void RunTimers()
		{
			while (true)
			{
				Timer next = timers.Where(t => !t.cancelled && t.due <= Time.time).OrderBy(t => t.due).FirstOrDefault();
				if (next == null) break;
				timers.Remove(next);
				next.action();
			}
			timers.RemoveAll(t => t.cancelled);
		}

		// ---- player loop ----

		static void Each(IEnumerable<MonoBehaviour> list, string method)
		{
			foreach (MonoBehaviour mb in list)
				if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, method);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in Behaviours(objects))
				foreach (Coroutine co in mb.coroutines.ToArray())
					if (!co.done && co.Ready(endOfFrame)) co.Step();
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			Time.unscaledTime += Time.step;

			for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; fixedTime -= Time.fixedDeltaTime)
			{
				Time.inFixedStep = true;
				Each(Behaviours(objects), "FixedUpdate");
				FixedStep?.Invoke();
				Time.inFixedStep = false;
			}

			foreach (MonoBehaviour mb in Behaviours(objects))
				if (!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !PendingDestroy(mb))
				{
					mb.started = true;
					Call(mb, "Start");
				}

			Each(Behaviours(objects), "Update");
			RunTimers();
			ResumeCoroutines(false);
			Each(Behaviours(objects), "LateUpdate");
			ResumeCoroutines(true);

			while (toDestroy.Count > 0)
			{
				Object obj = toDestroy[0];
				toDestroy.RemoveAt(0);
				DestroyNow(obj);
			}
			Input.EndFrame();
			if (pendingScene != null) LoadSceneNow();
		}

		/// <summary>Physics and other per-fixed-step work of the engine stand-in.</summary>
		public static event Action FixedStep;

		public static void Run(float seconds)
		{
			for (int frames = Mathf.RoundToInt(seconds / Time.step); frames > 0; frames--) Step();
		}

		/// <summary>Clears the whole engine state: the tests start each case from here.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			timers.Clear();
			toDestroy.Clear();
			prefabs.Clear();
			exceptions.Clear();
			pendingScene = null;
			activeScene = null;
			Time.time = Time.unscaledTime = fixedTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			UnityEngine.Random.InitState(12345);
			Input.ResetAll();
			Application.ResetState();
			Physics.ResetState();
			UnityEngine.Random.ResetState();
			PluginStandIns.ResetAll();
			KeptSettings.Reset();
			PhotonNetwork.ResetServer();
		}

		// ---- scenes and prefabs ----

		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			scenes.RemoveAll(s => s.buildIndex == buildIndex || s.name == name);
			scenes.Add(new SceneEntry { buildIndex = buildIndex, name = name, build = build });
		}

		public static void RegisterPrefab(string name, Func<GameObject> build)
		{
			prefabBuilders[name] = build;
			prefabs.Remove(name);
		}

		/// <summary>The prefab asset of that name, built once: its objects are not in the scene until instantiated.</summary>
		public static GameObject Prefab(string name)
		{
			if (prefabs.TryGetValue(name, out GameObject prefab)) return prefab;
			if (!prefabBuilders.TryGetValue(name, out Func<GameObject> build)) return null;
			bool wasBuilding = BuildingAsset;
			BuildingAsset = true;
			try { prefab = Build(build); }
			finally { BuildingAsset = wasBuilding; }
			return prefabs[name] = prefab;
		}

		static T Build<T>(Func<T> build)
		{
			List<GameObject> outer = collecting;
			collecting = new List<GameObject>();
			loading++;
			try
			{
				T result = build();
				foreach (GameObject go in collecting.ToArray()) FillPlaceholders(go);
				if (outer != null) outer.AddRange(collecting);
				return result;
			}
			finally
			{
				loading--;
				collecting = outer;
			}
		}

		internal static void RequestLoad(int buildIndex) { Request(scenes.FirstOrDefault(s => s.buildIndex == buildIndex), buildIndex.ToString()); }
		internal static void RequestLoad(string name) { Request(scenes.FirstOrDefault(s => s.name == name), name); }
		static void Request(SceneEntry entry, string what)
		{
			if (entry == null) Console.WriteLine("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
			else pendingScene = entry;
		}

		/// <summary>Loads a scene at once: the start's first scene, and the tests.</summary>
		public static void LoadScene(string name) { RequestLoad(name); if (pendingScene != null) LoadSceneNow(); }
		public static void LoadScene(int buildIndex) { RequestLoad(buildIndex); if (pendingScene != null) LoadSceneNow(); }

		static void LoadSceneNow()
		{
			SceneEntry entry = pendingScene;
			pendingScene = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && go.owner == null && !go.dontDestroyOnLoad) DestroyNow(go);
			foreach (Timer t in timers) if (t.action.Target is MonoBehaviour owner && owner.destroyed) t.cancelled = true;
			activeScene = entry;
			var created = new List<GameObject>();
			Build(() => { entry.build(); created.AddRange(collecting); return 0; });
			AwakeAll(created);
			SendToAll("OnLevelWasLoaded", entry.buildIndex);
			// What the scene's scripts destroyed as it woke is gone before any of them starts, as in Unity.
			while (toDestroy.Count > 0) { Object obj = toDestroy[0]; toDestroy.RemoveAt(0); DestroyNow(obj); }
		}

		// ---- scene data: what Unity's loader gives an unset serialized field ----

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializes(f.FieldType, false);
		}

		// The types Unity serializes: primitives, enums, strings, its own types, [Serializable] classes and structs, and a
		// one-dimensional array or List of those. Anything else (a Dictionary, an interface, a delegate) is left as the
		// object's own field initializer made it.
		static bool Serializes(Type type, bool element)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.Assembly == engineAssembly) return true;
			if (type.IsArray) return !element && type.GetArrayRank() == 1 && Serializes(type.GetElementType(), true);
			if (type.IsGenericType) return !element && type.GetGenericTypeDefinition() == typeof(List<>) && Serializes(type.GetGenericArguments()[0], true);
			return type.Assembly != typeof(object).Assembly && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false);
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type, Type stopAt)
		{
			for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) yield return f;
		}

		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		static void FillPlaceholders(GameObject go)
		{
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
				foreach (FieldInfo f in SerializedFields(mb.GetType(), typeof(MonoBehaviour)))
					if (!f.IsDefined(typeof(HideInInspector), false) && IsUnset(f.GetValue(mb)))
						f.SetValue(mb, Blank(f.FieldType, f.Name, go, 0));
		}

		static bool IsUnset(object value) { return value == null || value is Object o && o.destroyed; }

		static object Blank(Type type, string name, GameObject owner, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			// For an engine type, an unset reference here gets a new object named after the field:
			// a placeholder GameObject, a component added to one, or an asset. Unity leaves an
			// unassigned reference null. A game-defined or abstract type still stays null here.
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type.Assembly != engineAssembly || type.IsAbstract) return null;
				if (type == typeof(GameObject)) return NewPlaceholder(name, owner);
				if (typeof(Component).IsAssignableFrom(type))
				{
					GameObject holder = NewPlaceholder(name, owner);
					return type == typeof(Transform) ? holder.transform : holder.AddComponent(type);
				}
				var asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			// Nested [Serializable] classes are filled in only three levels deep here, from depth
			// 0 to 2, so a class at the fourth level stays null. Unity's serializer goes on to its
			// depth limit of 10.
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && depth < 3 && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object instance = Activator.CreateInstance(type);
				foreach (FieldInfo f in SerializedFields(type, null))
					if (f.GetValue(instance) == null) f.SetValue(instance, Blank(f.FieldType, f.Name, owner, depth + 1));
				return instance;
			}
			return null;
		}

		static GameObject NewPlaceholder(string name, GameObject owner)
		{
			var holder = new GameObject(name) { owner = owner };
			owner.transform.placeholders.Add(holder);
			return holder;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// An object that is neither a GameObject nor a Component is copied shallowly here.
				// Its reference fields stay shared with the original, and its name is kept as it
				// is. Unity instead copies the object's serialized data into a new object and adds
				// "(Clone)" to the name.
				return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			}
			var map = new Dictionary<object, object>();
			var pairs = new List<(GameObject from, GameObject to)>();
			GameObject root = CloneTree(source, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (var (from, to) in pairs)
				for (int i = 0; i < from.components.Count; i++)
					foreach (FieldInfo f in CopiedFields(from.components[i].GetType()))
						f.SetValue(to.components[i], Remap(f.GetValue(from.components[i]), map));
			var created = pairs.Select(p => p.to).ToList();
			if (parent != null) root.transform.SetParent(parent, false);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			if (loading == 0 && !BuildingAsset) AwakeAll(created);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(GameObject, GameObject)> pairs)
		{
			var go = new GameObject(source.name) { activeSelfValue = source.activeSelfValue, tag = source.tag, layer = source.layer };
			pairs.Add((source, go));
			map[source] = go;
			if (source.transform is RectTransform) go.AddComponent<RectTransform>();
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
			foreach (GameObject placeholder in source.transform.placeholders)
			{
				GameObject copy = CloneTree(placeholder, map, pairs);
				copy.owner = go;
				go.transform.placeholders.Add(copy);
			}
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

		// What Instantiate copies: a script's serialized fields and enabled state; the own state of an engine component
		// (a Transform's place in the tree is made by CloneTree).
		static FieldInfo[] CopiedFields(Type type)
		{
			if (copiedFields.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour) || t == typeof(Transform)) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (t.Assembly == engineAssembly || Serialized(f))) list.Add(f);
			}
			return copiedFields[type] = list.ToArray();
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			if (value is UnityEngine.Events.UnityEventBase e) return e.Clone(target => Remap(target, map));
			Type type = value.GetType();
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(Remap(item, map));
				return list;
			}
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && type.Assembly != engineAssembly)
			{
				object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
				foreach (FieldInfo f in SerializedFields(type, null)) f.SetValue(copy, Remap(f.GetValue(value), map));
				return copy;
			}
			return value;
		}
	}
}
