// Stand-in for the engine's transform hierarchy (headless): parents, children, world/local pose with real quaternion math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal List<Transform> kids = new List<Transform>();
		internal Vector3 lp = Vector3.zero, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;

		internal Transform() { }

		public Transform parent => p;
		public Transform root { get { var t = this; while (!(t.p is null)) t = t.p; return t; } }
		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < kids.Count; i++) yield return kids[i];
		}

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, this.p)) return;
			Vector3 wp = position, sc = lossyScale; Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			if (!(this.p is null)) this.p.kids.Remove(this);
			this.p = parent;
			if (!(parent is null)) parent.kids.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				ls = parent is null ? sc : Vector3.Div(sc, parent.lossyScale);
			}
			Headless.ActiveChanged(go, was);
		}

		public void SetSiblingIndex(int index)
		{
			// A transform with no parent is left where it is here, whereas Unity reorders it among
			// the scene's root objects.
			if (p is null) return;
			p.kids.Remove(this);
			p.kids.Insert(Math.Max(0, Math.Min(index, p.kids.Count)), this);
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var k in t.kids) if (!k.go.destroyed && k.go.name == part) { next = k; break; }
				if (next is null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 position { get => p is null ? lp : p.TransformPoint(lp); set => lp = p is null ? value : p.InverseTransformPoint(value); }
		public Quaternion rotation { get => p is null ? lr : p.rotation * lr; set => lr = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
		public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value.x, value.y, value.z); }

		public Vector3 TransformPoint(Vector3 v)
		{
			var local = lp + lr * Vector3.Scale(ls, v);
			return p is null ? local : p.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 v)
		{
			var local = p is null ? v : p.InverseTransformPoint(v);
			return Vector3.Div(Quaternion.Inverse(lr) * (local - lp), ls);
		}

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
			if (relativeTo == Space.Self) lr = lr * q;
			else rotation = q * rotation;
		}

		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Translate(Vector3 translation) => position = position + rotation * translation;

		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
		}
	}

	public sealed class RectTransform : Transform
	{
		internal RectTransform() { }
		public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// Anchors are ignored here: the size is sizeDelta alone, while Unity adds the parent's
		/// size times the anchor spread on each axis.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	public static class RectTransformUtility
	{
		// Headless canvas model: UI world units are screen pixels, so the screen point is taken as a world point.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// The cam argument is ignored and true is always returned. Unity casts a ray through
			// cam and returns false when the ray misses the rect's plane.
			localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			return true;
		}
	}
}
