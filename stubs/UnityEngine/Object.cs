// Stand-in for the engine's base object: names, fake null after Destroy, Instantiate as a deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";

		public virtual string name { get => _name; set => _name = value ?? ""; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		/// <summary>
		/// MemberwiseClone copies every field as it stands, private and non-serialized ones
		/// included, and leaves reference fields such as lists shared with the original; Unity's
		/// Instantiate instead builds the copy from serialized fields only.
		/// </summary>
		internal Object ShallowCopy() => (Object)MemberwiseClone();

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, false, default, default);
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
			(T)Clone(original, parent, instantiateInWorldSpace, false, default, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Clone(original, null, true, true, position, rotation);

		public static void Destroy(Object obj) => Headless.ScheduleDestroy(obj);

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			var found = new List<T>();
			foreach (var go in Headless.objects.ToArray())
			{
				if (go.destroyed || !(includeInactive || go.activeInHierarchy)) continue;
				if (go is T g) found.Add(g);
				foreach (var c in go.comps) if (c is T t && !c.destroyed) found.Add(t);
			}
			return found.ToArray();
		}

		static Object Clone(Object original, Transform parent, bool worldStays, bool placed, Vector3 pos, Quaternion rot)
		{
			if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo is null)
			{
				var copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var newObjects = new List<GameObject>();
			var root = CopyTree(srcGo, map, newObjects);
			foreach (var go in newObjects)
				foreach (var c in go.comps) { Remap(c, map); c.OnCloned(); }
			root.name = srcGo.name + "(Clone)";
			Transform st = srcGo.transform, rt = root.transform;
			Vector3 wp = st.position, ls = st.localScale, lp = st.localPosition; Quaternion wr = st.rotation, lr = st.localRotation;
			rt.p = null;
			rt.lp = placed ? pos : wp; rt.lr = placed ? rot : wr; rt.ls = ls;
			Headless.objects.AddRange(newObjects);
			if (!(parent is null))
			{
				rt.SetParent(parent, true);
				if (!worldStays) { rt.lp = lp; rt.lr = lr; rt.ls = ls; }
			}
			if (Headless.begun)
				foreach (var go in newObjects) if (go.activeInHierarchy) Headless.AwakeAll(go);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> list)
		{
			var go = new GameObject(src);
			map[src] = go;
			list.Add(go);
			foreach (var c in src.comps)
			{
				if (c.destroyed) continue;
				var cc = (Component)c.ShallowCopy();
				map[c] = cc;
				go.comps.Add(cc);
				if (c == src._t) go._t = (Transform)cc;
			}
			foreach (var child in src._t.kids) CopyTree(child.gameObject, map, list);
			return go;
		}

		// Points every field of the copy that refers to a part of the original hierarchy at the copied part.
		static void Remap(object target, Dictionary<Object, Object> map)
		{
			// Only fields typed as an Object, an array of Objects or a List of Objects are
			// remapped, so a reference held inside a nested serializable class or struct still
			// points into the original hierarchy, where Unity would remap it too.
			for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var v = f.GetValue(target);
					if (v is Object o) { if (map.TryGetValue(o, out var n)) f.SetValue(target, n); }
					else if (v is Array arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						var na = (Array)arr.Clone();
						for (int i = 0; i < na.Length; i++)
							if (na.GetValue(i) is Object e && map.TryGetValue(e, out var ne)) na.SetValue(ne, i);
						f.SetValue(target, na);
					}
					else if (v is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)
						&& typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					{
						var nl = (IList)Activator.CreateInstance(f.FieldType);
						foreach (var e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out var ne) ? ne : e);
						f.SetValue(target, nl);
					}
				}
		}
	}
}
