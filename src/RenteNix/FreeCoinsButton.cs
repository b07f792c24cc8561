/*
 * Runs a button that credits coins, or chips in tournament mode, after a rewarded video. The
 * button starts dimmed and unclickable; WannaShow fades it in, then enables clicks and starts a
 * highlight. A click disables it again, records the time, stops auto-spin and requests a video.
 * AdManager success credits the reward and may open a booster window, while failure only records
 * the time. LastTime is kept in a date preference, and LeanTween events or level-ups trigger time
 * or reward refreshes.
 */
using System;
using UnityEngine;
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;

namespace RenteNix
{
  /// <summary>
  /// Free coins button.
  /// </summary>
  public class FreeCoinsButton : MonoBehaviourGM
  {
    [Space(10)]
    public Machine machine = null;
    public InfoPanel infoPanel = null;
    public Windows windows = null;

    [Space(10)]
    public tk2dSprite icon = null; // иконка
    public tk2dTextMesh valueText = null; // значение кол-ва монет

    tk2dUIItem uiItem = null; // объект обработчика нажатий
    AlphaHelper alphaHelper = null; // объект для работы со свойством alpha
    Highlight highlight = null; // объект для создания эффекта свечения/переливания кнопки

    /// <summary>
    /// Amount credited on video success; RefreshReward recomputes it so it follows mode, level and
    /// the stored coefficient index.
    /// </summary>
    ObscuredLong reward = 0;

    /// <summary>
    /// Loaded from the preference in Awake, then updated to the current time on each click, video
    /// result and time-refresh event.
    /// </summary>
    public DateTime LastTime { get; private set; }
    bool IsTournament { get { return gm.TournamentMode; } }
    public bool Enabled { get { return uiItem.enabled; } }

    /// <summary>
    /// Alpha of the inactive button, and the value each fade-in starts from.
    /// </summary>
    float startAlpha = 0.2f;
    /// <summary>
    /// Set while the fade-in tween runs so a repeated WannaShow does not start a second tween.
    /// </summary>
    bool fadingIn = false;

    #region -=== UNITY CALLBACKS ===-

    void Awake()
    {
      Libs.Assert.IsAssigned(machine);
      Libs.Assert.IsAssigned(infoPanel);
      Libs.Assert.IsAssigned(icon);
      Libs.Assert.IsAssigned(valueText);

      uiItem = GetComponent<tk2dUIItem>();
      Libs.Assert.IsAssigned(uiItem);

      alphaHelper = GetComponent<AlphaHelper>();
      Libs.Assert.IsAssigned(alphaHelper);
      alphaHelper.SetAlpha(startAlpha);

      highlight = GetComponent<Highlight>();
      Libs.Assert.IsAssigned(highlight);

      // Clicks stay off until AnimateValue runs at the end of the fade-in.
      uiItem.enabled = false;
      LastTime = Utils.GetDateTimePref("freeCoins_t_video");
    }

    void Start()
    {
      icon.SetSprite(IsTournament ? "chips_icon" : "coins_icon");
      RefreshReward();
    }

    #endregion -=== UNITY CALLBACKS ===-

    public void RefreshReward()
    {
      if (IsTournament)
      {
        // Tournament base is the original buy-in scaled and rounded: a buy-in of 1000 with
        // coefficient 0.5 gives 500.
        reward = Mathf.RoundToInt(GameManagerStatics.tournamentBuyInOriginal * ConfigGame.multiTournamentVideoRewardCoef);
      }
      else
      {
        reward = gm.freeCoins.RewardVideoCoins;
      }
      // The stored counter, default 0, must be a valid index into rewardVideoCoefs; a base of 500
      // with coefficient 1.5 becomes 750.
      int rewardNumber = Storage.GetInt("videoRewardChestShowNumber", 0);
      float rewardCoef = ConfigGame.rewardVideoCoefs[rewardNumber];
      reward = Mathf.RoundToInt(reward * rewardCoef);
      valueText.text = Utils.GetNumber(reward, 9);
    }

    public void Init()
    {
    }

    #region -=== CALLBACKS ===-

