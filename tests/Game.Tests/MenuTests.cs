/*
 * Drives the menu manager and its menus, pop-ups and confirm dialog, plus the tooltip queue,
 * option switch, tab selector and scene fade, and checks states, active flags, texts and callback
 * order. Each UI piece is built inactive by Add, so its serialized fields are in place before it
 * wakes. The manager's inspector arrays are then wired by Scene before Init is called. Host.Run
 * steps the game forward by a count, so each timing assertion depends on how many steps an
 * animation or fade takes. Logs gathers logged lines for the error-path checks.
 */
using System;
using System.Linq;
using System.Reflection;
using SolvoTix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = SolvoTix.CMenuBase.EMenuState;

namespace Game.Tests
{
	// Menus, pop-ups, dialog, tooltips, option selector, tabs and the scene fade.
	public class MenuTests : GameTest
	{
		public class Manager : CMenuManager { public override int GetBaseMenuId() { return 0; } }
		/// <summary>
		/// The "menu" + id string is what the analytics callback records, which gives "menu1 menu2"
		/// in the first test's event string.
		/// </summary>
		public class Menu : CMenuBase { public int id; public override int GetMenuId() { return id; } public override string GetMenuString() { return "menu" + id; } }
		public class Popup : CMenuPopup { public int id; public override int GetMenuId() { return id; } public override string GetMenuString() { return "popup" + id; } }
		/// <summary>
		/// Fixed at id 5, the id that the dialog tests pass to OpenMenu.
		/// </summary>
		public class Dialog : CMenuConfirmDialog { public override int GetMenuId() { return 5; } public override string GetMenuString() { return "dialog"; } }
		/// <summary>
		/// Counts refresh calls, so the option selector test can check that each button click
		/// refreshes exactly once.
		/// </summary>
		public class Switch : CSwitchButtonBase { public int refreshed; protected override void RefreshComponent() { refreshed++; } }


		// Adds T to a new UI object under parent, sets its serialized fields (name, value, ...) before it wakes.
		private static T Add<T>(Component parent, params object[] fields) where T : Component
		{
			// The RectTransform is given at creation, so UI components such as Text, Image and
			// Button have one from the start.
			GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
			// Inactive until every field is set, so the component's wake-up code sees the assigned
			// values rather than defaults.
			go.SetActive(false);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			T c = go.AddComponent<T>();
			// Fields come in name/value pairs, so an odd count would read past the end of the
			// array.
			for (int i = 0; i < fields.Length; i += 2)
			{
				Set(c, (string)fields[i], fields[i + 1]);
			}
			// Activation is what runs the component's wake-up, after the loop has filled its
			// fields.
			go.SetActive(true);
			return c;
		}

		private static T Animated<T>(Manager m, int id, params object[] fields) where T : CMenuBase
		{
			// Sets the override controller field before any extra fields. The first test depends
			// on this to find an Animator in the "Open" state. Menus built with plain Add lack it
			// and, as the pop-up test notes, open and close within the call.
			return Add<T>(m, new object[] { "id", id, "overrideController", new AnimatorOverrideController() }.Concat(fields).ToArray());
		}

		// The manager's inspector arrays; an empty slot in the scene arrays puts one in the prefab arrays too.
		private static Manager Scene(Manager m, CMenuBase[] menus, CMenuPopup[] popups)
		{
			Set(m, "menus", menus);
			// Example: menus { null, a } gives a one-element prefab array whose only slot is
			// itself empty. The init test sets up two such pairs, four empty slots in all,
			// matching the four log lines it counts.
			Set(m, "menusPrefabs", new CMenuBase[menus.Contains(null) ? 1 : 0]);
			Set(m, "popups", popups);
			Set(m, "popupPrefabs", new CMenuPopup[popups.Contains(null) ? 1 : 0]);
			return m;
		}

