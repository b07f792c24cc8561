/*
 * Turns a PlaneDescription into a filled polygon mesh: a fan of triangles around a centre vertex,
 * lying in the plane normal to the chosen axis. The mesh is placed on the object's MeshFilter,
 * which is added if missing.
 */
using UnityEngine;

namespace RenteNix
{
	// Builds the plane that a PlaneDescription gives into the object's mesh.
	public static class PlaneUtil
	{
		public static Mesh Generate(PlaneDescription pd, GameObject go)
		{
			// At least three sides; for example, 4 gives five vertices and four triangles in a
			// diamond.
			int n = Mathf.Max(pd.PolygonVertices, 3);
			Vector3[] verts = new Vector3[n + 1];
			Vector2[] uv = new Vector2[n + 1];
			int[] tris = new int[n * 3];
			// With Center off, the shape is shifted by half its size so it spans 0 to Size instead
			// of -Size/2 to Size/2.
			Vector2 offset = pd.Center ? Vector2.zero : pd.Size * 0.5f;
			for (int i = 0; i <= n; i++)
			{
				// Vertex 0 is the middle; the rest go round an ellipse.
				float a = 2f * Mathf.PI * (i - 1) / n;
				Vector2 p = i == 0 ? Vector2.zero : new Vector2(Mathf.Cos(a) * pd.Size.x * 0.5f, Mathf.Sin(a) * pd.Size.y * 0.5f);
				// Maps the ellipse into 0 to 1 with its centre at 0.5. It is computed before the
				// offset is added, so the texture does not shift; a size of 0 on either axis
				// divides by zero.
				uv[i] = new Vector2(p.x / pd.Size.x + 0.5f, p.y / pd.Size.y + 0.5f);
				p += offset;
				verts[i] = pd.NormalAxis == PlaneDescription.AxisEnum.Z ? new Vector3(p.x, p.y, 0f) : pd.NormalAxis == PlaneDescription.AxisEnum.Y ? new Vector3(p.x, 0f, p.y) : new Vector3(0f, p.x, p.y);
				if (i > 0)
				{
					tris[(i - 1) * 3] = 0;
					// i % n + 1 makes the last triangle wrap back to vertex 1; the order centre,
					// next, current sets the winding.
					tris[(i - 1) * 3 + 1] = i % n + 1;
					tris[(i - 1) * 3 + 2] = i;
				}
			}
			Mesh mesh = new Mesh();
			mesh.vertices = verts;
			mesh.uv = uv;
			mesh.triangles = tris;
			MeshFilter mf = go.GetComponent<MeshFilter>() ?? go.AddComponent<MeshFilter>();
			// Each call builds and assigns a new mesh.
			mf.sharedMesh = mesh;
			return mesh;
		}
	}
}
