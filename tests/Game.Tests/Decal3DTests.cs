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
			Vector3[] v = new Vector3[49];
			for (int i = 0; i < 49; i++)
			{
				v[i] = new Vector3(i % 7 - 3, i / 7 - 3, 0);
			}
			int[] tri = Enumerable.Range(0, 36).SelectMany(c => { int a = c / 6 * 7 + c % 6; return new[] { a, a + 8, a + 1, a + 8, a, a + 7 }; }).ToArray();
			GameObject wall = new GameObject("Wall");
			wall.transform.position = WallPos;
			wall.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = v, triangles = tri };
			wall.AddComponent<MeshRenderer>();
			wall.AddComponent<MeshCollider>();
			Camera cam = Create<Camera>("Main Camera");
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(2f, -0.75f, -5f);
			driver = Create<ObtariaTesting>();
			driver.m = mat;
			driver.size = 0.75f;
			Host.Step(0.02f);
		}

		// Clicks at the pixel whose ray runs from the camera towards the world point.
		private static void Click(Vector3 world)
		{
			Vector3 d = world - new Vector3(2f, -0.75f, -5f);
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
			int[] t = mesh.triangles;
			Assert.Equal(v.Length, t.Length);
			Assert.All(v, p => Assert.True(MathF.Abs(p.x - hitLocal.x) <= halfX + 1e-4f && MathF.Abs(p.y - hitLocal.y) <= 0.75f + 1e-4f && p.z == 0f, p.ToString()));
			float area = 0f;
			for (int i = 0; i < t.Length; i += 3)
			{
				Vector3 n = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
				Assert.True(n.z <= 0f, "every piece faces the camera as the wall does");
				area -= n.z / 2f;
			}
			Assert.Equal(2f * halfX * 1.5f, area, 3);
			Vector2[] uv = mesh.uv;
			Assert.Equal(v.Length, uv.Length);
			Assert.Equal(0f, uv.Min(p => p.x), 4);
			Assert.Equal(1f, uv.Max(p => p.x), 4);
			Assert.Equal(0f, uv.Min(p => p.y), 4);
			Assert.Equal(1f, uv.Max(p => p.y), 4);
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
