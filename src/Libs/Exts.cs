/*
 * Extension helpers used across the game: XML readers that fall back to a default when an
 * attribute, child or number is missing or bad; shortcuts for activating objects and moving them
 * along one local axis; tk2d helpers for colour, alpha, offset and size; and list helpers for
 * random picks. None of them keeps state, and each reads or writes only the object it is called
 * on.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using SolvoTix;
using UnityEngine;

namespace Libs
{
	// The game's extension methods.
	public static class Exts
	{
		#region XElement

		/// <summary>
		/// Gives def when the attribute is missing or is not a whole number, so "12.5" gives def;
		/// this parse uses the current culture, unlike IntValue.
		/// </summary>
		public static int IntAttribute(this XElement node, string name, int def)
		{
			int value;
			XAttribute a = node.Attribute(name);
			return a != null && int.TryParse(a.Value, out value) ? value : def;
		}

		/// <summary>
		/// Only "1" or "true" in any case count as true; any other present value, such as "yes" or
		/// "0", gives false rather than def.
		/// </summary>
		public static bool BoolAttribute(this XElement node, string name, bool def)
		{
			XAttribute a = node.Attribute(name);
			if (a == null)
			{
				return def;
			}
			return a.Value == "1" || a.Value.ToLowerInvariant() == "true";
		}

		/// <summary>
		/// Parsed with the invariant culture, so "1.5" reads as 1.5 whatever the device language; a
		/// bad number gives def.
		/// </summary>
		public static float FloatAttribute(this XElement node, string name, float def)
		{
			float value;
			XAttribute a = node.Attribute(name);
			return a != null && float.TryParse(a.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : def;
		}

		public static string StringAttribute(this XElement node, string name, string def)
		{
			XAttribute a = node.Attribute(name);
			return a != null ? a.Value : def;
		}

		/// <summary>
		/// Reads the element's whole text with the invariant culture; "12.0" or an empty element
		/// gives def. The node must not be null.
		/// </summary>
		public static int IntValue(this XElement node, int def = 0)
		{
			int value;
			return int.TryParse(node.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
		}

		public static double DoubleValue(this XElement node, double def)
		{
			double value;
			return double.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : def;
		}

		/// <summary>
		/// Parses as double and narrows, so a value beyond float range becomes infinity.
		/// </summary>
		public static float FloatValue(this XElement node, float def)
		{
			return (float)node.DoubleValue(def);
		}

		// The element's text; def when there is no element.
		public static string StringValue(this XElement node, string def = "")
		{
			// Unlike the other element readers, this one accepts a null node.
			return node != null ? node.Value : def;
		}

		/// <summary>
		/// Gives null for a missing attribute, so callers can tell missing from empty.
		/// </summary>
		public static string StringAttribute(this XElement node, string name)
		{
			return node.StringAttribute(name, null);
		}

		public static int IntAttribute(this XElement node, string name)
		{
			return node.IntAttribute(name, 0);
		}

		/// <summary>
		/// Uses the first child with that name; a child that is there but empty gives an empty
		/// string, not def.
		/// </summary>
		public static string ChildStringValue(this XElement node, string name, string def = "")
		{
			XElement c = node.Element(name);
			return c != null ? c.Value : def;
		}

		/// <summary>
		/// A missing child and a child that is not a number both give def.
		/// </summary>
		public static int ChildIntValue(this XElement node, string name, int def = 0)
		{
			XElement c = node.Element(name);
			return c != null ? c.IntValue(def) : def;
		}

		/// <summary>
		/// Parses with the current culture, unlike IntValue.
		/// </summary>
		public static long ChildLongValue(this XElement node, string name, long def = 0)
		{
			long value;
			XElement c = node.Element(name);
			return c != null && long.TryParse(c.Value, out value) ? value : def;
		}

		#endregion

		#region GameObject

		public static void Activate(this GameObject go)
		{
			go.SetActive(true);
		}

		public static void Deactivate(this GameObject go)
		{
			go.SetActive(false);
		}

		public static void Activate(this Component c)
		{
			c.gameObject.SetActive(true);
		}

		public static void Deactivate(this Component c)
		{
			c.gameObject.SetActive(false);
		}

		public static void SetActive(this Component c, bool value)
		{
			c.gameObject.SetActive(value);
		}

		/// <summary>
		/// Copies the position out, changes one axis and writes it back, because Vector3 is a
		/// struct and a field of transform.localPosition cannot be set in place; the X and Z
		/// versions work the same way.
		/// </summary>
		public static void SetLocalPositionY(this GameObject go, float y)
		{
			Vector3 p = go.transform.localPosition;
			p.y = y;
			go.transform.localPosition = p;
		}

		public static void SetLocalPositionX(this GameObject go, float x)
		{
			Vector3 p = go.transform.localPosition;
			p.x = x;
			go.transform.localPosition = p;
		}

		public static void SetLocalPositionZ(this GameObject go, float z)
		{
			Vector3 p = go.transform.localPosition;
			p.z = z;
			go.transform.localPosition = p;
		}

		/// <summary>
		/// Setting transform.parent keeps the world position, so the local position changes to
		/// match the new parent.
		/// </summary>
		public static void SetParent(this GameObject go, GameObject parent)
		{
			go.transform.parent = parent.transform;
		}

		public static tk2dSprite Get2dSprite(this GameObject go)
		{
			// Gives null when the object has no tk2dSprite.
			return go.GetComponent<tk2dSprite>();
		}

		public static tk2dSprite Get2dSprite(this Component c)
		{
			return c.GetComponent<tk2dSprite>();
		}

		// Empties the list; the listed objects are left alone (callers destroy their clones themselves).
		public static void ClearItems<T>(this List<T> list)
		{
			list.Clear();
		}

		// Plays unless the sound is muted.
		public static void PlayWithVolumeCheck(this AudioSource source, string name)
		{
			if (source.volume > 0f)
				source.Play();
		}

		#endregion

		#region Other

		// An object named as offline shows its row as not available.
		public static bool IsOffline(this string name)
		{
			// Case-sensitive match anywhere in the name, so "bonus_offline_2" counts but "Offline"
			// does not.
			return name.Contains("offline");
		}

		#endregion

		#region tk2d

		public static void SetOffsetX(this tk2dCameraAnchor anchor, float x)
		{
			// AnchorOffsetPixels is a struct property, so a new vector is built with the other
			// axis kept.
			anchor.AnchorOffsetPixels = new Vector2(x, anchor.AnchorOffsetPixels.y);
		}

		public static void SetOffsetY(this tk2dCameraAnchor anchor, float y)
		{
			anchor.AnchorOffsetPixels = new Vector2(anchor.AnchorOffsetPixels.x, y);
		}

		public static Vector2 GetSpriteSize(this tk2dBaseSprite sprite)
		{
			// The bounds' Vector3 size becomes a Vector2, dropping depth.
			return sprite.GetBounds().size;
		}

		public static void SetColor(this tk2dTextMesh textMesh, Color color)
		{
			textMesh.color = color;
		}

		// Sets the colour from 0-255 channels.
		public static void SetColor(this tk2dTextMesh textMesh, byte r, byte g, byte b, float a = 1f)
		{
			// For example 255, 128, 0 gives red 1, green about 0.502 and blue 0.
			textMesh.color = new Color(r / 255f, g / 255f, b / 255f, a);
		}

		// Shrinks the text to at most width units wide (and height units high), never growing it.
		public static void ScaleToSize(this tk2dTextMesh textMesh, float width, float height = float.MaxValue)
		{
			Bounds b = textMesh.GetEstimatedMeshBoundsForString(textMesh.text);
			// The 0.001 floor avoids dividing by zero for empty text. Example: width 2 and bounds
			// 4 by 1 give 0.5 across and a huge height factor, so the factor is 0.5 and the
			// current scale halves; text already within size gives 1.
			float factor = Mathf.Min(1f, Mathf.Min(width / Mathf.Max(b.size.x, 0.001f), height / Mathf.Max(b.size.y, 0.001f)));
			textMesh.scale = textMesh.scale * factor;
		}

		// Sets the text mesh's scale from its default scale as the translation's show modifier asks:
		// scale by value percent, or shrink the text to value units wide.
		public static void RefreshByTranslationShowModifier(this tk2dTextMesh textMesh, CTranslation.ShowModifier modifier, Vector3 defaultScale)
		{
			float factor = 1f;
			if (modifier.modifier == CTranslation.TextShowModifier.scale)
			{
				// A value of 80 gives 0.8 of the default scale.
				factor = modifier.value / 100f;
			}
			else if (modifier.modifier == CTranslation.TextShowModifier.scaleToWidth && textMesh.font != null && !string.IsNullOrEmpty(textMesh.text))
			{
				// A character is about half a line high wide.
				float width = textMesh.text.Length * textMesh.font.lineHeight * 0.5f * defaultScale.x;
				// Example: 10 characters, line height 0.2 and default x scale 1 estimate a width
				// of 1; a value of 0.5 gives 0.5, a value of 2 gives 1. With no font or empty
				// text, the factor stays 1.
				factor = Mathf.Min(1f, modifier.value / width);
			}
			// Every mode, including the ones not handled above, ends here, so the default scale is
			// restored before the factor is applied.
			textMesh.scale = defaultScale * factor;
		}

		#endregion

		#region Map and bonus games

		public static void SetParent(this Component c, GameObject parent)
		{
			c.transform.parent = parent.transform;
		}

		public static void SetAlpha(this tk2dBaseSprite sprite, float a)
		{
			Color c = sprite.color;
			c.a = a;
			sprite.color = c;
		}

		public static void AnimateAlpha(this tk2dBaseSprite sprite, float from, float to, float time, System.Action onEnd = null)
		{
			// Each tween step calls SetAlpha, which keeps the sprite's red, green and blue.
			LeanTween.value(sprite.gameObject, sprite.SetAlpha, from, to, time).setOnComplete(onEnd);
		}

		public static int RandomIndex<T>(this System.Collections.Generic.List<T> list)
		{
			// Unity's int Random.Range leaves out the upper bound, so this gives 0 to Count-1; an
			// empty list gives 0.
			return Random.Range(0, list.Count);
		}

		public static T RandomItemAndRemove<T>(this System.Collections.Generic.List<T> list)
		{
			// On an empty list the index is 0, and list[0] throws.
			int i = list.RandomIndex();
			T item = list[i];
			list.RemoveAt(i);
			return item;
		}
		#endregion
	}
}
