/*
 * The threading tests block on ManualResetEventSlim with 5 s limits, so a stuck worker fails the
 * test instead of hanging it, and they step a host frame to let main-thread callbacks run. The
 * remaining tests call the extension helpers and CAssert directly, checking returned objects,
 * thrown exceptions and the error lines in Logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolvoTix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The worker thread, the root check, GPU preloading, the collection and component helpers, debug aids.
	public class UtilityTests : GameTest
	{
		[Fact]
		public void Worker_RunsATaskFromTheMainThread_HandsItsResultToUpdate_AndStopEndsIt()
		{
			// StartAsyncThread returns the controller, so the call chains.
			CThreadController threads = Create<CThreadController>().StartAsyncThread();
			int main = Environment.CurrentManagedThreadId;
			Thread worker = null;
			int result = 0, resultThread = 0;
			ManualResetEventSlim handedBack = new ManualResetEventSlim(), release = new ManualResetEventSlim();
			threads.InvokeAsync(() =>
			{
				worker = Thread.CurrentThread;
				int r = 6 * 7;
				// InvokeMain only queues the callback; the asserts around Host.Step show it runs
				// on the main thread at the next frame.
				threads.InvokeMain(() => { result = r; resultThread = Environment.CurrentManagedThreadId; });
				handedBack.Set();
				// The worker stays busy until released, so StopAsyncThread below meets a running
				// task.
				release.Wait();
			});
			Assert.True(handedBack.Wait(5000));
			Assert.NotEqual(main, worker.ManagedThreadId);
			Assert.Equal(0, result);
			Host.Step(0.02f);
			Assert.Equal(42, result);
			Assert.Equal(main, resultThread);

			// Stopped while the worker is still busy with the task.
			threads.StopAsyncThread();
			release.Set();
			// Join shows the worker thread ends once the task it was running returns.
			Assert.True(worker.Join(5000));
		}

		[Fact]
		public void Worker_LogsAThrowingTaskOrQueueEmptyHandler_AndRunsTheNext()
		{
			CThreadController threads = Create<CThreadController>().StartAsyncThread();
			ManualResetEventSlim done = new ManualResetEventSlim(), emptied = new ManualResetEventSlim();
			// A throwing task is logged and the worker takes the next one, which sets done.
			threads.InvokeAsync(() => throw new InvalidOperationException("task failed"));
			threads.InvokeAsync(() => done.Set());
			Assert.True(done.Wait(5000));

			// done is reset so it can signal the task queued after the handler.
			done.Reset();
			// The handler runs when the queue empties; its exception is logged too, and the worker
			// still runs the task queued after it.
			threads.asyncThread.QueueEmptyEventOnce += () => { emptied.Set(); throw new InvalidOperationException("handler failed"); };
			Assert.True(emptied.Wait(5000));
			threads.InvokeAsync(() => done.Set());
			Assert.True(done.Wait(5000));
			threads.StopAsyncThread();
			Assert.Contains(Logs, l => l.StartsWith("Error: task failed"));
			Assert.Contains(Logs, l => l.StartsWith("Error: handler failed"));
		}

		[Fact]
		public void HackCheck_AsksTheDevicesRootCheck()
		{
			// Recorded calls are cleared so only the one this check makes remains.
			AndroidJavaObject.Calls.Clear();
			Assert.False(CHacker.IsDeviceHacked());
			Assert.Equal(new[] { "com.galdalin.c.d.e()" }, AndroidJavaObject.Calls);
		}

		[Fact]
		public void GpuLoader_RendersEachObjectOnceIntoItsTexture_FromAbove()
		{
			CAssetGPULoader loader = Create<CAssetGPULoader>();
			Camera cam = loader.GetComponent<Camera>();
			RenderTexture texture = cam.targetTexture;
			GameObject coin = new GameObject("Coin");
			coin.SetActive(false);
			GameObject reel = new GameObject("Reel");
			reel.transform.position = new Vector3(-5, 1, 8);

			// An inactive object is activated to be rendered.
			loader.PreLoadObject(coin);
			Assert.True(coin.activeSelf);
			loader.PreLoadObject(reel);
			Assert.Equal(2, cam.renderCount);
			Assert.Equal(2, texture.renderCount);
			// The camera sits 40 units above the last object, (-5, 1, 8) to (-5, 41, 8), looking
			// straight down; one render per object makes two on both camera and texture.
			Assert.Equal(new Vector3(-5, 41, 8), cam.transform.position);
			Assert.True(cam.transform.forward == Vector3.down);
		}

		[Fact]
		public void RandomPicks_DrawEveryMemberAndNothingElse()
		{
			List<string> list = new List<string> { "a", "b", "c" };
			int[] array = { 1, 2, 3 };
			int[,] grid = { { 1, 2, 3 }, { 4, 5, 6 } };
			Dictionary<string, int> dict = new Dictionary<string, int> { { "x", 7 }, { "y", 8 }, { "z", 9 } };
			HashSet<object> fromList = new HashSet<object>(), fromArray = new HashSet<object>(), fromGrid = new HashSet<object>();
			HashSet<object> keys = new HashSet<object>(), values = new HashSet<object>();
			// 300 draws: the chance that one of three members is never drawn is about 3·(2/3)^300,
			// and for the grid's six about 6·(5/6)^300, both negligible.
			for (int i = 0; i < 300; i++)
			{
				fromList.Add(list.RandomValue());
				fromArray.Add(array.RandomValue());
				fromGrid.Add(grid.RandomValue());
				keys.Add(dict.RandomKey());
				values.Add(dict.Values.RandomValue());
			}
			Assert.True(fromList.SetEquals(list));
			Assert.True(fromArray.SetEquals(array.Cast<object>()));
			// Cast on a 2-D array yields all six elements.
			Assert.True(fromGrid.SetEquals(grid.Cast<object>()));
			Assert.True(keys.SetEquals(dict.Keys));
			Assert.True(values.SetEquals(dict.Values.Cast<object>()));
		}

		[Fact]
		public void RandomPicks_ThrowOnNullOrEmpty()
		{
			Assert.Throws<ArgumentNullException>(() => ((List<int>)null).RandomValue());
			Assert.Throws<ArgumentNullException>(() => ((Dictionary<int, int>)null).RandomKey());
			Assert.Equal("Collection is empty", Assert.Throws<Exception>(() => new List<int>().RandomValue()).Message);
			Assert.Equal("Collection is empty", Assert.Throws<Exception>(() => new int[0].RandomValue()).Message);
			// A 2 x 0 grid has rows but no elements and counts as empty; empty throws a plain
			// Exception, null an ArgumentNullException.
			Assert.Equal("Collection is empty", Assert.Throws<Exception>(() => new int[2, 0].RandomValue()).Message);
			Assert.Equal("Collection is empty", Assert.Throws<Exception>(() => new Dictionary<int, int>().RandomKey()).Message);
		}

		[Fact]
		public void ComponentHelpers_AddOnlyWhenMissing_FindOnlyEnabledOnes_AndBoundsAreInclusive()
		{
			GameObject go = new GameObject("Reel");
			Camera cam = go.GetOrAddComponent<Camera>();
			// A second call, from the object or its transform, returns the same camera instead of
			// adding one.
			Assert.Same(cam, go.GetOrAddComponent<Camera>());
			Assert.Same(cam, go.transform.GetOrAddComponent<Camera>());
			Assert.Single(go.GetComponents<Camera>());

			CScaleAnimationComponent pulse = go.AddComponent<CScaleAnimationComponent>();
			CScaleAnimationComponent found;
			Assert.True(CExtensionOther.TryGetObjectComponent(go, out found));
			Assert.Same(pulse, found);
			// Disabled, the component is no longer found and found comes back null; a null object
			// logs an error and returns false.
			pulse.enabled = false;
			Assert.False(CExtensionOther.TryGetObjectComponent(go, out found));
			Assert.Null(found);
			Assert.False(CExtensionOther.TryGetObjectComponent(null, out found));
			Assert.Contains("Error: pGo is null", Logs);

			// IsWithin includes both bounds: 1 and 3 lie within 1 to 3, 0 and 4 do not.
			Assert.True(1.IsWithin(1, 3) && 3.IsWithin(1, 3));
			Assert.False(0.IsWithin(1, 3) || 4.IsWithin(1, 3));
		}

		[Fact]
		public void IsAssigned_LogsOnlyANullOrDestroyedField()
		{
			GameObject go = new GameObject("Effect");
			Camera cam = go.AddComponent<Camera>();
			// Live references log nothing; the call takes several references at once.
			CAssert.IsAssigned(cam, go.transform);
			Assert.Empty(Logs);
			CAssert.IsAssigned((UnityEngine.Object)null);
			UnityEngine.Object.Destroy(cam);
			// The destroyed camera counts as null, so the null call and this one log one error
			// each, two in all.
			CAssert.IsAssigned(cam, go.transform);
			Assert.Equal(2, Logs.Count(l => l.StartsWith("Error: Null reference in ")));
		}
	}
}
