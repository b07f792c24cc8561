/*
 * Drives a small game input map and a graphics settings wrapper through the settings library, and
 * checks what reaches the engine and the JSON files in the app's data folder. GameInput declares
 * four ids and the keys that SetupDefaults binds for each input type. NewInput builds a map and
 * calls Init, which reads the file or writes the defaults back. Key states come from Input.SetKey
 * and SetAxis, and Host.Step ends a frame so that down-events expire. NewGraphics does the same
 * for GameGraphics, whose applied values the tests read back from QualitySettings and Screen.
 */
using System;
using System.IO;
using SolvoTix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class InputSettingsTests : GameTest
	{
		// A game's input map, as a game defines it: ids and default keys.
		private class GameInput : CInputBase<CInputData, CInputDataSerializer>
		{
			/// <summary>
			/// The ids the bindings are looked up by; no binding has id 9.
			/// </summary>
			public const int Jump = 0, Fire = 1, Move = 2, Look = 3;

			public override float GetMinSensitivity() { return 0.1f; }

			public override float GetMaxSensitivity() { return 10f; }

			/// <summary>
			/// Called once per input type, and each case binds only its own kind: Move is an axis
			/// with A as its negative key and D as its positive one, and Look reads the engine's
			/// Mouse X axis.
			/// </summary>
			protected override void SetupDefaults(EInputType pType)
			{
				switch (pType)
				{
					case EInputType.Buttons:
						AddButton(Jump, KeyCode.Space);
						AddButton(Fire, KeyCode.Mouse0);
						break;
					case EInputType.Axis:
						AddAxis(Move, KeyCode.A, KeyCode.D);
						break;
					case EInputType.UnityAxis:
						AddUnityAxis(Look, "Mouse X");
						break;
				}
			}
		}

		// A game's graphics settings: one video data set.
		[Serializable]
		private class GameGraphics : CSettingsWrapper<GameGraphics>
		{
			public CSettingsDataVideoBase Video = new CSettingsDataVideoBase();

			protected override CSettingsDataBase[] GetDataSets() { return new CSettingsDataBase[] { Video }; }

			/// <summary>
			/// Copies the given settings into this object first, so the video data that gets
			/// applied is the one passed in.
			/// </summary>
			public override void Apply(GameGraphics pCurrentSettings)
			{
				Clone(pCurrentSettings);
				Video.Apply();
			}

			public override void Clone(GameGraphics pFrom)
			{
				Video = (CSettingsDataVideoBase)pFrom.Video.Clone();
			}
		}

		// Both kept in the app's data folder: streaming assets are read-only on the device.
		private static string InputFile { get { return Path.Combine(Application.persistentDataPath, "Input.json", "Input.json"); } }

		private static string GraphicsFile { get { return Path.Combine(Application.persistentDataPath, "Graphics.json"); } }

		private static GameInput NewInput()
		{
			GameInput input = new GameInput();
			// Init loads the input file and falls back to the defaults from SetupDefaults.
			input.Init();
			return input;
		}

		/// <summary>
		/// GetKeyDown holds only in the frame the key went down: after Host.Step, Jump is still
		/// held but no longer down. The rebinding is saved, and a fresh map reads it back while
		/// keeping the untouched defaults.
		/// </summary>
		[Fact]
		public void Bound_keys_answer_and_a_rebinding_is_saved_and_read_back()
		{
			GameInput input = NewInput();

			Input.SetKey(KeyCode.Space, true);
			Input.SetKey(KeyCode.D, true);
			Input.SetAxis("Mouse X", 0.5f);
			Assert.True(input.GetKeyDown(GameInput.Jump));
			Assert.Equal(1f, input.GetAxisRaw(GameInput.Move));
			Assert.Equal(0.5f, input.GetAxisRaw(GameInput.Look));
			Host.Step(0.02f);
			Assert.False(input.GetKeyDown(GameInput.Jump));
			Assert.True(input.GetKey(GameInput.Jump));
			Assert.False(input.GetKey(GameInput.Fire));

			input.ChangeButtonKey(GameInput.Fire, KeyCode.LeftControl);
			input.SaveChanges();

			GameInput again = NewInput();
			Input.SetKey(KeyCode.LeftControl, true);
			Assert.True(again.GetKey(GameInput.Fire));
			Assert.Equal(KeyCode.Space, again.GetKeyCode(GameInput.Jump));
			// false asks for the axis's negative key.
			Assert.Equal(KeyCode.A, again.GetKeyCode(GameInput.Move, false));
		}

		[Fact]
		public void A_missing_empty_or_broken_file_gives_the_defaults_written_back()
		{
			// With no file present, Init logs the missing config and writes the defaults out.
			NewInput();
			Assert.Contains("Error: Nepodařilo se najít soubor s configem", Logs);
			Assert.Contains("\"Value\":32", File.ReadAllText(InputFile));

			// An empty file counts as unreadable: the load error is logged, and the defaults are
			// used and written back.
			File.WriteAllText(InputFile, "");
			GameInput input = NewInput();
			Assert.Contains("Error: Nepodařilo se načíst config", Logs);
			Assert.Equal(KeyCode.Space, input.GetKeyCode(GameInput.Jump));
			Assert.Contains("\"Value\":32", File.ReadAllText(InputFile));
			input.ChangeButtonKey(GameInput.Jump, KeyCode.Q);
			// Discarding drops the unsaved Q binding and returns to what was last loaded.
			input.DiscardSettings();
			Assert.Equal(KeyCode.Space, input.GetKeyCode(GameInput.Jump));

			// Truncated JSON likewise falls back to the defaults.
			File.WriteAllText(InputFile, "{\"Buttons\":[{\"Key\":0,");
			input = NewInput();
			Assert.Equal(KeyCode.Space, input.GetKeyCode(GameInput.Jump));
			Assert.Contains("\"Value\":32", File.ReadAllText(InputFile));
		}

		[Fact]
		public void A_rebound_key_is_taken_from_its_old_place_and_unknown_ids_read_as_unpressed()
		{
			GameInput input = NewInput();
			// Binding A to Fire right after Jump took it leaves Jump without A; the test also
			// expects Move to read 1 with A and D both held.
			input.ChangeButtonKey(GameInput.Jump, KeyCode.A);
			input.ChangeButtonKey(GameInput.Fire, KeyCode.A);
			Input.SetKey(KeyCode.A, true);
			Input.SetKey(KeyCode.D, true);

			Assert.True(input.GetKey(GameInput.Fire));
			Assert.False(input.GetKey(GameInput.Jump));
			Assert.Equal(1f, input.GetAxisRaw(GameInput.Move));

			// Unknown id 9 reads as unpressed and as 0, and each lookup logs its own error.
			Assert.False(input.GetKey(9));
			Assert.Equal(0f, input.GetAxisRaw(9));
			Assert.Contains("Error: Key s id 9 není definován!", Logs);
			Assert.Contains("Error: Axis s id 9 není definována v Input Manageru", Logs);
		}

		[Fact]
		public void Cancel_brings_back_the_last_saved_keys()
		{
			GameInput input = NewInput();
			// Fire takes Space, and Move's first key becomes Q with null passed for the other;
			// discarding restores all three, including Jump's Space.
			input.ChangeButtonKey(GameInput.Fire, KeyCode.Space);
			input.ChangeAxis(GameInput.Move, KeyCode.Q, null);
			input.DiscardSettings();

			Assert.Equal(KeyCode.Mouse0, input.GetKeyCode(GameInput.Fire));
			Assert.Equal(KeyCode.Space, input.GetKeyCode(GameInput.Jump));
			Assert.Equal(KeyCode.D, input.GetKeyCode(GameInput.Move, true));
		}

		private static CSettings<GameGraphics> NewGraphics()
		{
			CSettings<GameGraphics> settings = new CSettings<GameGraphics>();
			settings.Init();
			return settings;
		}

		/// <summary>
		/// Low texture, no lights and Low overall quality reach the engine as texture limit 3, 0
		/// pixel lights and quality level 0. Changing the engine afterwards and starting a new
		/// settings object shows that Init applies what was saved.
		/// </summary>
		[Fact]
		public void Applied_graphics_reach_the_engine_and_are_read_back_from_the_file()
		{
			CSettings<GameGraphics> settings = NewGraphics();
			CSettingsDataVideoBase edit = settings.CurrentChanges.Video;
			edit.Texture = CSettingsDataVideoBase.ETextureQuality.Low;
			edit.Lights = CSettingsDataVideoBase.ELightsQuality.None;
			edit.QualityLevel = CSettingsDataVideoBase.EOverallQuality.Low;
			edit.SetResolution(1280, 720);
			edit.FullScreen = false;
			settings.ApplyChanges();

			Assert.Equal(0, QualitySettings.GetQualityLevel());
			Assert.Equal(3, QualitySettings.masterTextureLimit);
			Assert.Equal(0, QualitySettings.pixelLightCount);
			Assert.Equal(1280, Screen.width);
			Assert.False(Screen.fullScreen);

			Screen.SetResolution(1920, 1080, true);
			QualitySettings.pixelLightCount = 7;
			CSettings<GameGraphics> again = NewGraphics();
			Assert.Equal(1280, Screen.width);
			Assert.False(Screen.fullScreen);
			Assert.Equal(0, QualitySettings.pixelLightCount);
			Assert.Equal(CSettingsDataVideoBase.ETextureQuality.Low, again.CurrentChanges.Video.Texture);
		}

		[Fact]
		public void A_missing_graphics_file_gives_defaults_by_graphics_memory()
		{
			// Graphics memory is read at Init: 1024 picks the defaults asserted below, and they
			// are written to the file.
			SystemInfo.graphicsMemorySize = 1024;
			QualitySettings.vSyncCount = 1;
			CSettings<GameGraphics> settings = NewGraphics();
			SystemInfo.graphicsMemorySize = 2048;

			Assert.Equal(2, QualitySettings.GetQualityLevel());
			Assert.Equal(0, QualitySettings.vSyncCount);
			Assert.Equal(1, QualitySettings.masterTextureLimit);
			Assert.Equal(5, QualitySettings.pixelLightCount);
			Assert.Equal(AnisotropicFiltering.ForceEnable, QualitySettings.anisotropicFiltering);
			Assert.Equal(1920, Screen.width);
			Assert.True(Screen.fullScreen);
			Assert.Contains("\"Texture\":2", File.ReadAllText(GraphicsFile));

			// LoadDefaults reads the memory again, now 2048, and applies the higher set: texture
			// limit 0 and 15 lights.
			settings.LoadDefaults(settings.SettingsData.Video);
			Assert.Equal(0, QualitySettings.masterTextureLimit);
			Assert.Equal(15, QualitySettings.pixelLightCount);
		}

		[Fact]
		public void Discarded_changes_are_not_applied_and_an_unreadable_or_empty_file_gives_defaults()
		{
			// Empty and malformed files both give the default Ultra texture; the malformed one
			// also logs an error.
			File.WriteAllText(GraphicsFile, "");
			Assert.Equal(CSettingsDataVideoBase.ETextureQuality.Ultra, NewGraphics().SettingsData.Video.Texture);

			File.WriteAllText(GraphicsFile, "{bad");
			CSettings<GameGraphics> settings = NewGraphics();
			Assert.Contains(Logs, l => l.StartsWith("Error: "));
			Assert.Equal(CSettingsDataVideoBase.ETextureQuality.Ultra, settings.SettingsData.Video.Texture);

			settings.CurrentChanges.Video.Texture = CSettingsDataVideoBase.ETextureQuality.Low;
			// Discarding throws away the Low edit, so applying afterwards keeps the Ultra limit of
			// 0.
			settings.DiscardChanges();
			settings.ApplyChanges();
			Assert.Equal(0, QualitySettings.masterTextureLimit);
		}
	}
}
