// Stand-in for the engine's physics queries: Physics.Raycast against sphere and box colliders.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>
		/// The base test never hits, so in this stub a ray can only strike sphere and box
		/// colliders.
		/// </summary>
		internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal) { distance = 0; normal = default; return false; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0; normal = default;
			var c = transform.TransformPoint(center);
			var s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			var oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), q = Vector3.Dot(oc, oc) - r * r, disc = b * b - q;
			if (disc < 0) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0) return false;
			distance = t;
			normal = (ray.origin + ray.direction * t - c).normalized;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// Slab test in the transform's local space; the ray parameter is the same in both spaces.
		internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0; normal = default;
			var o = transform.InverseTransformPoint(ray.origin);
			var d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			var min = center - size * 0.5f; var max = center + size * 0.5f;
			float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity; int axis = -1; float sign = 0;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
				if (Math.Abs(di) < 1e-12f) { if (oi < lo || oi > hi) return false; continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di, s = -1;
				if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; s = 1; }
				if (t1 > tIn) { tIn = t1; axis = i; sign = s; }
				if (t2 < tOut) tOut = t2;
				if (tIn > tOut) return false;
			}
			if (tIn < 0 || axis < 0) return false;
			distance = tIn;
			var n = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
			normal = (transform.rotation * n).normalized;
			return true;
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, ~(1 << 2));

		// Nearest hit among enabled colliders on active objects whose layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			bool any = false;
			foreach (var go in Headless.objects)
			{
				if (go.destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (var c in go.comps)
					if (c is Collider col && !col.destroyed && col.enabled && col.Hit(ray, out var dist, out var n) && dist <= maxDistance && (!any || dist < hitInfo.distance))
					{
						any = true;
						hitInfo = new RaycastHit { collider = col, point = ray.origin + ray.direction * dist, normal = n, distance = dist };
					}
			}
			return any;
		}
	}
}
