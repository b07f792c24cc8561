using System.Xml.Linq;
using SolvoTix;
using UnityEngine;

namespace Libs
{
	// The game's extension methods.
	public static class Exts
	{
		#region XElement

		public static int IntAttribute(this XElement node, string name, int def)
		{
			int value;
			XAttribute a = node.Attribute(name);
			return a != null && int.TryParse(a.Value, out value) ? value : def;
		}

		public static bool BoolAttribute(this XElement node, string name, bool def)
		{
			XAttribute a = node.Attribute(name);
			if (a == null)
			{
				return def;
			}
			return a.Value == "1" || a.Value.ToLowerInvariant() == "true";
		}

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

		public static void SetLocalPositionX(this GameObject go, float x)
		{
			Vector3 p = go.transform.localPosition;
			p.x = x;
			go.transform.localPosition = p;
		}

		#endregion

		#region tk2d

		// Sets the text mesh's scale from its default scale as the translation's show modifier asks:
		// scale by value percent, or shrink the text to value units wide.
		public static void RefreshByTranslationShowModifier(this tk2dTextMesh textMesh, CTranslation.ShowModifier modifier, Vector3 defaultScale)
		{
			float factor = 1f;
			if (modifier.modifier == CTranslation.TextShowModifier.scale)
			{
				factor = modifier.value / 100f;
			}
			else if (modifier.modifier == CTranslation.TextShowModifier.scaleToWidth && textMesh.font != null && !string.IsNullOrEmpty(textMesh.text))
			{
				// A character is about half a line high wide.
				float width = textMesh.text.Length * textMesh.font.lineHeight * 0.5f * defaultScale.x;
				factor = Mathf.Min(1f, modifier.value / width);
			}
			textMesh.scale = defaultScale * factor;
		}

		#endregion

		#region Map and bonus games
		public static void Activate(this Component c)
		{
			c.gameObject.SetActive(true);
		}

		public static void Deactivate(this Component c)
		{
			c.gameObject.SetActive(false);
		}

		public static void SetActive(this Component c, bool active)
		{
			c.gameObject.SetActive(active);
		}

		public static void SetParent(this GameObject go, GameObject parent)
		{
			go.transform.parent = parent.transform;
		}

		public static void SetParent(this Component c, GameObject parent)
		{
			c.transform.parent = parent.transform;
		}

		public static void SetLocalPositionY(this GameObject go, float y)
		{
			Vector3 p = go.transform.localPosition;
			p.y = y;
			go.transform.localPosition = p;
		}

		public static void SetLocalPositionZ(this GameObject go, float z)
		{
			Vector3 p = go.transform.localPosition;
			p.z = z;
			go.transform.localPosition = p;
		}

		public static tk2dSprite Get2dSprite(this GameObject go)
		{
			return go.GetComponent<tk2dSprite>();
		}

		public static tk2dSprite Get2dSprite(this Component c)
		{
			return c.GetComponent<tk2dSprite>();
		}

		public static void SetAlpha(this tk2dBaseSprite sprite, float a)
		{
			Color c = sprite.color;
			c.a = a;
			sprite.color = c;
		}

		public static void SetAlpha(this tk2dTextMesh text, float a)
		{
			Color c = text.color;
			c.a = a;
			text.color = c;
		}

		// 0-255 RGB and an alpha of 0-1.
		public static void SetColor(tk2dTextMesh text, int r, int g, int b, float a)
		{
			text.color = new Color(r / 255f, g / 255f, b / 255f, a);
		}

		public static void AnimateAlpha(this tk2dBaseSprite sprite, float from, float to, float time, System.Action onEnd = null)
		{
			LeanTween.value(sprite.gameObject, sprite.SetAlpha, from, to, time).setOnComplete(onEnd);
		}

		// Plays the named clip unless the source is muted.
		public static void PlayWithVolumeCheck(this AudioSource source, string clipName)
		{
			if (source.volume > 0f)
			{
				source.clip = CSingleton<RenteNix.SoundManager>.Instance.GetClip(clipName);
				source.Play();
			}
		}

		public static void ClearItems<T>(this System.Collections.Generic.List<T> list)
		{
			list.Clear();
		}

		public static int RandomIndex<T>(this System.Collections.Generic.List<T> list)
		{
			return Random.Range(0, list.Count);
		}

		public static T RandomItemAndRemove<T>(this System.Collections.Generic.List<T> list)
		{
			int i = list.RandomIndex();
			T item = list[i];
			list.RemoveAt(i);
			return item;
		}
		#endregion
	}
}
