// Stand-in for 2D Toolkit's sprites: tk2dBaseSprite, tk2dSprite, tk2dClippedSprite, tk2dSpriteFromTexture, sprite collections and tk2dSystem (plug-in API).
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	// Local box of the sprite's geometry: centre and size, as the toolkit stores it.
	public Vector3[] boundsData = { Vector3.zero, Vector3.zero };

	public Bounds GetBounds() { return new Bounds(boundsData[0], boundsData[1]); }
}

// A sprite collection is a data asset; a new one counts as loaded, so tk2dSystem and Resources find it.
public class tk2dSpriteCollectionData : UnityEngine.Object
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public tk2dSpriteCollectionData() { Engine.Register(this); }

	// As in the toolkit, an unknown name gives 0, the first sprite.
	public int GetSpriteIdByName(string name) { return Math.Max(IndexOf(name), 0); }

	internal int IndexOf(string name) { return Array.FindIndex(spriteDefinitions, d => d.name == name); }
}

[Serializable]
public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 100f;

	public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter) { return new tk2dSpriteCollectionSize { pixelsPerMeter = pixelsPerMeter }; }
}

public class tk2dSystem : ScriptableObject
{
	// Finds a loaded asset of the type by name, else loads it from Resources.
	public static T LoadResourceByName<T>(string resourceName) where T : UnityEngine.Object
	{
		return Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(o => o.name == resourceName) ?? Resources.Load<T>(resourceName);
	}

	// Writes a quad over the local box into the object's MeshFilter (the mesh is the caller's own), so that Renderer.bounds follows it.
	internal static Mesh BuildQuad(Component owner, Mesh mesh, Bounds b)
	{
		MeshFilter filter = owner.GetComponent<MeshFilter>();
		if (filter == null)
		{
			return mesh;
		}
		mesh = mesh ?? new Mesh();
		Vector3 lo = b.center - b.extents, hi = b.max;
		mesh.vertices = new[] { lo, new Vector3(hi.x, lo.y, lo.z), new Vector3(lo.x, hi.y, lo.z), hi };
		mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		filter.sharedMesh = mesh;
		return mesh;
	}
}

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { MiddleCenter = 4 }

	[SerializeField] private tk2dSpriteCollectionData collection;
	[SerializeField] private int _spriteId;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;
	private Mesh mesh;

	public tk2dSpriteCollectionData Collection { get { return collection; } }

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return collection == null || _spriteId >= collection.spriteDefinitions.Length ? null : collection.spriteDefinitions[_spriteId]; }
	}

	public Color color { get { return _color; } set { _color = value; } }

	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			Build();
		}
	}

	public void SetSprite(int newSpriteId)
	{
		_spriteId = newSpriteId;
		Build();
	}

	public bool SetSprite(string spriteName) { return SetSprite(collection, spriteName); }

	// An unknown name keeps the shown sprite and logs an error, as the toolkit does.
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		int id = newCollection == null ? -1 : newCollection.IndexOf(spriteName);
		if (id < 0)
		{
			Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
			return false;
		}
		collection = newCollection;
		SetSprite(id);
		return true;
	}

	// The current sprite's local box, scaled.
	public Bounds GetBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		Bounds b = def == null ? new Bounds() : def.GetBounds();
		return new Bounds(Mul(b.center, _scale), Mul(b.size, _scale));
	}

	protected static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

	protected virtual Bounds MeshBounds() { return GetBounds(); }

	protected void Build() { mesh = tk2dSystem.BuildQuad(this, mesh, MeshBounds()); }

	protected virtual void Awake() { Build(); }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] private Rect _clipRect = new Rect(0f, 0f, 1f, 1f);

	// The part of the sprite that is drawn, in 0..1 of its width and height from the lower left.
	public Rect ClipRect
	{
		get { return _clipRect; }
		set
		{
			_clipRect = value;
			Build();
		}
	}

	protected override Bounds MeshBounds()
	{
		Bounds b = GetBounds();
		Vector3 lo = b.center - b.extents, size = b.size;
		Vector3 from = lo + Mul(size, new Vector3(Mathf.Clamp01(_clipRect.x), Mathf.Clamp01(_clipRect.y), 0f));
		Vector3 to = lo + Mul(size, new Vector3(Mathf.Clamp01(_clipRect.x + _clipRect.width), Mathf.Clamp01(_clipRect.y + _clipRect.height), 1f));
		return new Bounds((from + to) * 0.5f, to - from);
	}
}

public class tk2dSpriteFromTexture : MonoBehaviour
{
	[SerializeField] private Texture _texture;
	public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

	// A new texture is shown at once.
	public Texture texture
	{
		get { return _texture; }
		set
		{
			_texture = value;
			ForceBuild();
		}
	}

	public void Create(tk2dSpriteCollectionSize size, Texture texture, tk2dBaseSprite.Anchor anchor)
	{
		spriteCollectionSize = size;
		this.anchor = anchor;
		this.texture = texture;
	}

	// Makes a one-sprite collection from the texture, its size in pixels over pixels per meter and placed by the anchor, and shows it on the object's sprite.
	public void ForceBuild()
	{
		if (_texture == null)
		{
			return;
		}
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>() ?? gameObject.AddComponent<tk2dSprite>();
		Vector3 size = new Vector3(_texture.width, _texture.height, 0f) / spriteCollectionSize.pixelsPerMeter;
		int a = (int)anchor;
		Vector3 center = new Vector3((1 - a % 3) * 0.5f * size.x, (1 - a / 3) * 0.5f * size.y, 0f);
		tk2dSpriteDefinition def = new tk2dSpriteDefinition { name = _texture.name, boundsData = new[] { center, size } };
		sprite.SetSprite(new tk2dSpriteCollectionData { name = _texture.name, spriteDefinitions = new[] { def } }, def.name);
	}
}
