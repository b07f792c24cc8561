using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Mesh decals: ObtariaTesting turns a left click on a mesh into a decal cut by CDecalMeshCutter.
	public class Decal3DTests : GameTest
	{
		private static readonly Vector3 WallPos = new Vector3(1f, 0.5f, 2f);
		private ObtariaTesting driver;
		private Material mat = new Material(null);

		// A 6x6 wall of unit cells (local -3..3 in x and y, facing -z) with a mesh collider, a camera
		// looking along +z from (2, -0.75, -5), and the scene script with decal size 0.75.
		public Decal3DTests()
		{
			Surface("Wall", WallPos, Quaternion.identity, Face(6, 0f, Quaternion.identity));
			Camera cam = Create<Camera>("Main Camera");
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(2f, -0.75f, -5f);
			driver = Create<ObtariaTesting>();
			driver.m = mat;
			driver.size = 0.75f;
			Host.Step(0.02f);
		}

		// An n x n grid of unit cells centred on the local z axis at depth z, facing -z, turned by q (kept whole).
		private static (Vector3[], int[]) Face(int n, float z, Quaternion q)
		{
			Vector3[] v = Enumerable.Range(0, (n + 1) * (n + 1)).Select(i => q * new Vector3(i % (n + 1) - n / 2, i / (n + 1) - n / 2, z)).Select(p => new Vector3(MathF.Round(p.x), MathF.Round(p.y), MathF.Round(p.z))).ToArray();
			int[] tri = Enumerable.Range(0, n * n).SelectMany(c => { int a = c / n * (n + 1) + c % n; return new[] { a, a + n + 2, a + 1, a + n + 2, a, a + n + 1 }; }).ToArray();
			return (v, tri);
		}

		private static void Surface(string name, Vector3 pos, Quaternion rot, params (Vector3[] v, int[] tri)[] faces)
		{
			GameObject go = new GameObject(name);
			go.transform.position = pos;
			go.transform.rotation = rot;
			int[] first = faces.Select((f, i) => faces.Take(i).Sum(p => p.v.Length)).ToArray();
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = faces.SelectMany(f => f.v).ToArray(), triangles = faces.SelectMany((f, i) => f.tri.Select(t => t + first[i])).ToArray() };
			go.AddComponent<MeshRenderer>();
			go.AddComponent<MeshCollider>();
		}

		// Clicks at the pixel whose ray runs from the camera towards the world point.
		private static void Click(Vector3 world)
		{
			Vector3 d = Quaternion.Inverse(Camera.main.transform.rotation) * (world - Camera.main.transform.position);
			float tan = MathF.Tan(30f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
			Input.mousePosition = new Vector3((d.x / d.z / tan / aspect + 1f) / 2f * Screen.width, (d.y / d.z / tan + 1f) / 2f * Screen.height, 0);
			Input.SetKey(KeyCode.Mouse0, true);
			Host.Step(0.02f);
			Host.Step(0.02f);
			Input.SetKey(KeyCode.Mouse0, false);
		}

		private static MeshRenderer[] Decals()
		{
			return UnityEngine.Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name == "Decal").ToArray();
		}

		private static float Dist(Vector3 a, Vector3 b)
		{
			Vector3 d = a - b;
			return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}

		// Each piece's area vector: half the cross product of its edges, along the way it faces.
		private static Vector3[] Pieces(Mesh mesh)
		{
			Vector3[] v = mesh.vertices;
			int[] t = mesh.triangles;
			return Enumerable.Range(0, t.Length / 3).Select(i => Vector3.Cross(v[t[3 * i + 1]] - v[t[3 * i]], v[t[3 * i + 2]] - v[t[3 * i]]) * 0.5f).ToArray();
		}

		private static void SpanOneByOne(Vector2[] uv)
		{
			Assert.Equal(0f, uv.Min(p => p.x), 4);
			Assert.Equal(1f, uv.Max(p => p.x), 4);
			Assert.Equal(0f, uv.Min(p => p.y), 4);
			Assert.Equal(1f, uv.Max(p => p.y), 4);
		}

		private static readonly Vector3 CubePos = new Vector3(0f, 0f, 10f);
		private static readonly Quaternion CubeRot = Quaternion.Euler(0f, 30f, 0f);

		// A cube of 4x4 unit cells a face (local -2..2) turned 30 degrees about y, with a mesh collider. The
		// face that the turn makes of the front face is clicked at its (x, y) by a camera 6 away, the ray
		// 10 degrees off the face's normal (turned about the face's diagonal).
		private static Mesh ClickCube(Quaternion face, float x, float y)
		{
			Surface("Cube", CubePos, CubeRot, new[] { 0f, 90f, 180f, 270f }.Select(a => Face(4, -2f, Quaternion.Euler(0f, a, 0f))).Concat(new[] { 90f, -90f }.Select(a => Face(4, -2f, Quaternion.Euler(a, 0f, 0f)))).ToArray());
			Quaternion q = CubeRot * face;
			Vector3 hit = CubePos + q * new Vector3(x, y, -2f), dir = q * Quaternion.AngleAxis(10f, new Vector3(1f, 1f, 0f)) * Vector3.forward;
			Camera.main.transform.position = hit - dir * 6f;
			Camera.main.transform.rotation = Quaternion.LookRotation(dir);
			Click(hit);
			return Assert.Single(Decals()).GetComponent<MeshFilter>().sharedMesh;
		}

		[Fact]
		public void ClickOnTheTurnedCubesFrontFaceCutsItsDecalInsideTheBox()
		{
			Mesh mesh = ClickCube(Quaternion.identity, -1.2f, 0.3f);
			Quaternion box = Quaternion.Inverse(driver.transform.rotation);
			Assert.All(mesh.vertices, p =>
			{
				Vector3 b = box * (CubePos + CubeRot * p - driver.transform.position);
				Assert.True(MathF.Max(MathF.Abs(b.x), MathF.Max(MathF.Abs(b.y), MathF.Abs(b.z))) < 0.7501f, b.ToString());
			});
			Assert.Equal(2.25f / MathF.Cos(10f * Mathf.Deg2Rad), -Pieces(mesh).Sum(n => n.z), 3);
		}

		// Top, bottom and side (+x) faces: UVs over the decal, every piece facing as the face does.
		[Theory]
		[InlineData(90f, 0f)]
		[InlineData(-90f, 0f)]
		[InlineData(0f, 270f)]
		public void DecalsOnTheCubesOtherFacesHaveUvsAndFaceOutwards(float pitch, float yaw)
		{
			Quaternion face = Quaternion.Euler(pitch, yaw, 0f);
			Mesh mesh = ClickCube(face, 0.3f, -0.4f);
			SpanOneByOne(mesh.uv);
			Assert.All(Pieces(mesh), n => Assert.True((Quaternion.Inverse(face) * n).z < 0f, n.ToString()));
		}

		[Fact]
		public void ClickOnMeshCutsDecalInsideTheBoxAtTheHit()
		{
			Vector3 hitLocal = new Vector3(-1.5f, -1.25f, 0f);
			Click(WallPos + hitLocal);

			MeshRenderer renderer = Assert.Single(Decals());
			Assert.Same(mat, renderer.material);
			Vector3 dir = driver.transform.forward, ray = WallPos + hitLocal - new Vector3(2f, -0.75f, -5f);
			Assert.True(Dist(dir, ray / Dist(ray, Vector3.zero)) < 1e-4f);
			Assert.True(Dist(driver.transform.position, WallPos + hitLocal) < 1e-4f);
			Assert.True(Dist(renderer.transform.position, WallPos - dir * 0.1f) < 1e-5f);

			// The box turns with the ray (yaw only here), so on the wall it spans size / cos(yaw) across
			// and size up and down; its bottom face runs along a row of vertices (y = -2).
			float halfX = 0.75f / MathF.Cos(MathF.Atan2(2.5f, 7f));
			Mesh mesh = renderer.GetComponent<MeshFilter>().sharedMesh;
			Vector3[] v = mesh.vertices;
			Assert.Equal(v.Length, mesh.triangles.Length);
			Assert.All(v, p => Assert.True(MathF.Abs(p.x - hitLocal.x) <= halfX + 1e-4f && MathF.Abs(p.y - hitLocal.y) <= 0.75f + 1e-4f && p.z == 0f, p.ToString()));
			Assert.All(Pieces(mesh), n => Assert.True(n.z <= 0f, "every piece faces the camera as the wall does"));
			Assert.Equal(2f * halfX * 1.5f, -Pieces(mesh).Sum(n => n.z), 3);
			Assert.Equal(v.Length, mesh.uv.Length);
			SpanOneByOne(mesh.uv);
		}

		// At 60 degrees off the wall's normal the wall leaves the box through its back and front faces,
		// so the last plane clips border pieces; the UVs still span the cut piece.
		[Fact]
		public void SlantClickCutThroughTheBoxsBackHasUvsOverTheDecal()
		{
			Vector3 hit = WallPos + new Vector3(0.4f, 0.3f, 0f), dir = Quaternion.Euler(0f, 60f, 0f) * Vector3.forward;
			Camera.main.transform.position = hit - dir * 6f;
			Camera.main.transform.rotation = Quaternion.LookRotation(dir);
			Click(hit);
			SpanOneByOne(Assert.Single(Decals()).GetComponent<MeshFilter>().sharedMesh.uv);
		}

		[Fact]
		public void ClickThatHitsNothingLeavesEverything()
		{
			Click(WallPos + new Vector3(5f, 0f, 0f));

			Assert.Empty(Decals());
			Assert.Equal(Vector3.zero, driver.transform.position);
			Assert.Equal(Vector3.forward, driver.transform.forward);
		}
	}
}
