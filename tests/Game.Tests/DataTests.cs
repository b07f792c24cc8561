/*
 * Tests for translated labels and text lookup, online settings kept in player prefs, text
 * encryption, binary list round trips, a value tuple and a sequence exception. The tests drive the
 * singletons and static helpers directly. Label builds a UI Text whose CTextTranslation key is set
 * while the object is inactive, and every language switch goes through
 * CTranslation.Instance.SetLanguage. Tests that change shared state (the system language, the
 * current culture, a resource file) restore it in finally blocks so that later tests start clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MoreLinq;
using SolvoTix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class DataTests : GameTest
	{
		/// <summary>
		/// Both crypt calls take this same key and IV pair; decryption needs the pair used to
		/// encrypt.
		/// </summary>
		private const string Key = "0123456789abcdef", Iv = "fedcba9876543210";

		[Serializable]
		private class AdsSettings
		{
			/// <summary>
			/// The field name matches the JSON key, so Settings&lt;AdsSettings&gt;() can fill it.
			/// The saved JSON holds the value as a string, so the field is a string.
			/// </summary>
			public string adsEvery;
		}

		// A label as a scene holds it: a Text with a CTextTranslation whose key is set before it wakes.
		private static Text Label(string key)
		{
			GameObject go = new GameObject(key);
			// The object stays inactive until the key is set, so the translation component has the
			// key when it wakes. The "-" text shows whether anything was written.
			go.SetActive(false);
			Text text = go.AddComponent<Text>();
			text.text = "-";
			go.AddComponent<CTextTranslation>().key = key;
			go.SetActive(true);
			return text;
		}

		[Fact]
		public void A_label_follows_the_language_and_missing_texts_come_in_English()
		{
			Text label = Label("Base.Claim");
			// One frame lets the label fill in its first text.
			Host.Step(0.02f);
			Assert.Equal("Claim", label.text);

			CTranslation.Instance.SetLanguage("cs");
			// A live label must update at once on a language switch, without a frame step.
			Assert.Equal("Vyzvednout", label.text);
			Assert.Equal("Svět", CTranslation.Instance.GetText("Base.World"));
			// Base.More has no Czech text, so English comes back instead.
			Assert.Equal("More", CTranslation.Instance.GetText("Base.More"));
		}

		[Fact]
		public void The_system_language_is_the_default_and_an_unknown_one_serves_English()
		{
			Application.systemLanguage = SystemLanguage.Slovak;
			try
			{
				CTranslation translation = CTranslation.Instance;
				// Passing null falls back to the system language set above. The argument 5 must
				// appear in the formatted text.
				translation.SetLanguage(null);
				Assert.Equal("Šance na diamanty 5 %", translation.GetText("Window.Chance", 5));
				// A key found in no language gives null, not the key itself.
				Assert.Null(translation.GetText("No.Such", 5));

				translation.SetLanguage("de");
				// For German, Base.World is expected to come back in English.
				Assert.Equal("World", translation.GetText("Base.World"));
			}
			finally
			{
				// Restored so later tests see English.
				Application.systemLanguage = SystemLanguage.English;
			}
		}

		[Fact]
		public void A_disabled_label_catches_up_when_enabled_and_an_unknown_key_leaves_it_alone()
		{
			Text label = Label("Base.World");
			Text unknown = Label("No.Such");
			// Disabled while the language changes, the label keeps its old text until it is
			// enabled again.
			label.gameObject.SetActive(false);
			CTranslation.Instance.SetLanguage("cs");
			Assert.Equal("World", label.text);

			label.gameObject.SetActive(true);
			Assert.Equal("Svět", label.text);
			// An unknown key leaves the "-" written by Label untouched.
			Assert.Equal("-", unknown.text);
		}

		[Fact]
		public void A_key_on_two_lines_keeps_its_later_text_and_the_lines_after_it_load()
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Localizations", "twice.txt");
			// Three lines, with Base.World on two of them. The later text must win, and the line
			// after must still load.
			File.WriteAllText(file, "\"Base.World\":\"\":\"Earth\"\n\"Base.World\":\"\":\"World\"\n\"Base.More\":\"\":\"More\"\n");
			try
			{
				CTranslationData data = new CTranslationData("twice");
				Assert.Equal("World", data.GetText("Base.World"));
				Assert.Equal("More", data.GetText("Base.More"));
			}
			finally
			{
				// The extra file is deleted in finally so it never stays among the resources other
				// tests read.
				File.Delete(file);
			}
		}

		[Fact]
		public void Online_settings_answer_typed_and_a_new_instance_reads_them_back()
		{
			// Saving, destroying the instance and stepping one frame for Destroy to take effect
			// makes the next Instance a new object, which must read the settings back from
			// storage.
			COnlineSettings.Instance.SaveSettings("{\"adsEvery\":\"3\",\"ratio\":\"0.5\",\"vip\":\"true\"}");
			Object.Destroy(COnlineSettings.Instance.gameObject);
			Host.Step(0.02f);

			COnlineSettings settings = COnlineSettings.Instance;
			Assert.True(settings.IntSetting("adsEvery", out int every));
			Assert.Equal(3, every);
			Assert.True(settings.FloatSetting("ratio", out float ratio));
			Assert.Equal(0.5f, ratio);
			Assert.True(settings.BoolSetting("vip", out bool vip) && vip);
			// Settings<T> fills the whole object from the saved JSON, so adsEvery comes back as
			// the string "3".
			Assert.Equal("3", settings.Settings<AdsSettings>().adsEvery);
			Assert.False(settings.StringSetting("missing", out string _));
		}

		[Fact]
		public void Online_settings_read_json_numbers_and_booleans_and_a_point_on_a_comma_culture()
		{
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			// The cs-CZ culture uses a comma as its decimal separator, so the later 1.25 check
			// shows that the point form still parses.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("cs-CZ");
			try
			{
				COnlineSettings settings = COnlineSettings.Instance;
				settings.SaveSettings("{\"adsEvery\":3,\"ratio\":0.5,\"vip\":true,\"bonus\":\"1.25\"}");
				Assert.True(settings.IntSetting("adsEvery", out int every));
				Assert.Equal(3, every);
				Assert.True(settings.FloatSetting("ratio", out float ratio));
				Assert.Equal(0.5f, ratio);
				Assert.True(settings.BoolSetting("vip", out bool vip) && vip);
				Assert.True(settings.FloatSetting("bonus", out float bonus));
				Assert.Equal(1.25f, bonus);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void Online_settings_that_are_no_object_or_null_answer_nothing()
		{
			COnlineSettings settings = COnlineSettings.Instance;
			// "often" is not a number, so IntSetting reports failure rather than giving 0.
			settings.SaveSettings("{\"adsEvery\":\"often\"}");
			Assert.False(settings.IntSetting("adsEvery", out int _));

			// A JSON array is not an object, so no key can be found in it.
			settings.SaveSettings("[1]");
			Assert.False(settings.StringSetting("adsEvery", out string _));

			settings.SaveSettings("{\"adsEvery\":\"3\"}");
			// Saving null clears the earlier settings: lookups fail, Settings<T> is null and the
			// stored string becomes empty. The default "?" shows the key is still present.
			settings.SaveSettings(null);
			Assert.False(settings.IntSetting("adsEvery", out int _));
			Assert.Null(settings.Settings<AdsSettings>());
			Assert.Equal("", PlayerPrefs.GetString("onlineSettingsJson", "?"));
		}

		[Fact]
		public void Crypted_text_decrypts_with_the_same_key()
		{
			string crypted = CCrypt.GetCrypted("Výhra 1000 mincí", Key, Iv);
			// The digits of the plain text must not show in the cipher text.
			Assert.DoesNotContain("1000", crypted);
			Assert.Equal("Výhra 1000 mincí", CCrypt.GetDecrypted(crypted, Key, Iv));
		}

		[Fact]
		public void Bad_crypted_text_gives_null_and_an_error()
		{
			// Input that is not base64 decrypts to null and logs an error instead of throwing.
			Assert.Null(CCrypt.GetDecrypted("not base64!", Key, Iv));
			Assert.Contains(Logs, l => l.StartsWith("Error: CCrypt.GetDecrypted ERROR"));
		}

		[Fact]
		public void A_written_list_reads_back_the_same()
		{
			List<CBinarySerializer.CEnemySerializer> enemies = new List<CBinarySerializer.CEnemySerializer>
			{
				new CBinarySerializer.CEnemySerializer { x = 1, v = new CBinarySerializer.SVector3(1, 2, 3) },
				new CBinarySerializer.CEnemySerializer { x = -7, v = new CBinarySerializer.SVector3(-0.5f, 0, 9) },
			};
			// WriteToStream's result goes straight into ReadFromStream, so the two must agree on
			// the format and on the order of the list.
			List<CBinarySerializer.CEnemySerializer> read = CBinarySerializer.ReadFromStream<CBinarySerializer.CEnemySerializer>(CBinarySerializer.WriteToStream(enemies));
			Assert.Equal(new[] { 1, -7 }, read.ConvertAll(e => e.x));
			Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(-0.5f, 0, 9) }, read.ConvertAll(e => e.v.Vector3));

			// A negative number and int.MaxValue check that the ends of the range survive the
			// round trip.
			List<int> ints = new List<int> { 5, -2, int.MaxValue };
			Assert.Equal(ints, CBinarySerializer.ReadFromStream(CBinarySerializer.WriteToStream(ints)));
		}

		[Fact]
		public void Tuples_compare_by_value_and_unpack()
		{
			SolvoTix.Tuple<int, string, string> a = new SolvoTix.Tuple<int, string, string>(1, "a", null);
			SolvoTix.Tuple<int, string, string> b = new SolvoTix.Tuple<int, string, string>(1, "a", null);
			// Tuples with equal items, a null included, must be equal by == and by Equals(object)
			// and must give equal hash codes.
			Assert.True(a == b && a.Equals((object)b));
			Assert.Equal(a.GetHashCode(), b.GetHashCode());
			string unpacked = null;
			// Unpack passes the items to the delegate in order; the null third item becomes "_"
			// here.
			a.Unpack((x, y, z) => unpacked = x + y + (z ?? "_"));
			Assert.Equal("1a_", unpacked);
		}

		[Fact]
		public void Tuples_differ_on_any_item_or_null()
		{
			SolvoTix.Tuple<int, string, string> a = new SolvoTix.Tuple<int, string, string>(1, "a", null);
			SolvoTix.Tuple<int, string, string> noItem = new SolvoTix.Tuple<int, string, string>(1, null, null);
			// Compared both ways round, so a null item on either side of == is handled.
			Assert.False(a == noItem || noItem == a || a.Equals(noItem));
			Assert.True(a != new SolvoTix.Tuple<int, string, string>(2, "a", null));
			// A real tuple is never equal to null, through Equals or through ==.
			Assert.False(a.Equals(null) || a == null);
		}

		[Fact]
		public void A_sequence_exception_without_a_message_says_error_in_sequence()
		{
			Exception inner = new InvalidOperationException();
			Assert.Equal("Error in sequence.", new SequenceException().Message);
			// An empty message counts as none and also gets the default text.
			Assert.Equal("Error in sequence.", new SequenceException("").Message);
			SequenceException e = new SequenceException("Too short", inner);
			Assert.Equal("Too short", e.Message);
			Assert.Same(inner, e.InnerException);
		}
	}
}
