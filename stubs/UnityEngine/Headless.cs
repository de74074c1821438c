// Stand-in for the engine's player loop, plus the host API (Headless) that drives frames and input from a program or test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Each Step sets this to Headless.FrameTime, so every frame has the same length, whereas
		/// Unity measures it from the real time between frames.
		/// </summary>
		public static float deltaTime { get; internal set; }
		public static float time => (float)Headless.now;
		public static int frameCount { get; internal set; }
	}

	public static partial class Headless
	{
		public static float FrameTime = 0.05f;
		public static List<string> OpenedURLs = new List<string>();
		public static int Vibrations;
		public static List<Exception> Errors = new List<Exception>();
		public static List<string> ErrorLog = new List<string>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static bool begun;
		internal static double now;
		static List<Object> pendingDestroys = new List<Object>();

		public static IReadOnlyList<GameObject> Roots => objects.FindAll(g => !g.destroyed && g._t.p is null);

		public static void RegisterResource(string path, Object asset) => Resources.registered[path] = asset;

		public static void Quit() => PlayerPrefs.Save();

		public static void Reset()
		{
			foreach (var go in objects) { go.destroyed = true; foreach (var c in go.comps) c.destroyed = true; }
			objects.Clear();
			foreach (var r in routines) End(r);
			routines.Clear();
			pendingDestroys.Clear();
			begun = false;
			now = 0; Time.frameCount = 0; Time.deltaTime = 0;
			Input.ResetAll();
			Errors.Clear(); ErrorLog.Clear(); OpenedURLs.Clear(); Vibrations = 0;
			Resources.registered.Clear();
			// Screen size, density and gyroscope support are fixed values here, while Unity
			// reports those of the device it runs on.
			Screen.width = 1334; Screen.height = 750; Screen.dpi = 326;
			SystemInfo.supportsGyroscope = false; SystemInfo.deviceUniqueIdentifier = SystemInfo.DefaultDeviceId();
			Debug.isDebugBuild = Debug.DebugFromEnvironment();
			PlayerPrefs.Drop();
			Random.Reseed();
		}

		// The scene built so far is loaded: Awake every component on active objects, in creation order.
		public static void BeginScene()
		{
			begun = true;
			foreach (var go in objects.ToArray()) if (!go.destroyed && go.activeInHierarchy) AwakeAll(go);
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }

		public static void Run(float seconds)
		{
			double end = now + seconds;
			while (now + 1e-6 < end) Step();
		}

		public static void Step()
		{
			if (!begun) BeginScene();
			Time.frameCount++;
			now += FrameTime;
			Time.deltaTime = FrameTime;
			Input.BeginFrame();
			foreach (var mb in Behaviours())
				if (!mb.started && mb.awoken && Live(mb))
				{
					mb.started = true;
					var result = Call(mb, 1);
					if (result is IEnumerator e) StartRoutine(mb, e, null);
				}
			foreach (var mb in Behaviours()) if (mb.started && Live(mb)) Call(mb, 2);
			ResumeRoutines();
			foreach (var mb in Behaviours()) if (mb.started && Live(mb)) Call(mb, 3);
			var destroyed = pendingDestroys.ToArray();
			pendingDestroys.Clear();
			foreach (var o in destroyed) DestroyNow(o);
			Input.EndFrame();
		}

		// A press on a button clicks it; a press on a toggle flips it.
		public static bool Press(string name)
		{
			var b = FindNamed<UnityEngine.UI.Button>(name);
			var t = b is null ? FindNamed<UnityEngine.UI.Toggle>(name) : null;
			UnityEngine.UI.Selectable s = (UnityEngine.UI.Selectable)b ?? t;
			if (s is null || !s.interactable || !s.enabled) return false;
			try { if (b is null) t.isOn = !t.isOn; else b.onClick.Invoke(); } catch (Exception ex) { Fail(ex); }
			return true;
		}

		public static bool Type(string name, string text)
		{
			var f = FindNamed<UnityEngine.UI.InputField>(name);
			if (f is null || !f.interactable || !f.enabled) return false;
			try { f.text = text; } catch (Exception ex) { Fail(ex); }
			return true;
		}

		static T FindNamed<T>(string name) where T : Component
		{
			T found = null;
			foreach (var go in objects)
				if (!go.destroyed && go.name == name && go.activeInHierarchy)
				{
					var c = go.GetComponent<T>();
					if (!(c is null)) found = c;
				}
			return found;
		}

		static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.go.activeInHierarchy;

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in objects.ToArray())
				if (!go.destroyed) foreach (var c in go.comps) if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
			return list;
		}

		// Engine messages found by reflection: 0 Awake, 1 Start, 2 Update, 3 LateUpdate.
		static readonly string[] messages = { "Awake", "Start", "Update", "LateUpdate" };
		/// <summary>
		/// Only Awake, Start, Update and LateUpdate are ever called; OnEnable, OnDisable,
		/// OnDestroy, FixedUpdate and the other messages Unity sends are never invoked in this
		/// stub.
		/// </summary>
		static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();

		static object Call(MonoBehaviour mb, int which)
		{
			var type = mb.GetType();
			if (!messageCache.TryGetValue(type, out var ms))
			{
				ms = new MethodInfo[messages.Length];
				for (int i = 0; i < ms.Length; i++) ms[i] = FindMethod(type, messages[i], null, true);
				messageCache[type] = ms;
			}
			if (ms[which] is null) return null;
			try { return ms[which].Invoke(mb, null); }
			catch (Exception ex) { Fail(ex); return null; }
		}

		internal static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken) return;
			mb.awoken = true;
			Call(mb, 0);
		}

		internal static void AwakeAll(GameObject go)
		{
			foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) Awake(mb);
		}

		// Called after an object's active state or parent changed: Awake what became active, stop coroutines of what did not.
		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool isNow = go.activeInHierarchy;
			if (was == isNow) return;
			var stack = new Stack<GameObject>();
			stack.Push(go);
			while (stack.Count > 0)
			{
				var g = stack.Pop();
				if (isNow) { if (!g.activeSelf) continue; if (begun) AwakeAll(g); }
				else foreach (var c in g.comps) if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				for (int i = g._t.kids.Count - 1; i >= 0; i--) stack.Push(g._t.kids[i].go);
			}
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (!(obj is null)) pendingDestroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			switch (obj)
			{
				case Transform t:
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				case GameObject go:
					if (!(go._t.p is null)) go._t.p.kids.Remove(go._t);
					go._t.p = null;
					MarkDestroyed(go);
					objects.RemoveAll(g => g.destroyed);
					return;
				case Component c:
					c.go?.comps.Remove(c);
					c.destroyed = true;
					if (c is MonoBehaviour mb) StopRoutines(r => ReferenceEquals(r.owner, mb));
					return;
				default:
					obj.destroyed = true;
					return;
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (var c in go.comps)
			{
				c.destroyed = true;
				if (c is MonoBehaviour mb) StopRoutines(r => ReferenceEquals(r.owner, mb));
			}
			foreach (var k in go._t.kids) MarkDestroyed(k.go);
		}

		internal static void Fail(Exception ex)
		{
			while (ex is TargetInvocationException && !(ex.InnerException is null)) ex = ex.InnerException;
			Errors.Add(ex);
			Debug.LogError(ex.ToString());
		}

		// Finds an instance method by name on the class chain (public or not) taking no argument or one.
		internal static MethodInfo FindMethod(Type type, string name, object value, bool noArgsOnly = false)
		{
			MethodInfo none = null, one = null;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0) none ??= m;
					else if (ps.Length == 1 && !noArgsOnly && one is null && (value is null || ps[0].ParameterType.IsInstanceOfType(value))) one = m;
				}
			if (noArgsOnly) return none;
			return value is null ? none ?? one : one ?? none;
		}

		internal static object[] Args(MethodInfo m, object value)
		{
			var ps = m.GetParameters();
			if (ps.Length == 0) return null;
			var pt = ps[0].ParameterType;
			return new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
		}
	}
}
