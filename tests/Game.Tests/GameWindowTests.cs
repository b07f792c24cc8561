/*
 * Builds the dialog, leave and new-version windows from bare GameObjects, shows them as the game
 * does, clicks their buttons with SimulateClick, and then checks counters, texts, active state,
 * the loaded scene or the opened URL. Window keeps each window inactive so that its parts can be
 * wired before it wakes. ShowDialog counts the OK and cancel calls in two fields. A Host.Run after
 * each step lets the window's frames pass before anything is asserted.
 */
using RenteNix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The dialog, the leave-special-game and the new-version windows, shown and clicked as a player would.
	public class GameWindowTests : GameTest
	{
		// A window as a scene holds it: hidden, its parts set before it first wakes.
		private static T Window<T>() where T : Window
		{
			GameObject go = new GameObject(typeof(T).Name);
			// Inactive first: Unity defers Awake until the object is activated, so the fields the
			// caller sets are already in place when the window wakes.
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		private static C Part<C>(Component window, string name) where C : Component
		{
			GameObject go = new GameObject(name);
			// A child of the window, so it is shown and hidden together with it.
			go.transform.SetParent(window.transform);
			return go.AddComponent<C>();
		}

		// A text as a scene holds it, in its font.
		private static tk2dTextMesh Text(Component window, string name)
		{
			tk2dTextMesh text = Part<tk2dTextMesh>(window, name);
			text.font = new tk2dFontData { name = "coll_Arial32 data" };
			return text;
		}

		internal static DialogVindow Dialog()
		{
			DialogVindow d = Window<DialogVindow>();
			d.title = Text(d, "title");
			d.shadow = Text(d, "shadow");
			d.message = Text(d, "message");
			d.okButton = Part<tk2dUIItem>(d, "ok");
			d.cancelButton = Part<tk2dUIItem>(d, "cancel");
			return d;
		}

		/// <summary>
		/// xUnit makes a new instance for each test, so both counts start at zero in every test.
		/// </summary>
		private int oks, cancels;

		// The scene's windows with the dialog, shown as the game shows it after InitDialog.
		private DialogVindow ShowDialog(DialogVindow.DialogVindowMode mode, bool hideOnOK = true)
		{
			Windows windows = Create<Windows>();
			windows.dialog = Dialog();
			// Read back through the WindowType lookup rather than the field, so that path is
			// exercised too.
			DialogVindow d = (DialogVindow)windows.GetWindowReferenceObject(WindowType.dialog);
			d.InitDialog("Title", "Message", mode, () => oks++, () => cancels++, hideOnOK);
			windows.ShowWindow(WindowType.dialog);
			Host.Run(30);
			return d;
		}

		/// <summary>
		/// The second click comes while the window is hiding; OK must still have run only once.
		/// </summary>
		[Fact]
		public void DialogOkRunsItsActionOnceAndHides()
		{
			DialogVindow d = ShowDialog(DialogVindow.DialogVindowMode.okCancel);
			Assert.Equal("Message", d.message.text);
			d.okButton.SimulateClick();
			d.okButton.SimulateClick();
			Host.Run(30);
			Assert.Equal((1, 0), (oks, cancels));
			Assert.False(d.gameObject.activeSelf);
		}

		[Fact]
		public void DialogCancelAndOkThatKeepsItOpen()
		{
			// Mode ok hides cancel, and hideOnOK false keeps the window open after OK; the second
			// InitDialog must then take effect across a hide and a show.
			DialogVindow d = ShowDialog(DialogVindow.DialogVindowMode.ok, false);
			Assert.False(d.cancelButton.gameObject.activeSelf);
			d.okButton.SimulateClick();
			Host.Run(30);
			Assert.True(d.gameObject.activeSelf);
			d.InitDialog("Title", "Message", DialogVindow.DialogVindowMode.okCancel, () => oks++, () => cancels++);
			d.ShowWindow(false);
			Host.Run(30);
			d.ShowWindow(true);
			Host.Run(30);
			d.cancelButton.SimulateClick();
			Host.Run(30);
			Assert.Equal((1, 1), (oks, cancels));
			Assert.False(d.gameObject.activeSelf);
		}

		// The leave-special-game window of the game scene, shown over the machine.
		private static DonePlaying ShowDonePlaying(int machine)
		{
			// Set before the game scene starts, so the loader opens this machine.
			GameManagerStatics.machineToLoad = machine;
			GameStartTests.StartAt("loadergame");
			DonePlaying w = Window<DonePlaying>();
			w.gameController = Object.FindObjectOfType<GameController>();
			w.infoText = Text(w, "info");
			w.infoText.text = "Leave?";
			w.contButton = Part<tk2dUIItem>(w, "continue");
			w.exitButton = Part<tk2dUIItem>(w, "exit");
			w.ShowWindow(true);
			Host.Run(30);
			return w;
		}

		[Fact]
		public void DonePlayingWarnsAndExitGoesHome()
		{
			// For machine 2 the preset text is replaced by the warning; exit must reach home, with
			// the loader gone, within 600 frames.
			DonePlaying w = ShowDonePlaying(2);
			Assert.Equal("You will lose your items.", w.infoText.text);
			w.exitButton.SimulateClick();
			Assert.True(Host.RunUntil(() => GameObject.FindWithTag("homeController") != null && GameObject.Find("Loader") == null, 600));
			Assert.Null(GameObject.FindWithTag("machine"));
			Assert.Equal(SceneMode.home, GameManagerStatics.sceneMode);
		}

		[Fact]
		public void DonePlayingContinueStaysInTheGame()
		{
			DonePlaying w = ShowDonePlaying(1);
			Assert.Equal("Leave?", w.infoText.text);
			w.contButton.SimulateClick();
			Host.Run(30);
			Assert.False(w.gameObject.activeSelf);
			Assert.NotNull(GameObject.FindWithTag("machine"));
		}

		[Fact]
		public void UpdateButtonOpensTheStore()
		{
			NewVersionVindow w = Window<NewVersionVindow>();
			w.updateButton = Part<tk2dUIItem>(w, "update");
			w.ShowWindow(true);
			Host.Run(30);
			w.updateButton.SimulateClick();
			Assert.Equal(new[] { "market://details?id=com.example.game" }, Host.OpenedUrls);
		}
	}
}
