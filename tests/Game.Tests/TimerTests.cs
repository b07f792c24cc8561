/*
 * The hour-bonus button, the event, rate-us and real-time countdowns and the coroutine timers are
 * checked against a fixed host clock. Restart jumps that clock while no frames run, so each test
 * proves that an end time saved before the jump is read back against the later clock. The Create
 * helpers fill a component's fields while its GameObject is inactive, then activate it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using SolvoTix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Countdowns, timed rewards, the rate-us timer and the coroutine timers. The device clock
	// (UnbiasedTime) is set by the test and moved on together with the loop.
	public class TimerTests : GameTest, IDisposable
	{
		public TimerTests()
		{
			// A fixed start makes every countdown below land on the same frame in every run.
			UnbiasedTime.HostNow = new DateTime(2024, 5, 1, 12, 0, 0);
		}

		public new void Dispose()
		{
			// The clock override is cleared before the base teardown so no later test inherits it.
			UnbiasedTime.HostNow = null;
			base.Dispose();
		}


		// Real time and frames go on together, one frame a second.
		private static void Pass(int seconds)
		{
			// The clock moves before the step, so each frame already sees its new second; Pass(5)
			// is five one-second frames.
			for (int i = 0; i < seconds; i++)
			{
				UnbiasedTime.HostNow = UnbiasedTime.HostNow.Value.AddSeconds(1);
				Host.Step(1f);
			}
		}

		// The app quits and starts again after the given seconds; PlayerPrefs stay. The caller creates the scene again.
		private static void Restart(int secondsClosed)
		{
			// No frames run while the clock jumps, so nothing ticks during the closed interval;
			// HostNow must already hold a value, which the constructor ensures.
			Host.Quit();
			Host.Reset();
			UnbiasedTime.HostNow = UnbiasedTime.HostNow.Value.AddSeconds(secondsClosed);
		}

		// The scene's bonus button: a 65 s countdown, its time Text as a child, "Base.Claim" as the final text.
		private static CHourBonusButton CreateHourButton(string key)
		{
			GameObject go = new GameObject("HourButton");
			// Kept inactive while its fields are filled, so the button's Awake and OnEnable run
			// only on activation, with them in place.
			go.SetActive(false);
			Text time = new GameObject("Time").AddComponent<Text>();
			time.transform.SetParent(go.transform, false);
			CHourBonusButton button = go.AddComponent<CHourBonusButton>();
			Set(button, "thisButton", go.GetComponent<Button>());
			Set(button, "timeText", time);
			Set(button, "finalTextId", "Base.Claim");
			Set(button, "timeBetweenEvent", 65L);
			// With null, eventTimeData keeps its default; the tests pass an empty string as the
			// key whose end time outlives a restart.
			if (key != null)
			{
				Set(button, "eventTimeData", key);
			}
			go.SetActive(true);
			return button;
		}

		private static string Shown(CHourBonusButton button)
		{
			return button.GetComponentInChildren<Text>().text;
		}

		private static bool Claimable(CHourBonusButton button)
		{
			return button.GetComponent<Button>().interactable;
		}

		[Fact]
		public void HourButton_CountsDown_TurnsClaimableAtZero_AndClaimStartsAgain()
		{
			// 65 s shows as 00:01:05; after 5 and then 64 seconds in all it reads 00:01:00 and
			// 00:00:01, still locked.
			CHourBonusButton button = CreateHourButton(null);
			Assert.Equal("00:01:05", Shown(button));
			Pass(5);
			Assert.Equal("00:01:00", Shown(button));
			Pass(59);
			Assert.Equal("00:00:01", Shown(button));
			Assert.False(Claimable(button));
			// 66 seconds pass the end: the final text appears and the button unlocks.
			Pass(2);
			Assert.Equal("Claim", Shown(button));
			Assert.True(Claimable(button));

			// After a language change and one frame, the final text follows the new language.
			CTranslation.Instance.SetLanguage("en");
			CTranslation.Instance.ChangeLanguage("cs");
			Pass(1);
			Assert.Equal("Vyzvednout", Shown(button));

			// A claim restarts the full 65 s at once, before any frame runs.
			button.ResetClickAction();
			Assert.Equal("00:01:05", Shown(button));
			Assert.False(Claimable(button));
		}

		[Fact]
		public void HourButton_WithTheSharedKey_KeepsItsEndTimeOverRestarts_AndIsClaimableIfItRanOutWhileClosed()
		{
			CreateHourButton("");
			Pass(15);
			// 15 s running plus 10 s closed leave 65 - 25 = 40 s, which the second button reads
			// back.
			Restart(10);
			CHourBonusButton button = CreateHourButton("");
			Assert.Equal("00:00:40", Shown(button));
			Assert.False(Claimable(button));

			// 40 more seconds closed reach the end, so the new button opens already claimable.
			Restart(40);
			button = CreateHourButton("");
			Assert.Equal("Claim", Shown(button));
			Assert.True(Claimable(button));
		}

		[Fact]
		public void EventTimer_StartedAgainMidCountdown_RunsOnlyTheNewCallback()
		{
			CEventController timer = Create<CEventController>();
			Set(timer, "timeBetweenEvent", 10L);
			string fired = "";
			timer.StartEventTimer(() => fired += "a");
			Pass(4);
			// Restarted 4 s in; by 11 s only the second callback has run and the timer has
			// stopped.
			timer.StartEventTimer(() => fired += "b");
			Pass(7);
			Assert.Equal("b", fired);
			Assert.False(timer.IsRunning);
		}

		private static CRealTimeCounter CreateCounter()
		{
			GameObject go = new GameObject("Chest");
			go.SetActive(false);
			CRealTimeCounter c = go.AddComponent<CRealTimeCounter>();
			Set(c, "key", "chestTime");
			Set(c, "timeToCountdown", 10);
			go.SetActive(true);
			return c;
		}

		[Fact]
		public void RealTimeCounter_FinishesOnce_WhenItsEndTimeFromBeforeARestartPasses()
		{
			CreateCounter();
			Pass(4);
			Restart(3);
			CreateCounter();
			// 4 s running, 3 s closed and these 3 s make 10 s, the countdown's length, yet no
			// finish is logged; six more give exactly one line, not one per later frame.
			Pass(3);
			Assert.DoesNotContain("Log: countdown finished", Logs);
			Pass(6);
			Assert.Single(Logs, "Log: countdown finished");
		}

		[Fact]
		public void RealTimeCounter_ResetMidCountdown_FinishesOnce()
		{
			CRealTimeCounter c = CreateCounter();
			Pass(4);
			// Reset 4 s in: 9 s later, past where the first run would have ended, nothing is
			// logged; 2 s more finish it once.
			c.ResetTimer();
			Pass(9);
			Assert.DoesNotContain("Log: countdown finished", Logs);
			Pass(2);
			Assert.Single(Logs, "Log: countdown finished");
		}

		private static CRateController CreateRate()
		{
			GameObject go = new GameObject("Rate");
			go.SetActive(false);
			CRateController rate = go.AddComponent<CRateController>();
			Set(rate, "timeBetweenEvent", 10L);
			rate.MaxMenuShow = 3;
			go.SetActive(true);
			return rate;
		}

		[Fact]
		public void RateTimer_RunsTheMenuActionAfterTheInterval_UntilTheCap()
		{
			CRateController rate = CreateRate();
			int shown = 0;
			Assert.True(rate.StartTimer(() => shown++));
			// Ten seconds are not enough; the action runs on the eleventh.
			Pass(10);
			Assert.Equal(0, shown);
			Pass(1);
			Assert.Equal(1, shown);

			// The menu closes; the next countdown starts.
			rate.OnMenuAction();
			Pass(11);
			Assert.Equal(2, shown);

			rate.OnMenuAction();
			Pass(11);
			Assert.Equal(3, shown);

			// The stored count has reached the cap of 3: no further countdown.
			rate.OnMenuAction();
			Pass(30);
			Assert.Equal(3, shown);
			Assert.False(rate.StartTimer(() => shown++));
		}

		[Fact]
		public void RateTimer_GoesOnFromItsSavedStartAfterARestart()
		{
			int shown = 0;
			CreateRate().StartTimer(() => shown++);
			Pass(6);
			// 6 s, then 1 s closed: the 7 s are kept, so 4 more reach the 11 s at which the action
			// ran before, rather than starting from zero.
			Restart(1);
			CreateRate().StartTimer(() => shown++);
			Pass(4);
			Assert.Equal(1, shown);
		}

		[Fact]
		public void Timer_FiresCountTimes_AfterTheDelayThenEveryPause()
		{
			MonoBehaviour mb = Create<MonoBehaviour>();
			int fired = 0;
			// 1 s delay, 3 firings, 0.5 s apart: four 0.25 s frames make exactly 1 s and fire
			// nothing, the fifth fires, two frames later the second, and twelve frames later only
			// the third.
			mb.Timer(() => fired++, 1f, 3, 0.5f);
			Host.Run(4, 0.25f);
			Assert.Equal(0, fired);
			Host.Run(1, 0.25f);
			Assert.Equal(1, fired);
			Host.Run(2, 0.25f);
			Assert.Equal(2, fired);
			Host.Run(12, 0.25f);
			Assert.Equal(3, fired);
		}

		[Fact]
		public void Timer_Unscaled_RunsWhilePaused_AndStopTimerEndsIt()
		{
			MonoBehaviour mb = Create<MonoBehaviour>();
			int scaled = 0, unscaled = 0;
			// With timeScale 0 the scaled timer never advances.
			Time.timeScale = 0f;
			mb.Timer(() => scaled++, 0.5f);
			// The returned enumerator is the handle StopTimer takes; in 2 s of unscaled frames it
			// fires three times, then nothing more once stopped.
			IEnumerator forever = mb.Timer(() => unscaled++, 0.5f, 0.5f, false);
			Host.Run(8, 0.25f);
			Assert.Equal(0, scaled);
			Assert.Equal(3, unscaled);
			mb.StopTimer(forever);
			Host.Run(8, 0.25f);
			Assert.Equal(3, unscaled);
		}
	}
}
