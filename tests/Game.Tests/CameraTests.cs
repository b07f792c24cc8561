/*
 * Tests for camera shake, the two camera bobs and the crosshair spread. Each test drives the loop
 * frame by frame through Host.Step or Host.Run and measures against the fixed Rest pose. The shake
 * tests build a parented camera with MakeShaker, record the largest drift and roll with Watch, and
 * then require AssertAtRest once the shake has ended. The bob tests run a cycle coroutine and read
 * an offset through BobbingCamera. The crosshair tests build four outward-facing parts and read
 * the spread back from their local positions.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using SolvoTix;
using SolvoTix.Mobile;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Camera shake (CCameraShaker), the bobs (CLerpControlledBob, CCameraBob) and the crosshair spread.
	public class CameraTests : GameTest
	{
		/// <summary>
		/// The camera's local rest pose. Every check in this file is an offset from it, so
		/// MakeShaker and BobbingCamera both place the camera here.
		/// </summary>
		private static readonly Vector3 Rest = new Vector3(0.5f, 1.6f, 0f);


		// A camera resting at (0.5, 1.6, 0) under a player, with a shaker that rolls it.
		private static CCameraShaker MakeShaker()
		{
			GameObject cam = new GameObject("Camera");
			cam.transform.SetParent(new GameObject("Player").transform, false);
			cam.transform.localPosition = Rest;
			CCameraShaker shaker = cam.AddComponent<CCameraShaker>();
			// Turns on the shaker's shakeRotation field so that shakes also roll the camera about
			// z; the roll range in the first test needs this.
			Set(shaker, "shakeRotation", true);
			// One frame lets the shaker start before any shake is asked for. The first test then
			// checks that this frame left the camera at rest.
			Host.Step(1f / 60f);
			return shaker;
		}

		private static float Roll(Transform t)
		{
			// localEulerAngles reports 0..360, so a small negative roll comes back near 360. For
			// example, 357 maps to -3, which keeps Math.Abs a true size of roll.
			float z = t.localEulerAngles.z;
			return z > 180f ? z - 360f : z;
		}

		// Runs frames; returns the largest x/y offset from rest and the largest roll seen.
		private static (float x, float y, float roll) Watch(Transform t, int frames)
		{
			// Maxima are kept rather than the last value, so a shake that has already faded still
			// reports its peak.
			float x = 0f, y = 0f, roll = 0f;
			for (int i = 0; i < frames; i++)
			{
				Host.Step(1f / 60f);
				x = Math.Max(x, Math.Abs(t.localPosition.x - Rest.x));
				y = Math.Max(y, Math.Abs(t.localPosition.y - Rest.y));
				roll = Math.Max(roll, Math.Abs(Roll(t)));
			}
			return (x, y, roll);
		}

		private static void AssertAtRest(Transform t)
		{
			// x and y must be within 1e-3 of rest and z must equal Rest.z exactly; roll must be
			// under 0.1 degree.
			Assert.True(Math.Abs(t.localPosition.x - Rest.x) < 1e-3f && Math.Abs(t.localPosition.y - Rest.y) < 1e-3f && t.localPosition.z == 0f, t.localPosition.ToString());
			Assert.True(Math.Abs(Roll(t)) < 0.1f, "roll " + Roll(t));
		}

		[Fact]
		public void ShakeMovesAndRollsCameraWithinMagnitudeThenSettles()
		{
			CCameraShaker shaker = MakeShaker();
			AssertAtRest(shaker.transform);

			// The range checks below use 0.3, the last argument, as the upper bound on drift.
			shaker.Shake(1f, 20f, 0.3f);
			var seen = Watch(shaker.transform, 60);

			// The lower bounds (0.05 of offset, 1 degree of roll) prove the camera really moved.
			// The upper bounds keep it within the magnitude, with up to 30 degrees of roll
			// allowed.
			Assert.InRange(Math.Max(seen.x, seen.y), 0.05f, 0.3f);
			Assert.InRange(seen.roll, 1f, 30f);
			// Another 90 frames (1.5 s) give the shake time to end and the camera time to return.
			Watch(shaker.transform, 90);
			AssertAtRest(shaker.transform);
		}

		[Fact]
		public void FireShakeStaysWithinMagnitudeUntilStopped()
		{
			CCameraShaker shaker = MakeShaker();

			// A slow rumble: the noise turns twice per loop.
			shaker.StartFire(2f, 0.2f, 0.5f);
			// Two seconds of fire shake; the drift must reach 0.02 and stay within 0.2, the second
			// argument.
			var seen = Watch(shaker.transform, 120);

			Assert.InRange(Math.Max(seen.x, seen.y), 0.02f, 0.2f);
			// The test expects the fire shake to last until this call, so without it the camera
			// would not settle in the next 90 frames.
			shaker.StopFireShake();
			Watch(shaker.transform, 90);
			AssertAtRest(shaker.transform);
		}

		[Fact]
		public void StoppingShakesByHandleOrAllLetsCameraSettle()
		{
			CCameraShaker shaker = MakeShaker();
			// Shake returns the IEnumerator that runs it, and StopShaker takes that as the handle
			// to stop just that shake.
			IEnumerator longShake = shaker.Shake(10f);
			shaker.Shake(0.5f);

			// Stopping the 10 s shake must leave the 0.5 s one running. The 20-frame watch (about
			// 0.33 s) falls inside that half second.
			shaker.StopShaker(longShake);
			var seen = Watch(shaker.transform, 20);
			Assert.True(Math.Max(seen.x, seen.y) > 0.02f, "the short shake goes on");
			Watch(shaker.transform, 90);
			AssertAtRest(shaker.transform);

			// These are two overlapping long shakes, and each alone would outlast the 90-frame
			// wait, so StopAllShakes must end both.
			shaker.Shake(10f);
			shaker.Shake(10f);
			Watch(shaker.transform, 10);
			shaker.StopAllShakes();
			Watch(shaker.transform, 90);
			AssertAtRest(shaker.transform);
		}

		// What a character controller does with a bob: runs its cycle and offsets the camera by it.
		private class BobbingCamera : MonoBehaviour
		{
			/// <summary>
			/// Both delegates must be set before the first frame, since Start calls cycle and
			/// LateUpdate calls offset.
			/// </summary>
			public Func<IEnumerator> cycle;
			public Func<Vector3> offset;

			private void Start()
			{
				StartCoroutine(cycle());
			}

			private void LateUpdate()
			{
				// LateUpdate runs after coroutines have resumed for the frame, so the offset read
				// here already reflects this frame's step of the cycle.
				transform.localPosition = Rest + offset();
			}
		}

		[Fact]
		public void BobsOffsetCameraThroughTheirCycleAndEndAtRest()
		{
			// With BobDuration 0.2 and steps of 0.02 s, one duration is 10 frames.
			CLerpControlledBob step = new CLerpControlledBob { BobDuration = 0.2f, BobAmount = 0.1f };
			BobbingCamera walker = Create<BobbingCamera>();
			walker.cycle = step.DoBobCycle;
			// The offset is applied downwards, so a positive Offset shows as a positive dip.
			walker.offset = () => Vector3.down * step.Offset();
			CCameraBob shake = new CCameraBob();
			BobbingCamera shaken = Create<BobbingCamera>();
			// The test expects this half-second shake to end after 25 steps of 0.02 s and to leave
			// shakeOffset at exactly zero.
			shaken.cycle = () => shake.Shake(0.5f, 20f, 0.3f);
			shaken.offset = () => shake.shakeOffset;

			float[] dips = new float[30], shakes = new float[30];
			for (int i = 0; i < 30; i++)
			{
				Host.Step(0.02f);
				dips[i] = Rest.y - walker.transform.localPosition.y;
				shakes[i] = Math.Max(Math.Abs(shaken.transform.localPosition.x - Rest.x), Math.Abs(shaken.transform.localPosition.y - Rest.y));
			}

			// The step bob dips to its amount at one duration (frame 10) and is back at two (frame 20);
			// the shake stays within its magnitude and ends after 0.5 s (frame 25).
			Assert.Equal(0.1f, dips.Max(), 5);
			// After step i the time is (i + 1) * 0.02, so 0.2 s is reached at index 9. Index 10 is
			// allowed too.
			Assert.InRange(Array.IndexOf(dips, dips.Max()), 9, 10);
			// Exact zeros are required from index 20 on, so the bob must reset its offset outright
			// rather than ease towards zero.
			Assert.True(dips.Take(20).All(d => d > 0f) && dips.Skip(20).All(d => d == 0f), string.Join(" ", dips));
			Assert.InRange(shakes.Max(), 0.01f, 0.3f);
			// Index 25 is 0.52 s, so the shake must be over and its offset exactly zero.
			Assert.True(shakes.Skip(25).All(d => d == 0f), string.Join(" ", shakes));
		}

		private class TestCrosshair : CCrosshairBase
		{
			/// <summary>
			/// GetCrosshairType returns this value, which lets EnableCrosshair pick a crosshair by
			/// the number given to MakeCrosshair.
			/// </summary>
			public int id;

			public override int GetCrosshairType() { return id; }

			public override Type GetCrosshairEnumType() { return typeof(int); }
		}

		// A hidden crosshair of four parts, 10 units out from its centre, each turned so that its
		// right axis points outwards.
		private static TestCrosshair MakeCrosshair(int id)
		{
			GameObject g = new GameObject("Crosshair" + id, typeof(RectTransform));
			// The object is built inactive so that the parts field is set before the component
			// first wakes.
			g.SetActive(false);
			TestCrosshair crosshair = g.AddComponent<TestCrosshair>();
			crosshair.id = id;
			Set(crosshair, "parts", Enumerable.Range(0, 4).Select(i =>
			{
				GameObject p = new GameObject("Part", typeof(RectTransform));
				p.transform.SetParent(g.transform, false);
				// Each part is turned 90 degrees more than the last. For i = 1, right is (0,1,0)
				// and the part sits at (0,10,0); the four parts form a cross.
				p.transform.localRotation = Quaternion.Euler(0f, 0f, 90f * i);
				// Placing each part at right * 10 makes its distance along its own right axis
				// exactly 10 at the start, which Spread subtracts.
				p.transform.localPosition = p.transform.right * 10f;
				return p.AddComponent<CCrosshairPart>();
			}).ToArray());
			return crosshair;
		}

		private static CCrosshairController MakeController(params CCrosshairBase[] crosshairs)
		{
			GameObject g = new GameObject("Crosshairs", typeof(RectTransform));
			// The object stays inactive while the crosshairs field is set, and is activated only
			// afterwards so its start-up sees the array. An empty array is expected to log an
			// error.
			g.SetActive(false);
			CCrosshairController controller = g.AddComponent<CCrosshairController>();
			Set(controller, "crosshairs", crosshairs);
			g.SetActive(true);
			return controller;
		}

		// How far each part has moved out from its start, along its own right axis; they all agree.
		private static float Spread(CCrosshairBase crosshair)
		{
			// This is the dot product of a part's position with its right axis, minus the starting
			// 10. For example, a part at (0,31,0) with right (0,1,0) gives 21.
			float[] d = crosshair.GetComponentsInChildren<CCrosshairPart>(true).Select(p => { Vector3 v = p.transform.localPosition, r = p.transform.right; return v.x * r.x + v.y * r.y + v.z * r.z - 10f; }).ToArray();
			// All four parts must agree to two decimals, so a part that moved on its own fails the
			// test here.
			Assert.All(d, x => Assert.Equal(d[0], x, 2));
			return d[0];
		}

		[Fact]
		public void FiringWidensCrosshairWithinMaxRecoilThenItReturns()
		{
			CCrosshairBase crosshair = MakeCrosshair(1);
			CCrosshairController controller = MakeController(crosshair);
			controller.EnableCrosshair(1);
			// The test expects a resting spread of 11 once the minimum spread is set and 600
			// frames have run.
			controller.SetMinimumSpread(0.2f);
			Host.Run(600);
			float rest = Spread(crosshair);

			float peak = 0f;
			for (int i = 0; i < 60; i++)
			{
				// An impulse of 40 is added on each of the first five frames and none after. The
				// peak must reach 20 above rest and stay within 10 + 25 * 5 = 135.
				controller.AddImpulse(i < 5 ? 40f : 0f);
				Host.Step(1f / 60f);
				peak = Math.Max(peak, Spread(crosshair));
			}

			// EnableCrosshair(1) must have activated the crosshair that MakeCrosshair built
			// hidden.
			Assert.True(crosshair.gameObject.activeSelf);
			Assert.Equal(11f, rest, 1);
			Assert.InRange(peak, rest + 20f, 10f + 25f * 5f);
			Host.Run(600);
			// After a further 600 frames the spread must be back at its resting value.
			Assert.Equal(rest, Spread(crosshair), 2);
		}

		[Fact]
		public void EnablingCrosshairShowsOnlyThatOneAndUnknownIdHidesIt()
		{
			CCrosshairBase first = MakeCrosshair(1), second = MakeCrosshair(2);
			CCrosshairController controller = MakeController(first, second);

			controller.EnableCrosshair(1);
			// Enabling 2 after 1 must hide 1, so only one crosshair shows at a time.
			controller.EnableCrosshair(2);
			Assert.False(first.gameObject.activeSelf);
			Assert.True(second.gameObject.activeSelf);
			controller.AddImpulse(10f);
			Host.Run(10);
			// The hidden crosshair's parts must not react to the impulse.
			Assert.Equal(0f, Spread(first), 3);
			Assert.True(Spread(second) > 5f);

			// The id 7 matches no crosshair, so the shown one is hidden and none takes its place.
			controller.EnableCrosshair(7);
			Assert.False(second.gameObject.activeSelf);
			Assert.False(first.gameObject.activeSelf);
		}

		[Fact]
		public void ControllerWithoutCrosshairsLogsError()
		{
			// Built with no crosshairs at all, the controller must log an error that mentions
			// crosshair.
			MakeController();

			Assert.Contains(Logs, l => l.StartsWith("Error: ") && l.Contains("crosshair"));
		}
	}
}