    void OnEnable()
    {
      // Each subscription here is removed in OnDisable, so enabling twice does not double the
      // handlers.
      uiItem.OnClick += OnClick;

      AdManager.Instance.OnRewardVideoSucces += OnRewardVideoSuccess;
      AdManager.Instance.OnRewardVideoFailed += OnRewardVideoFailed;

      infoPanel.OnLevelUp += OnLevelUp;

      // Отслеживаем изменения времени/таймера и срабатывания кнопки из со стороны игры
      LeanTween.addListener(gameObject, (int)EventType.refreshRewardButtonTime, RefreshTimeCallback);
      LeanTween.addListener(gameObject, (int)EventType.refreshRewardButtonValue, RefreshRewardCallback);
    }

    void OnDisable()
    {
      uiItem.OnClick -= OnClick;

      // Video handlers are only removed when an AdManager instance still exists.
      if (!AdManager.IsNull)
      {
        AdManager.Instance.OnRewardVideoSucces -= OnRewardVideoSuccess;
        AdManager.Instance.OnRewardVideoFailed -= OnRewardVideoFailed;
      }

      infoPanel.OnLevelUp -= OnLevelUp;

      // Удаляем слушателей ибо при выключении объекта с объектов слетают DELEGATE
      LeanTween.removeListener(gameObject, (int)EventType.refreshRewardButtonTime, RefreshTimeCallback);
      LeanTween.removeListener(gameObject, (int)EventType.refreshRewardButtonValue, RefreshRewardCallback);
    }

    void RefreshTimeCallback(LTEvent ev) { RefreshLastTime(); }
    void RefreshRewardCallback(LTEvent ev) { RefreshReward(); }

    void OnLevelUp(int lvl)
    {
      RefreshReward();
    }

    #endregion -=== CALLBACKS ===-

    #region -=== APPEARANCE`S METHODS ===-

    public void WannaShow()
    {
      // Already active or fading in, so a repeated request does not restart the fade.
      if (uiItem.enabled || fadingIn) return;
      fadingIn = true;

      // Tweens alpha from the dimmed value to 1 over 0.6 s, then enables the button through
      // AnimateValue.
      LeanTween.value(gameObject, alphaHelper.SetAlpha, startAlpha, 1f, 0.6f)
      .setEase(LeanTweenType.easeInOutQuad)
      .setOnComplete(AnimateValue);
    }

    public void WannaDeactivate()
    {
      if (!uiItem.enabled) return;
      uiItem.enabled = false;
      alphaHelper.SetAlpha(startAlpha);
    }

    // Анимация активации кнопки
    void AnimateValue()
    {
      // Clearing the flag lets a later WannaShow fade the button in again after it is deactivated.
      fadingIn = false;
      highlight.StartEffect(HighlightMode.highlight3);
      uiItem.enabled = true;
    }

    #endregion -=== APPEARANCE`S METHODS ===-

    #region -=== LOCAL METHODS ===-

    void RefreshLastTime()
    {
      RefreshReward();
      LastTime = DateTime.Now;
      Utils.SetDateTimePref("freeCoins_t_video", LastTime);
      Storage.Save();
    }

    #endregion -=== LOCAL METHODS ===-

    #region -=== EVENT HANDLERS ===-

    void OnClick()
    {
      // Disabling first stops further clicks from requesting more videos; RefreshLastTime also
      // refreshes the reward before the video plays.
      WannaDeactivate();
      RefreshLastTime();
      machine.SetAutoSpin(false, false);
      machine.WannaHideNeedCoins(true);

      AdManager.Instance.ShowRewardedVideo(AdManager.RewardedVideoSource.freeCoinsButton);
    }

    void OnRewardVideoSuccess(AdManager.AdProvider provider, AdManager.RewardedVideoSource source)
    {
      // The ad events are shared, so results for other video sources are ignored.
      if (source != AdManager.RewardedVideoSource.freeCoinsButton) return;

      RefreshLastTime();
      machine.AddCredits(reward, true);

      if (AdManager.Instance.rewardedVideoConfig.BoosterWanted)
      {
        windows.ShowWindow(WindowType.videoRewardBooster, null, null, null);
      }
    }

    void OnRewardVideoFailed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source)
    {
      if (source != AdManager.RewardedVideoSource.freeCoinsButton) return;
      // A failed video still resets the timer, the same as a success.
      RefreshLastTime();
    }
    #endregion -=== EVENT HANDLERS ===-

    /// <summary>
    /// Drops the component references after the base teardown.
    /// </summary>
    public override void OnDestroy()
    {
      base.OnDestroy();
      uiItem = null;
      alphaHelper = null;
      highlight = null;
    }
  }
}
