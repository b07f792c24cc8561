/*
 * Drives a reward button that stays locked while the countdown of the base event controller runs.
 * While locked it shows the remaining time in timeText, refreshed once per second. When the
 * countdown reaches zero, the button becomes clickable and pulses. OnEnable locks the button,
 * caches the translated final text, subscribes to language changes, and then either unlocks at
 * once or starts the event timer with OnCountdownFinished as its callback. ResetClickAction
 * returns to the locked state and restarts that timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolvoTix
{
  /// <summary>
  /// Tlačítko, které po skončení časovače umožní odměnu.
  /// </summary>
  [RequireComponent(typeof(Button))]
  public class CHourBonusButton : CEventController
  {
    [SerializeField]
    [Tooltip("Povinné! Button, na kterém tato komponenta je")]
    private Button thisButton;

    [SerializeField]
    [Tooltip("Povinné! Text, kde se zobrazí zbývající čas")]
    private Text timeText;

    [SerializeField]
    [Tooltip("Povinné! Id textu (v CTextTranslation), který se zobrazí po skončení odpočtu")]
    private string finalTextId;

    [SerializeField]
    [Tooltip("Nepovinné. Animátor tlačítka")]
    private CScaleAnimationComponent scaleAnimation;

    private string finalText;

    [Tooltip("Zobrazení části času. Kombinace showHours=true, showMinutes=false showSeconds=true nedává smysl a nezobrazí se správně.")]
    [SerializeField]
    private bool showHours = true;

    [SerializeField]
    private bool showMinutes = true;

    [SerializeField]
    private bool showSeconds = true;

    protected override void Awake()
    {
      // An empty eventTimeData is replaced before base.Awake is called, so the base setup sees the
      // default value.
      if (eventTimeData.Length == 0)
        eventTimeData = "hourButton";
      base.Awake();
    }

    protected void OnEnable()
    {
      #region Components
      if (scaleAnimation == null)
        scaleAnimation = GetComponent<CScaleAnimationComponent>();
      #endregion

      StopAnimation();

      thisButton.interactable = false;
      // finalText is cached here and kept current by OnLanguageChanged; OnDisable removes the
      // subscription again.
      finalText = CSingleton<CTranslation>.Instance.GetText(finalTextId);
      CSingleton<CTranslation>.Instance.OnLanguageChanged += OnLanguageChanged;

      // A countdown that is already at or below zero skips the timer and unlocks the button
      // immediately.
      if (GetRemainingTime <= 0L)
        OnCountdownFinished();
      else
        StartEventTimer(OnCountdownFinished, true);

      // Keeps the label in step with the countdown for as long as the coroutine runs,
      // independently of the timer callback.
      StartCoroutine(UpdateTextEverySecond());
    }

    private void OnDisable()
    {
      // Unsubscribes only while the translation singleton still exists.
      if (!CSingleton<CTranslation>.IsNull)
        CSingleton<CTranslation>.Instance.OnLanguageChanged -= OnLanguageChanged;
    }

    private void Start()
    {
      UpdateText();
    }

    protected virtual void OnCountdownFinished()
    {
      StartAnimation();
      thisButton.interactable = true;
      UpdateText();
    }

    public void ResetClickAction()
    {
      StopAnimation();
      thisButton.interactable = false;
      StartEventTimer(OnCountdownFinished, true);
      UpdateText();
    }

    private IEnumerator UpdateTextEverySecond()
    {
      while (true)
      {
        UpdateText();
        yield return new WaitForSeconds(1);
      }
    }

    public void UpdateText()
    {
      // GetRemainingTime is treated as seconds, so 3725 gives Hours 1, Minutes 2 and Seconds 5,
      // shown as 01:02:05; Hours is only the hour part of the day, so 25 hours show as 01.
      TimeSpan timeSpan = TimeSpan.FromSeconds(GetRemainingTime);
      string text = finalText;

      // Zero or negative remaining time leaves the translated finalText in place.
      if (timeSpan.TotalSeconds > 0)
      {
        text = string.Empty;
        if (showHours)
          text += $"{timeSpan.Hours:D2}";
        if (showHours && showMinutes)
          text += ":";
        if (showMinutes)
          text += $"{timeSpan.Minutes:D2}";
        // Separators go only between adjacent shown parts; with hours hidden, 125 seconds shows as
        // 02:05.
        if (showMinutes && showSeconds)
          text += ":";
        if (showSeconds)
          text += $"{timeSpan.Seconds:D2}";
      }

      timeText.text = text;
    }

    /// <summary>
    /// Only the cached text changes here; the label picks it up on the next UpdateText call.
    /// </summary>
    private void OnLanguageChanged(CTranslation t)
    {
      finalText = CSingleton<CTranslation>.Instance.GetText(finalTextId);
    }

    private void StartAnimation()
    {
      // The animator is optional, so both helpers do nothing when none was found.
      if (scaleAnimation == null)
        return;

      scaleAnimation.StartPulse();
    }

    private void StopAnimation()
    {
      if (scaleAnimation == null)
        return;

      scaleAnimation.StopPulse();
    }
  }
}
