/*
 * Tests for the UI reward effect, the notification backends, the vertex gizmo drawer and the
 * frame-rate text. Effects builds a CUIEffects whose single private ParticleType is made and
 * filled through reflection; coin copies are pooled under holder. Fly steps the loop until every
 * copy is hidden again, noting where each active copy was last seen. The notification tests read
 * the plugin calls recorded in AndroidJavaObject.Calls, which Asset clears before each asset is
 * made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GaldaLin.Notifications;
using GaldaLin.Notifications.Implementation.AndroidIMPL;
using GaldaLin.Notifications.Implementation.NONE;
using SolvoTix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class EffectsTests : GameTest
	{
		private const float Dt = 1f / 60f;

		#region UI reward particles

		/// <summary>
		/// Set by Effects and read by Copies and Fly, so a test must call Effects before using
		/// either.
		/// </summary>
		private GameObject holder;
		private Transform target;

		// A reward effect as a scene holds it: coin images fly from (0,0) to (100,200) in a pool of the given size.
		private CUIEffects Effects(int poolSize, int effect, ParticleSystem ps)
		{
			Image coin = new GameObject("Coin", typeof(RectTransform)).AddComponent<Image>();
			holder = new GameObject("Holder");
			target = new GameObject("To").transform;
			target.position = new Vector3(100, 200, 0);
			// ParticleType is a non-public nested type, so it is found and created through
			// reflection; passing true to CreateInstance allows its non-public constructor.
			Type typeClass = typeof(CUIEffects).GetNestedType("ParticleType", BindingFlags.NonPublic);
			object type = Activator.CreateInstance(typeClass, true);
			Set(type, "sourceImageToPool", coin);
			Set(type, "localPoolSize", poolSize);
			Set(type, "fromPosition", new GameObject("From").transform);
			Set(type, "toPosition", target);
			Set(type, "particlesHolder", holder);
			Set(type, "tweenEffect", effect);
			// The field takes an array of the nested type itself, hence Array.CreateInstance
			// rather than an object array.
			Array types = Array.CreateInstance(typeClass, 1);
			types.SetValue(type, 0);
			// Field name and value pairs follow the GameObject: the particle system plays after a
			// delay of 0.5 and the coin flight is on.
			return LookScene.Add<CUIEffects>(new GameObject("Effects"), "playParticleSystem", true, "particleSystemEffect", ps,
				"delayParticleSystem", 0.5f, "playTweenParticles", true, "particleTypes", types);
		}

		private List<Transform> Copies() { return holder.transform.Cast<Transform>().ToList(); }

		// Runs until every copy is hidden again; the last place where each copy was seen flying.
		private Dictionary<Transform, Vector3> Fly()
		{
			Dictionary<Transform, Vector3> last = new Dictionary<Transform, Vector3>();
			// Each frame, every copy still flying overwrites its last position. The loop ends once
			// at least one copy has been seen and all are hidden, and the assert fails after 300
			// frames.
			Assert.True(Host.RunUntil(() =>
			{
				Copies().Where(c => c.gameObject.activeSelf).ToList().ForEach(c => last[c] = c.position);
				return last.Count > 0 && Copies().All(c => !c.gameObject.activeSelf);
			}, 300, Dt));
			return last;
		}

		[Fact]
		public void EffectPlaysParticleSystemAndFliesPooledCoinsToTheTargetThenHidesThem()
		{
			ParticleSystem ps = new GameObject("Sparks").AddComponent<ParticleSystem>();
			ps.gameObject.SetActive(false);
			CUIEffects fx = Effects(3, 1, ps);
			Host.Step(Dt);
			// One frame in, the pool holds three hidden copies, matching the pool size.
			Assert.Equal(3, Copies().Count(c => !c.gameObject.activeSelf));

			fx.CallParticleEffect();
			Dictionary<Transform, Vector3> last = Fly();
			Assert.Equal(3, last.Count);
			// The Vector2 cast compares only x and y, so every copy must end within 1 unit of the
			// target in the plane.
			Assert.All(last.Values, p => Assert.True(((Vector2)(p - target.position)).magnitude < 1f, p.ToString()));
			// The particle system started inactive, so the effect must have activated it and
			// played it.
			Assert.True(ps.gameObject.activeSelf);
			Assert.True(ps.isPlaying);
			Assert.Equal(1f, ps.time);

			// Copies back from their flight are used again.
			fx.CallParticleEffect();
			// A second call reuses the same copies: three fly and still only three exist.
			Assert.Equal(3, Fly().Count);
			Assert.Equal(3, Copies().Count);

			fx.gameObject.SetActive(false);
			// Disabling the effect must hide its particle system as well.
			Assert.False(ps.gameObject.activeSelf);
		}

		[Fact]
		public void ExplosionStartsSmallAndACallWhileCoinsFlyGrowsThePool()
		{
			CUIEffects fx = Effects(2, 2, new GameObject("Sparks").AddComponent<ParticleSystem>());
			Host.Step(Dt);
			fx.CallParticleEffect();
			Host.Step(Dt);
			// With effect type 2, the copies start at scale 0.1 one frame in.
			Assert.All(Copies(), c => Assert.Equal(0.1f, c.localScale.x, 3));
			// A second call while both copies still fly needs two more, so the pool grows to four
			// active copies.
			fx.CallParticleEffect();
			Host.Step(Dt);
			Assert.Equal(4, Copies().Count(c => c.gameObject.activeSelf));
			Dictionary<Transform, Vector3> last = Fly();
			Assert.All(last.Values, p => Assert.True(((Vector2)(p - target.position)).magnitude < 1f, p.ToString()));
		}

		[Fact]
		public void MissingRequiredParticleSystemIsReportedAndSkipped()
		{
			// There is no particle system while playParticleSystem is on. Setup logs an error, and
			// later calls must not throw.
			CUIEffects fx = Effects(1, 0, null);
			Assert.Contains(Logs, l => l.StartsWith("Error: Null reference in "));
			fx.CallParticleEffect();
			Host.Run(40, Dt);
			Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
		}

		#endregion

		#region notifications

		private static List<string> Scheduled()
		{
			// Only calls to the plugin's scheduleNotification count here; every other recorded
			// call is ignored.
			return AndroidJavaObject.Calls.Where(c => c.StartsWith("com.galdalin.notifications.NotificationPlugin.scheduleNotification(")).ToList();
		}

		private static AGNotifications Asset(NotificationAPITypes api, bool test)
		{
			// The calls are cleared before the asset exists, so anything it schedules when first
			// used, such as the test notification, is seen.
			AndroidJavaObject.Calls.Clear();
			AGNotifications asset = ScriptableObject.CreateInstance<AGNotifications>();
			Set(asset, "_prefferedAPI", api);
			Set(asset, "_submitTestNotification", test);
			return asset;
		}

		[Fact]
		public void AndroidBackendSchedulesTheTestNotificationOnceAndEachFiredOneThroughThePlugin()
		{
			AGNotifications asset = Asset(NotificationAPITypes.Android_IMPL, true);
			Assert.IsType<AndroidNotificationAPIImpl>(asset.API);
			// The API is made once and kept, so two reads give the same object.
			Assert.Same(asset.API, asset.API);
			string test = Assert.Single(Scheduled());
			Assert.StartsWith("com.galdalin.notifications.NotificationPlugin.scheduleNotification(UnityEngine.AndroidJavaObject,999,Test notification title,Test notification text,", test);
			// The last argument is parsed from the text after the final comma and must lie between
			// 9000 and 10000.
			Assert.InRange(long.Parse(test.Split(',').Last().TrimEnd(')')), 9000, 10000);

			// A fire time that has already passed must give 0 as the last argument.
			asset.API.FireNotification(new AGNotificaiton { ID = 5, Title = "Bonus", Text = "Spin", FireTime = DateTime.Now.AddMinutes(-1) });
			Assert.EndsWith(",5,Bonus,Spin,0)", Scheduled().Last());
		}

		[Fact]
		public void NoneBackendDropsEverythingAndAnUnknownChoiceFallsBackToAndroid()
		{
			// The shared instance is expected to use the NONE backend.
			Assert.IsType<NONEAPIImpl>(AGNotifications.Instance.API);
			AGNotifications none = Asset(NotificationAPITypes.NONE, true);
			Assert.IsType<NONEAPIImpl>(none.API);
			none.API.FireNotification(new AGNotificaiton { ID = 1, FireTime = DateTime.Now });
			Assert.Empty(AndroidJavaObject.Calls);

			// The value 7 is no listed choice, so the Android backend is chosen and the log says
			// so. With the test notification off, nothing is scheduled.
			Assert.IsType<AndroidNotificationAPIImpl>(Asset((NotificationAPITypes)7, false).API);
			Assert.Contains("Log: Unable to select specified Notifications API, selecting the Default one.", Logs);
			Assert.Empty(Scheduled());
		}

		#endregion

		[Fact]
		public void VertexVisualiserDrawsARedSphereAtEachVertexInWorldSpace()
		{
			GameObject go = new GameObject("Mesh");
			go.transform.position = new Vector3(1, 2, 3);
			// Turned 90 degrees about y, local x maps to world -z: vertex (1,0,0) lands at (1,2,2)
			// and vertex (0,1,0) lands at (1,3,3).
			go.transform.rotation = Quaternion.Euler(0, 90, 0);
			Mesh mesh = new Mesh();
			mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) };
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			go.AddComponent<CVertexVizualizer>();
			Host.DrawGizmos();
			Vector3[] expected = { new Vector3(1, 2, 3), new Vector3(1, 2, 2), new Vector3(1, 3, 3) };
			Assert.Equal(expected.Length, Gizmos.drawnSpheres.Count);
			Assert.All(expected.Zip(Gizmos.drawnSpheres), e => Assert.True(e.First == e.Second.center, e.Second.center.ToString()));
			// Every sphere must be red with radius 0.025.
			Assert.All(Gizmos.drawnSpheres, s => Assert.Equal((0.025f, Color.red), (s.radius, s.color)));
		}

		[Fact]
		public void FpsDisplayShowsTheLoopsFrameRateAndStopsWhenDisabled()
		{
			CDisplayFps fps = Create<CDisplayFps>();
			UnityEngine.UI.Text text = fps.GetComponent<UnityEngine.UI.Text>();
			// About half a second at 1/60 s must read 60 fps, and 30 frames at 1/30 s must change
			// it to 30 fps.
			Host.Run(31, 1f / 60f);
			Assert.Equal("60 fps", text.text);
			Host.Run(30, 1f / 30f);
			Assert.Equal("30 fps", text.text);
			// Once the counter is disabled, the text stays at 30 fps even though frames run at 60.
			fps.DisableCounter();
			Host.Run(30, 1f / 60f);
			Assert.Equal("30 fps", text.text);
		}
	}
}
