/*
 * A world picker that fills an array of world slots whenever SetWorld is called. Slot 0 is a
 * mirrored "previous" button, or "coming soon" when no worlds are loaded. Each later slot i shows
 * world i with its download button, or "coming soon" when gm.worlds has nothing at that index.
 * Every active slot gets a reference back to this window and the current world, then runs its own
 * CheckWorld.
 */
using UnityEngine;

namespace RenteNix {
	public class GoToWorldWindow : Window {
		public HomeController homeController;
		public WorldItem[] worlds;

		public tk2dSpriteCollectionData worldInfoCollectionData;

		private World currentWorld;
		private int indexOfWorld = 0;

		public World CurrentWorld { get { return currentWorld; } }

		public override void Awake() {
			base.Awake();

			Assert.IsAssigned(worldInfoCollectionData);
		}

		void Start() {
			Assert.IsAssigned(homeController);
		}

		/// <summary>
		/// Stores the world that every slot receives and rebuilds all the slot icons.
		/// </summary>
		public void SetWorld(World world) {
			currentWorld = world;

			SetIcons();
		}

		private void SetIcons() {
			// With no loaded worlds, slot 0 is disabled and both of its buttons are hidden.
			if (gm.worlds.Count == 0 || worlds.Length == 0) {//world one for classic game when no worlds is loaded
				worlds[0].worldIcon.SetSprite(worldInfoCollectionData, "Map_comingSoon");
				worlds[0].enabled = false;
				worlds[0].GotoWorldWindow = this;
				worlds[0].anotherWorldButton.gameObject.SetActive(false);
				worlds[0].downloadButton.gameObject.SetActive(false);
			}
			else {
				worlds[0].worldIcon.SetSprite(worldInfoCollectionData, "world_prev");
				// Scaling x by -1 mirrors the arrow so slot 0 points back; it is set to go to
				// world index 0.
				worlds[0].anotherWorldButton.gameObject.transform.localScale = new Vector3(-1, 1, 1);
				worlds[0].GotoWorldWindow = this;
				worlds[0].gotoSpecific = true;
				worlds[0].gotoWorldIndex = 0;
				worlds[0].world = currentWorld;
				worlds[0].CheckWorld();

			}
			// gm.worlds is indexed with slot numbers; past its end it returns null, so slots
			// without a loaded world show "coming soon".
			for (int i = 1; i < worlds.Length; i++) {
				if (gm.worlds[i] == null) {
					worlds[i].worldIcon.SetSprite(worldInfoCollectionData, "Map_comingSoon");
					worlds[i].enabled = false;
					worlds[i].GotoWorldWindow = this;
					worlds[i].anotherWorldButton.gameObject.SetActive(false);
					worlds[i].downloadButton.gameObject.SetActive(false);

				} else {
					// set icon for current world
					worlds[i].worldIcon.SetSprite(worldInfoCollectionData, "world_" + i);
					worlds[i].anotherWorldButton.gameObject.SetActive(true);
					worlds[i].GotoWorldWindow = this;
					worlds[i].gotoSpecific = true;
					worlds[i].gotoWorldIndex = i;

					// downloading feature
					worlds[i].downloadButton.gameObject.SetActive(!worlds[i].IsDownloaded());

					// The download button appears only for worlds that are not downloaded yet, and
					// CheckWorld then runs against the current world.
					worlds[i].world = currentWorld;
					worlds[i].CheckWorld();
				}
			}
		}

	}
}
