using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolvoTix
{
  /// <summary>
  ///  Zobrazuje ruzne napovedy zadane pres AddTooltip.
  /// </summary>
  public class CTooltipController : MonoBehaviour
  {
    [SerializeField]
    [Tooltip("Povinne. Objekt zobrazujici tooltipText napovedy.")]
    private Text tooltipText;

    [SerializeField]
    [Tooltip("Povinne. Pozadi napovedy.")]
    private Image tooltipBg;

    [SerializeField]
    [Tooltip("Velikost okraje ramecku napovedy")]
    private Vector2 borderSize = new Vector2(30f, 5f); // fixni velikost okraje

    [SerializeField]
    [Tooltip("Pruhlednost zobrazeneho textu")]
    private float alphaText = 1f;

    [SerializeField]
    [Tooltip("Pruhlednost zobrazeneho pozadi")]
    private float alphaBg = 0.5f;

    [SerializeField]
    [Tooltip("Doba prechodu zobrazeni/skryti napovedy")]
    private float fadeTime = 0.25f;

    /// <summary>
    /// Filled by AddTooltip and drained in Update; the hint being shown has already been dequeued.
    /// </summary>
    private Queue<STooltipData> waitingList;
    /// <summary>
    /// Set in Update when a hint is taken and cleared only when the background fade-out completes,
    /// so the next hint never starts mid-fade.
    /// </summary>
    private bool isShowing;
    public System.Action OnTooltipShowAction { get; set; }

    private Vector2 tooltipSize = new Vector2(); // fitovana velikost okraje

    /// <summary>
    /// Počet tooltipů s čekajících na zobrazení včetně tooltipu, kterej se právě zobrazuje
    /// </summary>
    public int QueueSize
    {
      get
      {
        // The hint on screen is no longer in the queue, so it is counted separately.
        if (isShowing)
          return waitingList.Count + 1;
        return waitingList.Count;
      }
    }

    /// <summary>
    /// Nastavi pruhlednost textu, pozadi a dobu prechodu napovedy.
    /// </summary>
    /// <param name="pAlphaText">The alpha text</param>
    /// <param name="pAlphaBg">The alpha background</param>
    /// <param name="pTweenTime">Time of tween</param>
    public void SetParams(float pAlphaText, float pAlphaBg, float pTweenTime)
    {
      // A zero or negative time rejects the whole call; the alpha values are then left unchanged
      // too.
      if (pTweenTime <= 0f)
      {
        CDebug.Log("Tooltip ma nulovy cas");
        return;
      }

      alphaText = pAlphaText;
      alphaBg = pAlphaBg;
      fadeTime = pTweenTime;

      // Alphas are clamped to 0..1, e.g. 1.4 becomes 1 and -0.2 becomes 0.
      if (pAlphaText > 1f)
        alphaText = 1f;
      else if (pAlphaText < 0f)
        alphaText = 0f;

      if (pAlphaBg > 1f)
        alphaBg = 1f;
      else if (pAlphaBg < 0f)
        alphaBg = 0f;
    }

    private void Awake()
    {
      CAssert.AutoCheck(this, EObjectsToCheck.All, EPublicFieldsSettings.All);
      // Both start fully transparent so the first fade-in starts from invisible.
      tooltipText.color = new Color(tooltipText.color.r, tooltipText.color.g, tooltipText.color.b, 0f);
      tooltipBg.color = new Color(tooltipBg.color.r, tooltipBg.color.g, tooltipBg.color.b, 0f);
      isShowing = false;
      waitingList = new Queue<STooltipData>();
    }

    // Update is called once per frame
    private void Update()
    {
      // At most one hint starts per frame, and only while none is showing.
      if (waitingList.Count > 0)
      {
        if (!isShowing)
        {
          isShowing = true;
          STooltipData tmp = waitingList.Dequeue();
          StartCoroutine(ShowTooltip(tmp));
        }
      }
    }

    /// <summary>
    /// Přidá napovědu do fronty na zobrazení
    /// </summary>
    /// <param name="pText">Text napovědy</param>
    /// <param name="pTime">Doba zobrazení</param>
    public void AddTooltip(string pText, float pTime = 4f)
    {
      STooltipData tmpData = new STooltipData(pText, pTime);
      AddTooltip(tmpData);
    }

    /// <summary>
    /// Přidá strukturu do fronty na zobrazení
    /// </summary>
    /// <param name="pTooltipData">Data pro tooltip</param>
    public void AddTooltip(STooltipData pTooltipData)
    {
      waitingList.Enqueue(pTooltipData);
    }

    private IEnumerator ShowTooltip(STooltipData pTooltipData)
    {
      // nastaveni textu napovedy
      tooltipText.text = pTooltipData.text;
      // Waiting one frame lets the layout update, so preferredWidth and preferredHeight reflect
      // the new text.
      yield return null;

      if (OnTooltipShowAction != null)
        OnTooltipShowAction();

      // priblizne spravne zvetseni ramecku
      tooltipSize.x = tooltipText.preferredWidth;
      // The frame is the text size plus the fixed border, e.g. a 200x40 text with the default
      // border gives 230x45.
      tooltipSize.y = tooltipText.preferredHeight;
      ((RectTransform)transform).sizeDelta = tooltipSize + borderSize;

      // FadeIn efect
      LeanTween.textAlpha(tooltipText.rectTransform, alphaText, fadeTime);
      LeanTween.alpha(tooltipBg.rectTransform, alphaBg, fadeTime);

      // The display time is counted from the start of the fade-in, so the fade-in is part of it.
      this.Timer(HideTooltip, pTooltipData.time, true);
    }

    // funkce pro zmizeni napovedy
    private void HideTooltip()
    {
      // FadeOut efect
      LeanTween.textAlpha(tooltipText.rectTransform, 0f, fadeTime);
      // Only the background tween clears the flag; it has the same duration as the text fade.
      LeanTween.alpha(tooltipBg.rectTransform, 0f, fadeTime).setOnComplete(() =>
      {
        isShowing = false;
      });
    }
  }
}