		[Fact]
		public void MenusOpenAndCloseOneAtATimeThroughTheirAnimator()
		{
			Manager m = Create<Manager>();
			Menu a = Animated<Menu>(m, 1), b = Animated<Menu>(m, 2);
			Scene(m, new CMenuBase[] { a, b }, new CMenuPopup[0]);
			string events = "";
			m.OnFirstMenuOpend += () => events += "first ";
			m.OnAllMenusClosed += () => events += "closed";
			m.SetGoogleAnalytics(s => events += s + " ");
			// After Init every menu starts inactive, which is why the first assertion expects the
			// menu to be hidden before any open.
			m.Init();
			Assert.False(a.gameObject.activeSelf);

			// OpenMenu starts the "Open" animation in the same call. The menu is still Opening
			// after 30 steps and reaches Opened by 65.
			m.OpenMenu(1);
			Assert.Equal(Animator.StringToHash("Open"), a.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
			Host.Run(30);
			Assert.Equal(State.Opening, a.MenuState);
			Host.Run(35);
			Assert.Equal(State.Opened, a.MenuState);

			// Switching menus closes the current one first. At 30 steps the first is Closing and
			// the second is not yet active. By 100 the first is gone and the second is Opening.
			m.OpenMenu(2);
			Host.Run(30);
			Assert.Equal(State.Closing, a.MenuState);
			Assert.False(b.gameObject.activeSelf);
			Host.Run(70);
			Assert.False(a.gameObject.activeSelf);
			Assert.Equal(State.Opening, b.MenuState);
			Host.Run(40);
			m.CloseCurrentMenu();
			Host.Run(100);
			Assert.False(b.gameObject.activeSelf);
			// "first" fires once on the first open, the analytics callback gets each menu's string
			// as it opens, and "closed" fires when the last menu has closed.
			Assert.Equal("first menu1 menu2 closed", events);
		}

		[Fact]
		public void StackedMenusCloseFromTheTopOnlyWhenAllowed()
		{
			Manager m = Create<Manager>();
			// The first menu forbids closing itself, and it is opened with the default arguments.
			// The second is opened with false, which the test expects to leave the first menu
			// active underneath.
			Menu a = Add<Menu>(m, "id", 1, "allowCloseCurrentMenu", false), b = Add<Menu>(m, "id", 2);
			Scene(m, new CMenuBase[] { a, b }, new CMenuPopup[0]).Init();
			m.OpenMenu(1);
			m.OpenMenu(2, false);
			Assert.True(a.gameObject.activeSelf && b.gameObject.activeSelf);
			// Two close calls remove only the top menu; the second call leaves the bottom menu
			// open because it does not allow being closed.
			m.CloseCurrentMenu();
			m.CloseCurrentMenu();
			Assert.False(b.gameObject.activeSelf);
			Assert.True(a.gameObject.activeSelf);
			// An id that is not in the arrays returns null and logs an error rather than throwing.
			Assert.Null(m.CloseMenu(9));
			Assert.Contains("Error: Menu s id 9 nebylo nalezeno v databázi", Logs);
		}

		[Fact]
		public void PopupsShowOneAtATimeByPriority()
		{
			Manager m = Create<Manager>();
			// The second pop-up has no animation, so it opens and closes within the call.
			Popup p1 = Animated<Popup>(m, 10, "priority", 1), p2 = Add<Popup>(m, "id", 11, "priority", 5), p3 = Animated<Popup>(m, 12, "priority", 3);
			Scene(m, new CMenuBase[0], new CMenuPopup[] { p1, p2, p3 }).Init();
			int first = 0, closed = 0;
			m.OnFirstPopupsOpen += () => first++;
			m.OnAllPopupsClosed += () => closed++;
			// The first pop-up opens at once because nothing is showing. The other two wait and
			// are shown in descending priority: 11 (priority 5) before 12 (priority 3).
			m.OpenPopup(10);
			m.OpenPopup(12);
			m.OpenPopup(11);
			// Asking again for a pop-up that is already waiting returns null.
			Assert.Null(m.OpenPopup(12));
			// Three opens raise the first-pop-up event only once.
			Assert.Equal(1, first);
			Popup shown = p1;
			// Each pass closes the shown pop-up, waits until it is inactive, then checks that the
			// next one in priority order is current and is the only one visible; null ends the
			// queue.
			foreach (Popup next in new[] { p2, p3, null })
			{
				Host.Run(70);
				m.CloseCurrentMenu();
				Assert.True(Host.RunUntil(() => !shown.gameObject.activeSelf));
				Assert.Same(next, m.GetActualPopUp());
				Assert.Equal(next == null ? 0 : 1, new[] { p1, p2, p3 }.Count(p => p.gameObject.activeSelf));
				shown = next;
			}
			// The all-closed event fires once, after the last pop-up in the queue goes.
			Assert.Equal(1, closed);
		}

		[Fact]
		public void InitSkipsEmptySlotsAndTracksWhatStartsOpen()
		{
			Manager m = Create<Manager>();
			Menu a = Add<Menu>(m, "id", 1, "enabledByDefault", true);
			Popup p = Add<Popup>(m, "id", 10, "enabledByDefault", true);
			Scene(m, new CMenuBase[] { null, a }, new CMenuPopup[] { null, p }).Init();
			Assert.Equal(4, Logs.Count(l => l.Contains("není vyplněná")));
			// Both start open because of enabledByDefault. The first close takes the pop-up and
			// leaves the menu; the second close takes the menu.
			m.CloseCurrentMenu();
			Assert.False(p.gameObject.activeSelf);
			Assert.True(a.gameObject.activeSelf);
			m.CloseCurrentMenu();
			Assert.False(a.gameObject.activeSelf);
		}

		// A confirm/info dialog in a menu manager, with its OK, No and Close buttons and text.
		private Dialog NewDialog(out Manager m, out Button ok)
		{
			m = Create<Manager>();
			Dialog d = Add<Dialog>(m, "overrideController", new AnimatorOverrideController());
			// Only the OK button is handed back; the No and Close buttons are created just so the
			// dialog has every reference it expects.
			ok = Add<Button>(d);
			Set(d, "okButton", ok.gameObject);
			Set(d, "noButton", Add<Button>(d).gameObject);
			Set(d, "closeButton", Add<Button>(d).gameObject);
			Set(d, "content", Add<Text>(d));
			Scene(m, new CMenuBase[] { d }, new CMenuPopup[0]).Init();
			return d;
		}

		[Fact]
		public void DialogButtonRunsTheChosenCallbackAsItCloses()
		{
			Manager m;
			Button ok;
			Dialog d = NewDialog(out m, out ok);
			string result = "";
			// InitAsConfirm sets the content text and both callbacks before the dialog is opened.
			d.InitAsConfirm("Quit?", () => result += "ok", () => result += "no");
			m.OpenMenu(5);
			Host.Run(70);
			Assert.Equal("Quit?", d.GetComponentInChildren<Text>().text);
			// Clicking OK runs the OK callback at once and starts the closing animation; the
			// dialog turns inactive only after it plays out.
			ok.OnPointerClick(null);
			Assert.Equal("ok", result);
			Assert.Equal(State.Closing, d.MenuState);
			Host.Run(70);
			Assert.False(d.gameObject.activeSelf);
		}

		[Fact]
		public void EscapeOnAReusedDialogRunsItsOwnCloseCallback()
		{
			Manager m;
			Button ok;
			Dialog d = NewDialog(out m, out ok);
			string result = "";
			d.InitAsConfirm("Quit?", () => result += "ok", null);
			// Opened with the extra arguments as a confirm, then closed with OK, which adds "ok"
			// to the result.
			m.OpenMenu(5, true, false);
			ok.OnPointerClick(null);
			Host.Run(70);
			// The same dialog is reused as an info box. Its OK button is expected to be hidden,
			// and Escape must run the info callback, so the earlier confirm callback does not fire
			// a second time.
			d.InitAsInfo("Saved", () => result += " info");
			m.OpenMenu(5, true, false);
			Assert.False(ok.gameObject.activeSelf);
			d.OnEscape();
			Assert.Equal("ok info", result);
		}

		[Fact]
		public void TooltipsShowOneAfterTheOtherEachForItsTime()
		{
			Text text = Add<Text>(null);
			Image bg = Add<Image>(null);
			CTooltipController tip = Add<CTooltipController>(null, "tooltipText", text, "tooltipBg", bg);
			// Both overloads queue a tooltip; the second takes its text and time as a struct.
			tip.AddTooltip("First", 1f);
			tip.AddTooltip(new STooltipData("Second", 2f));
			Host.Run(30);
			Assert.Equal("First", text.text);
			// The tooltip's size follows the text's preferred size, plus 30 in width and 5 in
			// height.
			Assert.Equal(new Vector2(text.preferredWidth + 30f, text.preferredHeight + 5f), ((RectTransform)tip.transform).sizeDelta);
			Assert.Equal(1f, text.color.a);
			Assert.Equal(0.5f, bg.color.a);
			// The count is still 2 while the first is showing, so the shown tooltip stays in the
			// queue until its time is up.
			Assert.Equal(2, tip.QueueSize);
			Host.Run(60);
			Assert.Equal("Second", text.text);
			// The second tooltip, with 2 for its time, is still fully visible 180 steps in and has
			// faded by 240, when the queue is empty.
			Host.Run(90);
			Assert.Equal(1f, text.color.a);
			Host.Run(60);
			Assert.Equal(0f, text.color.a);
			Assert.Equal(0, tip.QueueSize);
		}

		[Fact]
		public void TooltipParamsRejectAZeroTimeAndClampAlphas()
		{
			Text text = Add<Text>(null);
			Image bg = Add<Image>(null);
			CTooltipController tip = Add<CTooltipController>(null, "tooltipText", text, "tooltipBg", bg);
			tip.SetParams(1.4f, -0.2f, 0.1f);
			// A zero time rejects the whole call with a log line, so the earlier values stay in
			// force. Those values come from the first call, with 1.4 clamped to 1 and -0.2 clamped
			// to 0, as the alphas checked below show.
			tip.SetParams(0.3f, 0.3f, 0f);
			Assert.Contains("Log: Tooltip ma nulovy cas", Logs);
			tip.AddTooltip("Hi");
			Host.Run(9);
			Assert.Equal(1f, text.color.a);
			Assert.Equal(0f, bg.color.a);
		}

		[Fact]
		public void OptionSelectorWrapsRoundAndShowsTheTranslatedLabel()
		{
			CSingleton<CTranslation>.Instance.SetLanguage("cs");
			Text label = Add<Text>(null);
			Button previous = Add<Button>(null), next = Add<Button>(null);
			Switch s = Add<Switch>(null, "previousButton", previous, "nextButton", next, "currentComponentText", label,
				"componentTextKeys", new[] { "Base.Claim", "Base.World", "Base.Loading" });
			// Stepping back from the first key wraps to the last ("Base.Loading"), and stepping
			// forward from there wraps to the first, each shown in the Czech set language.
			previous.OnPointerClick(null);
			Assert.Equal("Načítání...", label.text);
			next.OnPointerClick(null);
			Assert.Equal("Vyzvednout", label.text);
			Assert.Equal(2, s.refreshed);
		}

		[Fact]
		public void SetBookmarkLeavesExactlyOneTabActive()
		{
			GameObject[] tabs = { new GameObject("a"), new GameObject("b"), new GameObject("c") };
			CBookmarks bookmarks = Add<CBookmarks>(null, "bookmarkObjects", tabs);
			// Only the last call counts: index 1, zero-based, is the one tab left active.
			bookmarks.SetBookmark(2);
			bookmarks.SetBookmark(1);
			Assert.Equal(new[] { false, true, false }, tabs.Select(t => t.activeSelf));
			Assert.Equal(1, bookmarks.activeBookmark);
		}

		[Fact]
		public void SceneEndFadesToBlackThenLoadsTheScene()
		{
			bool built = false, called = false;
			Host.RegisterScene("Game", () => built = true);
			CSceneFadeOutSingleton fade = CSingleton<CSceneFadeOutSingleton>.Instance;
			fade.LoadSceneInEnd("Game");
			// The callback sets called only if the scene has not been built yet when it runs. The
			// final assertion therefore proves the callback ran before the scene load.
			fade.StartSceneEnd(() => called = !built);
			Host.Run(12);
			Assert.False(called);
			// At 12 steps the black overlay is about half opaque; at 24 it is fully black, and the
			// callback and load have happened.
			Assert.InRange(GUI.lastDrawColor.a, 0.4f, 0.6f);
			Host.Run(12);
			Assert.True(called && built);
			Assert.Equal(1f, GUI.lastDrawColor.a);
		}

		[Fact]
		public void AFadeStartedDuringAnotherReplacesIt()
		{
			int first = 0, second = 0;
			CSceneFadeOutSingleton fade = CSingleton<CSceneFadeOutSingleton>.Instance;
			fade.StartSceneEnd(() => first++);
			Host.Run(6);
			// Starting again after 6 steps restarts the fade. Six steps later it is half way, as a
			// fresh 12-step fade would be, and only the second callback ever runs.
			fade.StartSceneEnd(() => second++);
			Host.Run(6);
			Assert.InRange(GUI.lastDrawColor.a, 0.4f, 0.6f);
			Host.Run(24);
			Assert.Equal((0, 1), (first, second));
		}
	}
}
