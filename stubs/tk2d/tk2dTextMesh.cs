// Stand-in for 2D Toolkit's text: tk2dTextMesh and tk2dFontData (plug-in API).
using System.Linq;
using UnityEngine;

// A font is a data asset; a new one counts as loaded, so Resources.FindObjectsOfTypeAll finds it.
public class tk2dFontData : Object
{
	public float lineHeight;

	public tk2dFontData() { Engine.Register(this); }
}

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] private string _text = "";
	[SerializeField] private tk2dFontData _font;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;
	private Mesh mesh;
	private bool dirty;

	// Changes to the text, font or scale reach the mesh on Commit, or by themselves at the end of the frame.
	public string text
	{
		get { return _text; }
		set
		{
			_text = value;
			dirty = true;
		}
	}

	public tk2dFontData font
	{
		get { return _font; }
		set
		{
			_font = value;
			dirty = true;
		}
	}

	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			dirty = true;
		}
	}

	public Color color { get { return _color; } set { _color = value; } }

	public void Commit()
	{
		dirty = false;
		mesh = tk2dSystem.BuildQuad(this, mesh, GetEstimatedMeshBoundsForString(_text));
	}

	// The local box that the string would take, anchored at its lower left. Glyph metrics are not
	// shipped, so every character is taken as half a line height wide; without a font nothing is drawn.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		str = str ?? "";
		string[] lines = str.Split('\n');
		float lineHeight = _font != null && str.Length > 0 ? _font.lineHeight : 0f;
		float w = lines.Max(l => l.Length) * lineHeight * 0.5f * _scale.x, h = lines.Length * lineHeight * _scale.y;
		return new Bounds(new Vector3(w * 0.5f, h * 0.5f, 0f), new Vector3(w, h, 0f));
	}

	private void Awake() { Commit(); }

	private void LateUpdate()
	{
		if (dirty)
		{
			Commit();
		}
	}
}
