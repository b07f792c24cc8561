// Stand-in for UnityEngine's rendering types: Camera, Renderer, Mesh, Material, textures, GUI, Gizmos, AnimationCurve (Unity engine API).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float depth;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		// Stand-in only: how many times Render() ran.
		public int renderCount;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		// Copies the settings, the transform's pose and the layer, as Unity does.
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			depth = other.depth;
			clearFlags = other.clearFlags;
			cullingMask = other.cullingMask;
			rect = other.rect;
			targetTexture = other.targetTexture;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		// Nothing is drawn: the render is counted, on the target texture too (created on first use).
		public void Render()
		{
			renderCount++;
			if (targetTexture != null)
			{
				targetTexture.Create();
				targetTexture.renderCount++;
			}
		}

		// Perspective ray through a pixel of the camera's viewport; it starts on the near plane.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float w = targetTexture != null ? targetTexture.width : Screen.width;
			float h = targetTexture != null ? targetTexture.height : Screen.height;
			float px = rect.x * w, py = rect.y * h, pw = rect.width * w, ph = rect.height * h;
			float tan = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dir = new Vector3(((position.x - px) / pw * 2f - 1f) * tan * pw / ph, ((position.y - py) / ph * 2f - 1f) * tan, 1f);
			Quaternion rot = transform.rotation;
			return new Ray(transform.position + rot * (dir * nearClipPlane), rot * dir);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;

		// World-space box around the MeshFilter's mesh; a point at the object's position without one.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds b = mesh.bounds;
				Vector3 e = b.extents;
				Transform t = transform;
				return Mesh.Enclose(Enumerable.Range(0, 8).Select(i => t.TransformPoint(b.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z))));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Mesh : Object
	{
		private Vector3[] verts = new Vector3[0];
		private Vector2[] uvs = new Vector2[0];
		private int[][] subMeshes = { new int[0] };

		// Like Unity, the arrays are copied in and out.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }

		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }

		// Setting the triangles makes a single sub-mesh; reading gives all sub-meshes' indices.
		public int[] triangles
		{
			get { return subMeshes.SelectMany(s => s).ToArray(); }
			set { subMeshes = new[] { (int[])value.Clone() }; }
		}

		public int subMeshCount { get { return subMeshes.Length; } }

		public int[] GetIndices(int submesh) { return (int[])subMeshes[submesh].Clone(); }

		public Bounds bounds { get { return Enclose(verts); } }

		internal static Bounds Enclose(IEnumerable<Vector3> points)
		{
			if (!points.Any())
			{
				return new Bounds(Vector3.zero, Vector3.zero);
			}
			Vector3 min = new Vector3(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z));
			Vector3 max = new Vector3(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z));
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Material(Shader shader) { }
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		private bool created;
		// Stand-in only: how many camera renders went into this texture.
		public int renderCount;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public bool Create()
		{
			created = true;
			return created;
		}
	}

	public class Texture2D : Texture
	{
		private static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] crcTable;
		private Color[] pixels;
		private bool alpha;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Resize(width, height);
			alpha = format != TextureFormat.RGB24;
		}

		private void Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		// Row 0 is the bottom row, as in Unity.
		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }

		// Nothing to upload to a GPU.
		public void Apply() { }

		// A real 8-bit PNG (RGB for RGB24, else RGBA), rows top first, filter 0.
		public byte[] EncodeToPNG()
		{
			int ch = alpha ? 4 : 3, k = 0;
			byte[] raw = new byte[(width * ch + 1) * height];
			for (int y = height - 1; y >= 0; y--)
			{
				raw[k++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					foreach (float v in alpha ? new[] { c.r, c.g, c.b, c.a } : new[] { c.r, c.g, c.b })
					{
						raw[k++] = (byte)MathF.Round(Mathf.Clamp01(v) * 255f);
					}
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
			{
				zs.Write(raw, 0, raw.Length);
			}
			byte[] header = new byte[13];
			PutInt(header, 0, width);
			PutInt(header, 4, height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			MemoryStream png = new MemoryStream();
			png.Write(signature, 0, 8);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Reads a PNG: the size always, the pixels for non-interlaced 8-bit RGB/RGBA. Other data fails.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 33 || !data.Take(8).SequenceEqual(signature))
			{
				return false;
			}
			int w = GetInt(data, 16), h = GetInt(data, 20), type = data[25];
			MemoryStream idat = new MemoryStream();
			for (int p = 8; p + 8 <= data.Length; p += 12 + GetInt(data, p))
			{
				if (data[p + 4] == 'I' && data[p + 5] == 'D' && data[p + 6] == 'A' && data[p + 7] == 'T')
				{
					idat.Write(data, p + 8, GetInt(data, p));
				}
			}
			Resize(w, h);
			alpha = type == 6 || type == 4;
			int ch = type == 6 ? 4 : type == 2 ? 3 : 0;
			if (ch == 0 || data[24] != 8 || data[28] != 0)
			{
				return true;
			}
			idat.Position = 0;
			MemoryStream rawStream = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress))
			{
				zs.CopyTo(rawStream);
			}
			byte[] raw = rawStream.ToArray();
			int stride = w * ch, s = 0;
			byte[] img = new byte[stride * h];
			for (int y = 0; y < h; y++)
			{
				int filter = raw[s++], row = y * stride;
				for (int i = 0; i < stride; i++)
				{
					int a = i >= ch ? img[row + i - ch] : 0, b = y > 0 ? img[row - stride + i] : 0;
					int c = i >= ch && y > 0 ? img[row - stride + i - ch] : 0, pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
					int pred = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
					img[row + i] = (byte)(raw[s++] + pred);
				}
				for (int x = 0; x < w; x++)
				{
					int o = row + x * ch;
					pixels[(h - 1 - y) * w + x] = new Color(img[o] / 255f, img[o + 1] / 255f, img[o + 2] / 255f, ch == 4 ? img[o + 3] / 255f : 1f);
				}
			}
			return true;
		}

		private static int GetInt(byte[] d, int p) { return d[p] << 24 | d[p + 1] << 16 | d[p + 2] << 8 | d[p + 3]; }

		private static void PutInt(byte[] d, int p, int v)
		{
			for (int i = 0; i < 4; i++)
			{
				d[p + i] = (byte)(v >> (24 - 8 * i));
			}
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] buf = new byte[data.Length + 8];
			PutInt(buf, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				buf[4 + i] = (byte)type[i];
			}
			data.CopyTo(buf, 8);
			s.Write(buf, 0, buf.Length);
			// CRC-32 of type and data.
			if (crcTable == null)
			{
				crcTable = Enumerable.Range(0, 256).Select(n => Enumerable.Range(0, 8).Aggregate((uint)n, (c, _) => (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1)).ToArray();
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < buf.Length; i++)
			{
				crc = crcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
			}
			byte[] tail = new byte[4];
			PutInt(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		// Stand-in only: the colour that the last DrawTexture call was tinted with.
		public static Color lastDrawColor;

		public static void DrawTexture(Rect position, Texture image)
		{
			lastDrawColor = color;
		}

		// Unity starts every OnGUI call with fresh GUI state; the loop calls this before each one.
		internal static void ResetState()
		{
			color = Color.white;
			depth = 0;
		}
	}

	// Editor drawing: nothing is drawn; the spheres of the last Host.DrawGizmos pass are kept for the host to read.
	public static class Gizmos
	{
		public static Color color;
		// Stand-in only: each sphere drawn, with the colour it was drawn in.
		public static readonly List<(Vector3 center, float radius, Color color)> drawnSpheres = new List<(Vector3, float, Color)>();

		public static void DrawSphere(Vector3 center, float radius) { drawnSpheres.Add((center, radius, color)); }
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		private readonly Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

		// Cubic Hermite between the neighbouring keys, using their tangents; clamped outside the keys.
		public float Evaluate(float time)
		{
			int n = keys.Length;
			if (n == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			if (time >= keys[n - 1].time)
			{
				return keys[n - 1].value;
			}
			int i = 1;
			while (keys[i].time < time)
			{
				i++;
			}
			Keyframe a = keys[i - 1], b = keys[i];
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
			{
				return a.value;
			}
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (3f * t2 - 2f * t3) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
