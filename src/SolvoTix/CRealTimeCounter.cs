/*
 * Counts down timeToCountdown seconds against UnbiasedTime and calls OnCountdownFinished once the
 * end time has passed. The end time is stored under key in CPlayerPrefsX as a DateTime.ToBinary
 * string, so the countdown survives pauses and restarts. Awake loads the stored end time, or sets
 * one timeToCountdown seconds ahead when nothing is stored, and starts a once-per-second check.
 * ResetTimer stores a fresh end time and restarts that check. The end time is written on pause and
 * on quit, and reread on resume.
 */
using System;
using UnityEngine;

namespace SolvoTix
{
  public class CRealTimeCounter : CExtendedMonoBehaviour
  {
    private DateTime timerEndTimestamp;
    private Coroutine tick;

    [SerializeField]
    [Tooltip("Klíč, pod kterým se ukládá časová známka. Musí být pro každý objekt jiná!")]
    protected string key;

    [SerializeField]
    [Tooltip("Čas (v sekundách), po kterém se zavolá metoda OnCountdownFinished.")]
    private int timeToCountdown;

    protected virtual void Awake()
    {
      // The default is used only when nothing is stored under key; a saved end time is kept, even
      // if it has already passed.
      timerEndTimestamp = ReadTimestamp(key, UnbiasedTime.Instance.Now().AddSeconds(timeToCountdown));
      tick = StartCoroutine(OneSecondTick());
    }

    public bool CountdownFinished()
    {
      // At exactly the end time the difference is zero, so this stays false until the difference
      // turns negative.
      return (timerEndTimestamp - UnbiasedTime.Instance.Now()).TotalSeconds < 0;
    }

    public void ResetTimer()
    {
      WriteTimestamp(key, UnbiasedTime.Instance.Now().AddSeconds(timeToCountdown));
      timerEndTimestamp = ReadTimestamp(key, UnbiasedTime.Instance.Now().AddSeconds(timeToCountdown));
      // The earlier tick loop is ended, so one countdown finishes once.
      if (tick != null)
        StopCoroutine(tick);
      tick = StartCoroutine(OneSecondTick());
    }

    public TimeSpan GetTimeRemaining()
    {
      return timerEndTimestamp - UnbiasedTime.Instance.Now();
    }

    protected virtual void OnCountdownFinished()
    {
      Debug.Log("countdown finished");
    }

    protected System.Collections.IEnumerator OneSecondTick()
    {
      // Polling once per second means OnCountdownFinished can fire up to about a second after the
      // end time.
      while (!CountdownFinished())
      {
        yield return new WaitForSeconds(1);
      }

      OnCountdownFinished();
    }

    private void OnApplicationPause(bool paused)
    {
      if (paused)
      {
        // entering background
        WriteTimestamp(key, timerEndTimestamp);
      }
      else
      {
        // returning to foreground
        timerEndTimestamp = ReadTimestamp(key, UnbiasedTime.Instance.Now().AddSeconds(timeToCountdown));
      }
    }

    protected override void OnApplicationQuit()
    {
      WriteTimestamp(key, timerEndTimestamp);
      base.OnApplicationQuit();
    }

    private DateTime ReadTimestamp(string pKey, DateTime defaultValue)
    {
      long timeStamp = Convert.ToInt64(CPlayerPrefsX.GetString(pKey, "0"));
      // 0 marks "no saved timestamp"; any other value is decoded with DateTime.FromBinary, which
      // restores the stored DateTimeKind.
      return timeStamp == 0 ? defaultValue : DateTime.FromBinary(timeStamp);
    }

    private void WriteTimestamp(string pKey, DateTime time)
    {
      CPlayerPrefsX.SetString(pKey, time.ToBinary().ToString());
    }
  }
}
