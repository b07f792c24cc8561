/*
 * Tests three look controls, the mouse look, the touch look and the model rotator, by feeding
 * Input with axes, keys and fake touches and stepping frames through Host. LookScene.Add builds
 * components the way a loaded scene has them, with fields set by reflection before Awake. Deg
 * turns Euler angles into signed degrees so that yaw and pitch can be compared. TestMouseLook
 * supplies the mouse input and the camera to its base class, and TouchLookOwner updates the touch
 * controller before the look in each frame. For the rotator, Pointer plays the event system's part
 * by calling the EventTrigger handlers directly.
 */
using System;
using System.Reflection;
using SolvoTix;
using SolvoTix.Mobile;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
	// Scene set-up shared by LookTests and EffectsTests.
	internal static class LookScene
	{
		// Adds a component whose fields (name, value pairs) are set before it wakes, as a loaded scene has them.
		public static T Add<T>(GameObject go, params object[] fields) where T : Component
		{
			// Inactive while the fields are set, so Awake and OnEnable see them once
			// SetActive(true) runs.
			go.SetActive(false);
			T c = go.AddComponent<T>();
			// Name and value pairs; an odd count makes fields[i + 1] run past the end of the
			// array.
			for (int i = 0; i < fields.Length; i += 2)
			{
				GameTest.Set(c, (string)fields[i], fields[i + 1]);
			}
			go.SetActive(true);
			return c;
		}

		// Signed angle in -180..180.
		public static float Deg(float a) { return (a % 360f + 540f) % 360f - 180f; }
	}

	// A game's first-person look: mouse axes and focus click from Input, lock state from the cursor.
	public class TestMouseLook : CMouseLookBase
	{
		public Transform cam;
		public bool invert;

		protected override Transform GetCameraTransform() { return cam; }

		protected override SInputData GetInput()
		{
			// Sensitivity is fixed at 1, and FocusKey is true only in the frame mouse button 0
			// goes down.
			return new SInputData
			{
				LockCursor = Cursor.lockState == CursorLockMode.Locked,
				MouseInvert = invert,
				MouseX = Input.GetAxis("Mouse X"),
				MouseY = Input.GetAxis("Mouse Y"),
				Sensitivity = 1f,
				FocusKey = Input.GetMouseButtonDown(0)
			};
		}

		protected override void LockCursor() { Cursor.lockState = CursorLockMode.Locked; }
	}

	// The owner of the mobile look, as a player controller holds it.
	public class TouchLookOwner : MonoBehaviour
	{
		public CTouchController touch = new CTouchController();
		public CMouseLook look = new CMouseLook();
		public Transform character;
		public Transform cam;

		private void Start()
		{
			touch.Init();
			look.Init(character, cam, touch);
		}

		private void Update()
		{
			// Order matters: the touch state is refreshed before the look reads it in the same
			// frame.
			touch.Update();
			look.LookRotation();
		}
	}

	public class LookTests : GameTest
	{
		private const float Dt = 1f / 60f;

		private static void Finger(float x, float y, TouchPhase phase, int id = 0, float dx = 0, float dy = 0)
		{
			Input.SetTouches(new Touch { fingerId = id, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy), deltaTime = Dt, phase = phase });
		}

		/// <summary>
		/// Euler x comes back in 0..360, so Deg maps it: 352 becomes (352 + 540) % 360 - 180 = -8,
		/// and 8 stays 8.
		/// </summary>
		private static float Pitch(Transform cam) { return LookScene.Deg(cam.localEulerAngles.x); }

		private static float Yaw(Transform t) { return LookScene.Deg(t.localEulerAngles.y); }

		#region mouse look

		private static TestMouseLook MouseLook(float startYaw, bool invert = false)
		{
			GameObject body = new GameObject("Player");
			body.transform.localRotation = Quaternion.Euler(0, startYaw, 0);
			Transform cam = new GameObject("Camera").transform;
			// The camera is a child of the body, so yaw turns the body and pitch turns only the
			// camera.
			cam.SetParent(body.transform, false);
			return LookScene.Add<TestMouseLook>(body, "cam", cam, "invert", invert);
		}

		[Fact]
		public void MouseTurnsCharacterAndCameraRecoilLiftsAndSettlesAndPitchStopsAt90()
		{
			// The assertions expect 4 degrees per unit of axis each frame: Mouse X 1 turns the
			// body from 90 to 94, Mouse Y 2 tilts the camera to -8, and the camera's own yaw stays
			// at 0.
			Cursor.lockState = CursorLockMode.Locked;
			TestMouseLook look = MouseLook(90);
			Input.SetAxis("Mouse X", 1);
			Input.SetAxis("Mouse Y", 2);
			Host.Step(Dt);
			Assert.Equal(94f, Yaw(look.transform), 2);
			Assert.Equal(-8f, Pitch(look.cam), 2);
			Assert.Equal(0f, Yaw(look.cam), 2);

			Input.SetAxis("Mouse X", 0);
			Input.SetAxis("Mouse Y", 0);
			// The recoil must lift the camera by 10 to 40 degrees within a second, may sway yaw by
			// up to 20, and then holds still.
			look.RecoilImpulse(0.5f);
			Host.Run(60, Dt);
			float lifted = Pitch(look.cam);
			Assert.InRange(-8f - lifted, 10f, 40f);
			Assert.InRange(Yaw(look.transform), 94f - 20f, 94f + 20f);
			Host.Run(10, Dt);
			Assert.Equal(lifted, Pitch(look.cam), 2);

			// Mouse Y 15 would add 60 degrees a frame, so three frames must stop at the -90 clamp.
			Input.SetAxis("Mouse Y", 15);
			Host.Run(3, Dt);
			Assert.Equal(-90f, Pitch(look.cam), 2);
		}

		[Fact]
		public void UnlockedCursorIgnoresMouseUntilFocusClickLocksItAndInvertFlipsPitch()
		{
			// With the cursor unlocked the mouse is ignored. The focus click locks it, but pitch
			// moves only from the next frame, and invert turns Mouse Y 2 into +8 instead of -8.
			TestMouseLook look = MouseLook(0, invert: true);
			Input.SetAxis("Mouse Y", 2);
			Host.Step(Dt);
			Assert.Equal(0f, Pitch(look.cam), 2);

			Input.SetKey(KeyCode.Mouse0, true);
			Host.Step(Dt);
			Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
			Assert.Equal(0f, Pitch(look.cam), 2);
			Host.Step(Dt);
			Assert.Equal(8f, Pitch(look.cam), 2);
		}

		#endregion

		#region touch look

		private static TouchLookOwner TouchLook(params RectTransform[] ignore)
		{
			// A fixed 1920 by 1080 screen at 320 dpi, from which the expected angles below are
			// worked out.
			Screen.width = 1920;
			Screen.height = 1080;
			Screen.dpi = 320;
			GameObject body = new GameObject("Player");
			Transform cam = new GameObject("Camera").transform;
			cam.SetParent(body.transform, false);
			TouchLookOwner owner = LookScene.Add<TouchLookOwner>(body, "character", body.transform, "cam", cam);
			// Private fields set by reflection after Add has activated the owner but before its
			// Start, which runs on the first stepped frame.
			Set(owner.touch, "uiObjectsToIgnore", ignore);
			Set(owner.look, "clampHorizontalRotation", true);
			Set(owner.look, "playerController", body);
			return owner;
		}

		[Fact]
		public void FingerTurnsCharacterAndCameraWithinTheClampsAndANewFingerStartsFromNoMotion()
		{
			TouchLookOwner o = TouchLook();
			Finger(500, 500, TouchPhase.Began);
			Host.Step(Dt);
			Finger(530, 500, TouchPhase.Moved, dx: 30);
			Host.Step(Dt);
			// Half-way smoothing of 30 px at (1/60)/0.04/2.6 speed, 50 degrees per 19 px (1920/100).
			Assert.Equal(30 * 0.5f * (Dt / 0.04f / 2.6f) * 50f / 19f, Yaw(o.character), 2);
			Assert.Equal(0f, Pitch(o.cam), 2);
			Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

			// Twenty frames of 40 px and 20 px drive yaw to its 90-degree clamp and pitch to -90.
			for (int i = 0; i < 20; i++)
			{
				Finger(530, 500, TouchPhase.Moved, dx: 40, dy: 20);
				Host.Step(Dt);
			}
			Assert.Equal(90f, Yaw(o.character), 1);
			Assert.Equal(-90f, Pitch(o.cam), 1);

			Finger(530, 500, TouchPhase.Ended);
			Host.Step(Dt);
			// A new finger id starts from no motion, so its first 6 px move is smoothed from zero:
			// 90 - 6 × 0.5 × 0.16 × 50 / 19, about 88.7 degrees.
			Finger(500, 500, TouchPhase.Began, id: 1);
			Host.Step(Dt);
			Finger(494, 500, TouchPhase.Moved, id: 1, dx: -6);
			Host.Step(Dt);
			Assert.Equal(90f - 6 * 0.5f * (Dt / 0.04f / 2.6f) * 50f / 19f, Yaw(o.character), 2);
			Assert.Equal(-90f, Pitch(o.cam), 1);
		}

		[Fact]
		public void TouchesOverActiveIgnoredUiAndExtraFingersDoNotTurn()
		{
			RectTransform hud = new GameObject("Hud", typeof(RectTransform)).GetComponent<RectTransform>();
			hud.localPosition = new Vector3(100, 100, 0);
			TouchLookOwner o = TouchLook(hud);
			// The finger begins over the active hud at (100, 100), so the touch controller ignores
			// it and nothing turns.
			Finger(100, 100, TouchPhase.Began);
			Host.Step(Dt);
			Finger(130, 100, TouchPhase.Moved, dx: 30);
			Host.Step(Dt);
			Assert.False(o.touch.isAnyTouch);
			Assert.Equal(0f, Yaw(o.character), 3);

			Finger(100, 100, TouchPhase.Ended);
			Host.Step(Dt);
			hud.gameObject.SetActive(false);
			Finger(100, 100, TouchPhase.Began, id: 1);
			Host.Step(Dt);
			// Once the hud is hidden the same spot counts; finger 2 started later and does not
			// turn, while finger 1 does.
			Finger(800, 800, TouchPhase.Began, id: 2);
			Host.Step(Dt);
			Finger(830, 800, TouchPhase.Moved, id: 2, dx: 30);
			Host.Step(Dt);
			Assert.Equal(0f, Yaw(o.character), 3);
			Finger(130, 100, TouchPhase.Moved, id: 1, dx: 30);
			Host.Step(Dt);
			Assert.True(Yaw(o.character) > 1f);
		}

		[Fact]
		public void StillFingerHoldsAndEndsAsTapAndUnknownDpiGivesTheTabletThreshold()
		{
			TouchLookOwner o = TouchLook();
			// Screen is shared static state, so the finally puts dpi back even when an assertion
			// throws.
			Screen.dpi = 0;
			try
			{
				StillFingerHoldsAndEndsAsTap(o);
			}
			finally
			{
				Screen.dpi = 320;
			}
		}

		private static void StillFingerHoldsAndEndsAsTap(TouchLookOwner o)
		{
			Finger(500, 500, TouchPhase.Began);
			Host.Step(Dt);
			Finger(500, 500, TouchPhase.Stationary);
			// 61 frames, just over a second, of a still finger make it a hold.
			Host.Run(61, Dt);
			Assert.True(o.touch.isHold);
			Finger(501, 500, TouchPhase.Moved, dx: 1);
			Host.Step(Dt);
			Finger(501, 500, TouchPhase.Ended);
			Host.Step(Dt);
			Assert.True(o.touch.isTap);
			Assert.True(o.touch.wasHold);
			Assert.False(o.touch.isHold);
			// With no touches left, the tap lasts only the frame in which it ended.
			Input.SetTouches();
			Host.Step(Dt);
			Assert.False(o.touch.isTap);

			// 2 px is past the 1.5 px threshold that an unknown dpi gives: a drag, not a tap.
			Finger(500, 500, TouchPhase.Began);
			Host.Step(Dt);
			Finger(502, 500, TouchPhase.Moved, dx: 2);
			Host.Step(Dt);
			Finger(502, 500, TouchPhase.Ended);
			Host.Step(Dt);
			Assert.False(o.touch.isTap);
			Assert.False(o.touch.wasHold);
		}

		[Fact]
		public void UnlockKeyFreesCursorAndStopsTurningUntilMouseReleaseAndSimulatedTouchNeedsTheButton()
		{
			TouchLookOwner o = TouchLook();
			Finger(500, 500, TouchPhase.Began);
			Host.Step(Dt);
			// LeftControl unlocks and shows the cursor, and while it is unlocked the finger's
			// moves do not turn.
			Input.SetKey(KeyCode.LeftControl, true);
			Host.Step(Dt);
			Assert.Equal(CursorLockMode.None, Cursor.lockState);
			Assert.True(Cursor.visible);
			Finger(530, 500, TouchPhase.Moved, dx: 30);
			Host.Step(Dt);
			Assert.Equal(0f, Yaw(o.character), 3);

			// A press and release of the mouse button locks the cursor again; the finger's last
			// move, still set, then turns the character.
			Input.SetKey(KeyCode.Mouse0, true);
			Host.Step(Dt);
			Input.SetKey(KeyCode.Mouse0, false);
			Host.Step(Dt);
			Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
			Host.Step(Dt);
			float yaw = Yaw(o.character);
			Assert.True(yaw > 1f);

			// With simulateTouch on and the mouse button up, the same finger no longer turns
			// anything.
			o.look.simulateTouch = true;
			Host.Step(Dt);
			Assert.Equal(yaw, Yaw(o.character), 3);
		}

		#endregion

		#region model rotator

		private static CModelRotator Rotator(GameObject model, bool trigger, params object[] fields)
		{
			GameObject go = new GameObject("Rotator");
			if (trigger)
			{
				go.AddComponent<EventTrigger>();
			}
			// objectToRotate comes first, then the caller's pairs shifted two places, so (a, b)
			// becomes (objectToRotate, model, a, b).
			object[] all = new object[fields.Length + 2];
			fields.CopyTo(all, 2);
			all[0] = "objectToRotate";
			all[1] = model;
			return LookScene.Add<CModelRotator>(go, all);
		}

		// The event system's part: the finger (or, with no touch, the mouse) is at (x, y) and the trigger gets the event.
		private static void Pointer(CModelRotator r, float x, float y, TouchPhase phase, bool mouse = false)
		{
			// In mouse mode no touch is set, so the rotator must fall back to the pointer's
			// position.
			if (!mouse)
			{
				Finger(x, y, phase);
			}
			EventTrigger t = r.GetComponent<EventTrigger>();
			PointerEventData data = new PointerEventData(null) { position = new Vector2(x, y) };
			if (phase == TouchPhase.Began)
			{
				t.OnPointerDown(data);
			}
			else if (phase == TouchPhase.Moved)
			{
				t.OnDrag(data);
			}
			else
			{
				t.OnEndDrag(data);
			}
		}

		// A one-frame horizontal drag from x to x2 at y 100.
		private static void Flick(CModelRotator r, float x, float x2)
		{
			Pointer(r, x, 100, TouchPhase.Began);
			Host.Step(Dt);
			Pointer(r, x2, 100, TouchPhase.Moved);
			Host.Step(Dt);
			Pointer(r, x2, 100, TouchPhase.Ended);
		}

		private static float Turn(GameObject model)
		{
			float before = model.transform.localEulerAngles.y;
			Host.Step(Dt);
			// Deg undoes wrap-around: a step from 359 to 2 reads as (2 - 359 + 540) % 360 - 180 =
			// 3 degrees.
			return LookScene.Deg(model.transform.localEulerAngles.y - before);
		}

		[Fact]
		public void DragTurnsModelAboutTheChosenAxesByFingerMotionTimesSensitivity()
		{
			GameObject model = new GameObject("Model");
			// Axis 1: Y, from horizontal motion; axis 2: X, from vertical motion.
			CModelRotator r = Rotator(model, true, "axisToRotate2", 0, "controlAxis2", 1);
			Host.Step(Dt);
			Pointer(r, 100, 100, TouchPhase.Began);
			Host.Step(Dt);
			Pointer(r, 110, 120, TouchPhase.Moved);
			Host.Run(2, Dt);
			Pointer(r, 130, 120, TouchPhase.Moved);
			Host.Run(2, Dt);
			Pointer(r, 130, 120, TouchPhase.Ended);
			Host.Run(5, Dt);
			// At 0.1 degree per pixel, the first move of (10, 20) px gives 1 degree about Y and 2
			// about X, and the second 20 px adds another 2 about Y, composed in that order.
			Quaternion expected = Quaternion.Euler(0, 1, 0) * Quaternion.Euler(2, 0, 0) * Quaternion.Euler(0, 2, 0);
			Assert.True(Quaternion.Angle(expected, model.transform.localRotation) < 0.01f, model.transform.localEulerAngles.ToString());
		}

		[Fact]
		public void AutorotatesAtItsSpeedAndAFlingCoastsDownToItCappedByMaxSpeed()
		{
			GameObject plain = new GameObject("Plain");
			Rotator(plain, true, "axis1Autorotate", 0.5f);
			GameObject back = new GameObject("Back");
			Rotator(back, true, "axis1Autorotate", -0.5f, "smoothMoving", true);
			GameObject model = new GameObject("Model");
			CModelRotator r = Rotator(model, true, "axis1Autorotate", 0.5f, "smoothMoving", true, "axis1MaxRotationSpeed", 2f);
			// Ten frames at 0.5 and -0.5 degrees a frame give 5 and -5; smoothing does not change
			// a steady autorotation.
			Host.Run(10, Dt);
			Assert.Equal(5f, Yaw(plain.transform), 2);
			Assert.Equal(-5f, Yaw(back.transform), 2);
			Assert.Equal(5f, Yaw(model.transform), 2);

			// The 30 px flick gives 3 degrees on the next frame, then the 2-degree cap, then 1.8
			// as it eases toward the autorotation of 0.5, which it reaches within 20 more frames.
			Flick(r, 100, 130);
			Assert.Equal(3f, Turn(model), 2);
			Assert.Equal(2f, Turn(model), 2);
			Assert.Equal(1.8f, Turn(model), 2);
			Host.Run(20, Dt);
			Assert.Equal(0.5f, Turn(model), 2);
		}

		[Fact]
		public void WithoutSmoothMovingADragEndsInTheAutorotationAgain()
		{
			GameObject model = new GameObject("Model");
			CModelRotator r = Rotator(model, true, "axis1Autorotate", 1.5f);
			Host.Step(Dt);
			// Without smoothing, the 60 px drag leaves no momentum, and the next frames turn at
			// the 1.5 autorotation.
			Flick(r, 160, 100);
			Assert.Equal(1.5f, Turn(model), 2);
			Assert.Equal(1.5f, Turn(model), 2);
		}

		[Fact]
		public void AMouseDragWithNoTouchTurnsTheModelByThePointersMotion()
		{
			GameObject model = new GameObject("Model");
			CModelRotator r = Rotator(model, true);
			Host.Step(Dt);
			// A 30 px mouse drag with no touches turns the model 3 degrees.
			Pointer(r, 100, 100, TouchPhase.Began, mouse: true);
			Host.Step(Dt);
			Pointer(r, 130, 100, TouchPhase.Moved, mouse: true);
			Host.Run(2, Dt);
			Pointer(r, 130, 100, TouchPhase.Ended, mouse: true);
			Assert.Equal(3f, Yaw(model.transform), 2);
		}

		[Fact]
		public void MissingTriggerAndNonPointerEventDataAreLogged()
		{
			// With no EventTrigger on the object, the rotator logs its error on the first frame;
			// an event that is not pointer data logs another.
			CModelRotator r = Rotator(new GameObject("Model"), false);
			Host.Step(Dt);
			Assert.Contains("Error: CModelRotator potřebuje mít EventTrigger na stejném objectu nebo jeho referenci v eventTrigger proměnné", Logs);
			r.OnDrag(new BaseEventData(null));
			Assert.Contains("Error: Nastala chyba pri typovani data v OnDrag!", Logs);
		}

		#endregion
	}
}
