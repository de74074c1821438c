// Stand-in for the engine's scene objects: GameObject, Component, Behaviour, MonoBehaviour and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform _t;
		internal List<Component> comps = new List<Component>();
		bool _active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			_t = rect ? new RectTransform() : new Transform();
			_t.go = this;
			comps.Add(_t);
			Headless.objects.Add(this);
			if (components != null)
				foreach (var type in components) if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
		}

		internal GameObject(GameObject source)
		{
			name = source.name; layer = source.layer; tag = source.tag; _active = source._active;
		}

		public Transform transform => _t;
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (_t.p is null || _t.p.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			Headless.ActiveChanged(this, was);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform)) { MakeRect(); return _t; }
			if (componentType == typeof(Transform)) return _t;
			if (componentType.Namespace == "UnityEngine.UI" || componentType == typeof(Canvas)) MakeRect();
			var c = (Component)Activator.CreateInstance(componentType, nonPublic: true);
			c.go = this;
			comps.Add(c);
			// Before Headless.BeginScene the Awake call is left for BeginScene to make, and
			// OnEnable is never sent, whereas Unity calls Awake and then OnEnable inside
			// AddComponent on an active object.
			if (Headless.begun && activeInHierarchy && c is MonoBehaviour mb) Headless.Awake(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		// Replaces the plain Transform by a RectTransform that keeps parent, sibling order, children and local pose.
		void MakeRect()
		{
			if (_t is RectTransform) return;
			var old = _t;
			var rt = new RectTransform { go = this, p = old.p, kids = old.kids, lp = old.lp, lr = old.lr, ls = old.ls };
			if (!(old.p is null)) old.p.kids[old.p.kids.IndexOf(old)] = rt;
			foreach (var k in rt.kids) k.p = rt;
			old.kids = new List<Transform>();
			old.p = null;
			old.destroyed = true;
			comps[comps.IndexOf(old)] = rt;
			_t = rt;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps) if (!c.destroyed && c is T t) return t;
			return default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}

		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (go.destroyed || !(includeInactive || go.activeInHierarchy)) return;
			foreach (var c in go.comps) if (!c.destroyed && c is T t) list.Add(t);
			foreach (var k in go._t.kids) Collect(k.go, list, includeInactive);
		}

		public static GameObject Find(string name)
		{
			// Names are matched whole: unlike Unity, a name holding '/' is not read as a path down
			// the hierarchy.
			foreach (var go in Headless.objects) if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		// Calls the named method on every MonoBehaviour of this object; an IEnumerator result runs as a coroutine.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (!destroyed && activeInHierarchy)
				foreach (var c in comps.ToArray())
				{
					if (!(c is MonoBehaviour mb) || c.destroyed) continue;
					var m = Headless.FindMethod(mb.GetType(), methodName, value);
					if (m is null) continue;
					received = true;
					try
					{
						var result = m.Invoke(mb, Headless.Args(m, value));
						if (result is IEnumerator e) mb.StartCoroutine(e);
					}
					catch (Exception ex) { Headless.Fail(ex); }
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public Transform transform => go?._t;
		public GameObject gameObject => go;
		public override string name { get => go is null ? base.name : go.name; set { if (go is null) base.name = value; else go.name = value; } }
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() => go.GetComponent<T>();
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal override void OnCloned() { awoken = false; started = false; }

		public Coroutine StartCoroutine(IEnumerator routine) => Headless.StartRoutine(this, routine, null);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => Headless.StartRoutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Headless.FindMethod(GetType(), methodName, value);
			if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e;
			try { e = (IEnumerator)m.Invoke(this, Headless.Args(m, value)); }
			catch (Exception ex) { Headless.Fail(ex); return null; }
			return Headless.StartRoutine(this, e, methodName);
		}

		public void StopCoroutine(string methodName) => Headless.StopRoutines(r => ReferenceEquals(r.owner, this) && r.name == methodName);
		public void StopAllCoroutines() => Headless.StopRoutines(r => ReferenceEquals(r.owner, this));
	}
}
