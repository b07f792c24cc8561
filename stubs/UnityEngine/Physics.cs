// Stand-in for UnityEngine's physics queries and colliders: Physics.Raycast, Collider, MeshCollider, BoxCollider, LayerMask, 2D types (Unity engine API).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers; user layers 8-31 come from the project's settings, which are not
		// here, so a new name takes the next free one.
		private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

		public static int NameToLayer(string layerName)
		{
			int index = Array.IndexOf(names, layerName);
			if (index < 0)
			{
				index = Array.IndexOf(names, null, 8);
				if (index >= 0)
				{
					names[index] = layerName;
				}
			}
			return index;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;

		// Distance along the ray (unit direction) to the nearest front-facing surface, and its world normal.
		internal virtual bool Cast(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		// Ray/triangle test (Moller-Trumbore) on the mesh placed by the transform. As with Unity's
		// default queries, back faces are not hit; the normal is the face normal.
		internal override bool Cast(Ray ray, out float distance, out Vector3 normal)
		{
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			Mesh mesh = sharedMesh;
			if (mesh == null && GetComponent<MeshFilter>() != null)
			{
				mesh = GetComponent<MeshFilter>().sharedMesh;
			}
			if (mesh == null)
			{
				return false;
			}
			Vector3[] v = mesh.vertices;
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = transform.TransformPoint(v[i]);
			}
			int[] tri = mesh.triangles;
			Vector3 dir = ray.direction;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
				Vector3 n = Vector3.Cross(e1, e2);
				if (Dot(n, dir) >= 0f)
				{
					continue;
				}
				Vector3 p = Vector3.Cross(dir, e2), s = ray.origin - a, q = Vector3.Cross(s, e1);
				float det = Dot(e1, p), u = Dot(s, p) / det, w = Dot(dir, q) / det, d = Dot(e2, q) / det;
				if (u >= 0f && w >= 0f && u + w <= 1f && d >= 0f && d < distance)
				{
					distance = d;
					normal = n / MathF.Sqrt(Dot(n, n));
				}
			}
			return distance < float.PositiveInfinity;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Slab test in the collider's local space; a ray that starts inside does not hit, as in Unity.
		internal override bool Cast(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 lo = transform.InverseTransformPoint(ray.origin), ld = transform.InverseTransformPoint(ray.origin + ray.direction) - lo;
			float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, c = { center.x, center.y, center.z }, h = { size.x / 2f, size.y / 2f, size.z / 2f };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] n = new float[3];
			int axis = -1;
			for (int k = 0; k < 3; k++)
			{
				if (MathF.Abs(d[k]) < 1e-12f)
				{
					if (MathF.Abs(o[k] - c[k]) > h[k])
					{
						return false;
					}
					continue;
				}
				float t1 = (c[k] - h[k] - o[k]) / d[k], t2 = (c[k] + h[k] - o[k]) / d[k];
				if (MathF.Min(t1, t2) > near)
				{
					near = MathF.Min(t1, t2);
					axis = k;
				}
				far = MathF.Min(far, MathF.Max(t1, t2));
			}
			if (axis < 0 || near < 0f || near > far)
			{
				return false;
			}
			// The local ray is the affine image of the world ray, so its parameter is the world distance.
			distance = near;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			normal = transform.rotation * new Vector3(n[0], n[1], n[2]);
			return true;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		// The nearest hit among enabled colliders on active objects whose layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				float d;
				Vector3 n;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Cast(ray, out d, out n) && d <= maxDistance)
				{
					maxDistance = d;
					found = true;
					hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, collider = c };
				}
			}
			return found;
		}
	}

	public class Collider2D : Behaviour { }

	public class Rigidbody2D : Component
	{
		public float gravityScale = 1f;
		public float mass = 1f;
		public Vector2 velocity;
	}

	public static class Physics2D
	{
		// No 2D physics is simulated (the host raises the trigger messages), so there is nothing to ignore.
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore) { }
	}
}
