/*
 * Runs a wheel bonus round in which each spin's result is chosen before the wheel turns. Awake
 * sets the spin budget, and InitWinValues picks a target item from wantedItemsCoins, favouring
 * bigger wins when the game manager wants a bonus win. StartRotate turns the wheel toward that
 * target. Tween angles pass through RotateWheelOutsideTween into a shared vector that FixedUpdate
 * applies. When the tween ends, WannaShowPanels uses up the spin and counts up actualWin. It then
 * either re-arms the buttons with a new target or, on the last spin, shows the machine and hands
 * off to ShowWinAndEnd. Closing runs HideGame, the Hide coroutine and then ShowWindow(false).
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolvoTix;
using System.Linq;
using Random = UnityEngine.Random;
using Libs;

namespace RenteNix
{
public class BonusGameJukeBox : WindowGame
{
    // animation
    private float arrowPos = 384;
    private float animTime = 0.6f;
    private float lightTime = 0.2f;
    private float wheelPos;

    // prefabs
    public AudioAction wheelAudioAction;
    public GameObject wheel;
    public GameObject wheelBack;
    public tk2dUIItem startButton;

    [SerializeField]
    private JukeBoxWheelItem wannaFindObject;

    public tk2dTextMesh  actualWinText; // shows win of round
    public tk2dTextMesh  spinsLeftText; // shows spins left

    private string        spinsWordText;

    // other
    private int           spinsLeft;
    /// <summary>
    /// Set by the first ShowPanels call, so later calls return at once.
    /// </summary>
    private bool panelsShown;

    private float rotateAngle = 0;

    private float          coinsAvg;

    public JukeBoxWheelItem wheelItemPrefab;

    /// <summary>
    /// Candidate spin targets, filled by SetWheelItem with every non-zero item; being a public
    /// list, Unity may also serialize entries set in the inspector. InitWinValues sorts it from
    /// biggest to smallest win.
    /// </summary>
    public List<JukeBoxWheelItem> wantedItemsCoins = new List<JukeBoxWheelItem>();

    private double actualWin = 0;

    /// <summary>
    /// One-shot callback that OnHidden runs and then clears.
    /// </summary>
    private System.Action OnShowActionEnd;

    /// <summary>
    /// Wheel angle written by the tween and applied in FixedUpdate; lastRotationValue holds the
    /// lowest angle accepted so far.
    /// </summary>
    private Vector3 vectorHolderForFixedUpdate;
    private float lastRotationValue;

    public override void Start ()
    {
        base.Start();

        Assert.IsAssigned (wheelAudioAction);
        Assert.IsAssigned (wheel);
        Assert.IsAssigned (wheelBack);
        Assert.IsAssigned (wheelItemPrefab);
        Assert.IsAssigned (startButton);

        // Seeding from the wheel stops FixedUpdate from snapping it to zero before the first spin.
        vectorHolderForFixedUpdate = wheel.transform.eulerAngles;
    }

    public override void Awake ()
    {
        base.Awake ();

		// Four spins when opened from the daily bonus, otherwise the scatter count of the
		// triggering spin truncated to int.
		spinsLeft = GameManagerStatics.dailyBonusLoadBonusGame ? 4 : (int)gm.lastBonusGameScatterNum;

        actualWin               = 0;

        actualWinText.text      = Utils.GetNumber ((long)actualWin, 9);
        spinsLeftText.text      = CTranslation.Instance.GetText ("BonusWheel.Spins", spinsLeft);

        InitWinValues ();

        Assert.IsAssigned (wannaFindObject);

        SoundManager soundManager = CSingleton<SoundManager>.Instance;
    }

	public override void OnEnable()
	{
		base.OnEnable ();

		// Paired with the unregister in OnDisable.
		gm.FontObserver.RegisterText(spinsLeftText);
	}

    protected override void InitWinValues()
    {
        // The bonus game data is looked up by gameName once and then reused.
        if (bgi == null)
        {
            bgi = gm.bonusGames [gameName];
        }

        // num of items in wheel
        int itemsCount = 12;

        // Example: a bet of 100 with betCoefficient 30 gives winBase 3000, so the rounding step is
        // 50; winBase/3 and winBase/4 are 1000 and 750 by integer division before
        // Utils.RoundToNumber.
        long winBase             = (long)gm.lastSpinBet * bgi.betCoefficient;
        long roundOffValue       = winBase > 1000 ? 50 : 10;
        long maxNumbers          = Utils.RoundToNumber (winBase / 3, roundOffValue);
        long mediumNumbers       = Utils.RoundToNumber (winBase / 4, roundOffValue);

        // wheel items
        List<long> coinsValues = new List<long>();

        // four exact win values
        coinsValues.Add (winBase);
        coinsValues.Add (Utils.RoundToNumber (maxNumbers, roundOffValue));
        coinsValues.Add (mediumNumbers);
        coinsValues.Add (0);

        int numOfNormalItems = itemsCount - coinsValues.Count;

        // rest are random small numbers
        for (int i = 0; i < numOfNormalItems; i++)
        {
            // The eight remaining values are random between the minimal bet and mediumNumbers,
            // rounded with the same step.
            coinsValues.Add (Utils.RoundToNumber (Utils.Random((int)gm.MinimalBet, mediumNumbers), roundOffValue));
        }

        int sum = 0;

        // Each long is converted to int and summed into an int; coinsAvg then divides the
        // twelve-value total by eleven, so a total of 6600 gives 600.
        foreach (int item in coinsValues) {
            sum += item;
        }

        coinsAvg = (float)sum / (coinsValues.Count - 1);

        // angle between items
        float wheelItemAngle = 360f / itemsCount;

        // angle between coins items
        List<int> angles = new List<int> ();

        angles.Add (0);
        angles.Add (6);

        angles.Clear();

		// Sorted by winAmount in descending order, so low indices hold the biggest wins.
		wantedItemsCoins.Sort(delegate(JukeBoxWheelItem f, JukeBoxWheelItem n)
			{
				return n.winAmount.CompareTo(f.winAmount);
			});

        int middle =  wantedItemsCoins.Count / 2;

        // Random.Range with ints excludes its upper bound. With 8 candidates middle is 4, so a
        // wanted win picks index 0 to 4 and any other spin picks 5 to 7.
        int wantedItemIndex = gm.WinActionWanted(WinAction.bonusGame) 
            ? UnityEngine.Random.Range (0, middle + 1)
            : UnityEngine.Random.Range (middle + 1, wantedItemsCoins.Count);
        
        wannaFindObject = wantedItemsCoins [wantedItemIndex];
    }

    private void SetWheelItem(int ind, float angle, int am, bool isMax)
    {
        float radius = 200;

        // Items sit on a circle of radius 200, spaced by angle; index 0 lands at (0, 200) because
        // Sin(0) is 0 and Cos(0) is 1.
        float x = radius * Utils.Sin(ind * angle);
        float y = radius * Utils.Cos(ind * angle);

        JukeBoxWheelItem wh = Instantiate (wheelItemPrefab);
        wh.name = "wheelItem_" + ind;
        wh.transform.parent = wheel.transform;
        wh.transform.localPosition = new Vector3 (x, y, -0.2f);
        // Each item is turned by 270 minus its placement angle, so with 30-degree spacing item 3
        // is turned 180 degrees.
        wh.transform.Rotate (0, 0, 270 - ind*angle);

         // Zero-value items are left out of the targets, so no spin is aimed at them.
         if (am != 0)
         {
             wantedItemsCoins.Add (wh);
         }

        wh.SetItem (am, isMax);
    }

    private void WannaShowSlots()
    {
        ShowSlots (true, OnHidden, 0);
    }

    private void OnHidden()
    {
        // Cleared after the call, so a repeated hide cannot fire it twice.
        if (OnShowActionEnd != null)
        {
            OnShowActionEnd ();
            OnShowActionEnd = null;
        }

        OnWindowHidden();

        // The window object is destroyed only after OnWindowHidden has run.
        Destroy (gameObject);
    }

    private IEnumerator Hide()
    {
        // give few moments before closing and then close it

        float tm = wannaFindObject.winAmount <= 0 ? 0.02f : lightTime;

        // Before the win banner or the close, a losing target waits 0.02 s plus lightTime and a
        // winning one waits lightTime twice.
        yield return new WaitForSeconds (tm);

        yield return new WaitForSeconds (lightTime);

        if(wannaFindObject.winAmount > 0)
        {
            bool wait = true;

            winBonusEffect.ShowYouWin (winBonusTime, Utils.GetNumberWithSign ((long)actualWin), 
                delegate
                {

                    wait = false;
                });

            // Polled once per frame until ShowYouWin calls back; the window does not close before
            // that.
            while (wait)
            {
                yield return new WaitForEndOfFrame ();
            }

        }

        ShowWindow(false);
    }

    private void HideGame()
    {
        // Both buttons are disabled so that no spin or second close can start while the hide
        // sequence runs.
        startButton.enabled = false;
        clsButton.enabled = false;

        StartCoroutine(Hide());
    }


    private void StartRotate()
    {
        if (spinsLeft == 1)
        {
            spinsLeftText.text = CTranslation.Instance.GetText ("BonusWheel.Spin", spinsLeft);
        }
        else
        {
            spinsLeftText.text = CTranslation.Instance.GetText ("BonusWheel.Spins", spinsLeft);
        }

        startButton.enabled = false;
        Transform nt = startButton.transform.Find ("normal");
        // The start button's normal sprite is dimmed to 0.3 alpha while the wheel turns, and
        // WannaShowPanels restores it to 1.
        if (nt) nt.gameObject.Get2dSprite ().SetAlpha (0.3f);
        clsButton.enabled = false;

        int netRevS = 2;
        float downSpinTime = 0;

        // calculate angle
        float angle;
        // RotateWheel subtracts this angle from the wheel's z, so the target's world z always ends
        // at 6 degrees. Example: a target at 90 gives 810; the wheel turns back 804 degrees and
        // the target ends at 90 - 810 + 6 = -714, which is 6 degrees.
        float initialRotation = wannaFindObject.transform.rotation.eulerAngles.z;
        angle = initialRotation + netRevS * 360; // netRevS = net revolutions / spins

        // rotate
        rotateAngle = angle;
        RotateWheel (rotateAngle);

        PlayEndLoop ();
    }

    private void RotateWheel(float degree)
    {
        float initialRotation = wheel.transform.eulerAngles.z;
        lastRotationValue = initialRotation;
        // Tweens from the current z down to z minus degree plus 6 over 3.2 s with ease-out;
        // completion continues in WannaShowPanels.
        LeanTween.value(wheel, delegate(float phase)
            {
                RotateWheelOutsideTween(phase);
            }, initialRotation, initialRotation - degree + 6, 3.2f
                        ).setEase (LeanTweenType.easeOutQuad).setOnComplete (delegate()
            {
                WannaShowPanels ();
            });
    }

    private void RotateWheelOutsideTween(float newRotationValue)
    {
        // Only lower angles are accepted, so the wheel turns one way even if a tween sample
        // repeats or rises.
        if (newRotationValue < lastRotationValue)
        {
            vectorHolderForFixedUpdate = new Vector3(0, 0, newRotationValue);
            lastRotationValue = newRotationValue;
        }
    }

    public void FixedUpdate()
    {
        // This runs every physics step, so it overwrites any rotation set on the wheel elsewhere.
        wheel.transform.localEulerAngles = vectorHolderForFixedUpdate;
    }

    private void PlayEndLoop()
    {
        wheelAudioAction.Stop ();

        // Looping is switched off so the end clip plays once.
        wheelAudioAction.GetComponent<AudioSource>().loop = false;


        wheelAudioAction.PlayClip("bonusWheelEnd");
    }

    private IEnumerator PunchSpinText()
    {
        yield return new WaitForSeconds (0.5f);

        LeanTween.scale (spinsLeftText.gameObject, Vector3.one * 0.8f, 0.6f).setEase (LeanTweenType.punch);

        yield return new WaitForSeconds (0.15f);

        // Reads spinsLeft after the punch starts, so the label shows the count already raised by
        // the extra spin.
        if (spinsLeft == 1)
        {
            spinsWordText = CTranslation.Instance.GetText ("BonusWheel.Spin", spinsLeft);
        }
        else
        {
            spinsWordText = CTranslation.Instance.GetText ("BonusWheel.Spins", spinsLeft);
        }

        spinsLeftText.text = spinsWordText;
    }

    private void WannaShowPanels()
    {
        // Every stop uses up one spin.
        spinsLeft--;

        if (wannaFindObject.winAmount == -1) // if +1 spin
        {
            if (spinsLeft == 1)
            {
                spinsWordText = CTranslation.Instance.GetText ("BonusWheel.Spin", spinsLeft);
            }
            else
            {
                spinsWordText = CTranslation.Instance.GetText ("BonusWheel.Spins", spinsLeft);
            }

            spinsLeftText.text = spinsWordText;

            // Adding two after the decrement nets one extra spin. With 3 spins before the stop,
            // the label shows 2, the count becomes 4, and PunchSpinText then displays 4.
            spinsLeft += 2;

            StartCoroutine (PunchSpinText ());
        }
		
		// sound and behaviour
		wheelAudioAction.Stop();
		
		if(wannaFindObject.winAmount != -1)
		{
        	wannaFindObject.ShowWinEffect(null);
		}
		
		if(spinsLeft > 0)
		{
            if(wannaFindObject.winAmount != -1)
            {
                if (spinsLeft == 1)
                {
                    spinsWordText = CTranslation.Instance.GetText ("BonusWheel.Spin", spinsLeft);
                }
                else
                {
                    spinsWordText = CTranslation.Instance.GetText ("BonusWheel.Spins", spinsLeft);
                }

				spinsLeftText.text = spinsWordText;
            }
			
			if(wannaFindObject.winAmount != -1)
			{
				// A stop is worth its item value times the current bet, counted up over 0.6 s; the
				// tween runs over 0..1 so the total stays in double precision.
				double winFrom = actualWin, winTo = actualWin + wannaFindObject.winAmount * (int)gm.ActualBet;
				LeanTween.value (gameObject, t => SetWinValue(winFrom + (winTo - winFrom) * t), 0f, 1f, 0.6f);
			}
			
        	startButton.enabled = true;
        	Transform t = startButton.transform.Find ("normal");
        	if (t) t.gameObject.Get2dSprite ().SetAlpha (1f);
			clsButton.enabled = true;
			
		
			// The next target is drawn with the same rule as in InitWinValues.
			int middle =  wantedItemsCoins.Count / 2;

            int wantedItemIndex = gm.WinActionWanted(WinAction.bonusGame) 
                ? UnityEngine.Random.Range (0, middle + 1)
                : UnityEngine.Random.Range (middle + 1, wantedItemsCoins.Count);
            
            wannaFindObject = wantedItemsCoins [wantedItemIndex];

            return;
        }

		// if its last round
        spinsLeftText.text = CTranslation.Instance.GetText ("BonusWheel.Spins", spinsLeft);


        double lastFrom = actualWin, lastTo = actualWin + wannaFindObject.winAmount * (int)gm.ActualBet;
        // ShowPanels waits for the count-up to finish, so actualWin holds the final total when
        // ShowWinAndEnd credits it.
        LeanTween.value (gameObject, t => SetWinValue(lastFrom + (lastTo - lastFrom) * t), 0f, 1f, 0.6f).setOnComplete (CallShowPanels);

    }

    private void CallShowPanels()
    {
        ShowPanels (ShowWinAndEnd);   
    }

    private void SetWinValue(double winValue)
    {
        // Flooring keeps the displayed and credited win a whole number.
        actualWin = Math.Floor(winValue);
        actualWinText.text      = Utils.GetNumber ((long)actualWin, 9);
    }

    /// <summary>
    /// with animation
    /// </summary>
    private void ShowPanels(System.Action OnEnd)
    {
        if(panelsShown)
        {
            return;
        }
        
        panelsShown     = true;
        
		if(OnEnd == null)
		{
    	    ShowCloseButton();
		}
        ShowMachine(true, false, false, OnEnd);
    }

    private void HideGameDelayed()
    {   
        // Leaves the result on screen for 2 s before HideGame starts the close sequence.
        LeanTween.delayedCall (2f, HideGame);
    }

    private void AddDiamondsAndEnd(int amount)
    {
        // Adds amount as experience on the info panel, then schedules the same delayed close as a
        // win.
        infoPanel.AddExperience (amount);
        HideGameDelayed ();

    }

    private void ShowWinAndEnd()
    {
        // ak je 0 to aj tak mora ostat mrak
        CheckShowActualWin((long)actualWin);

        // With a zero win only CheckShowActualWin runs; no credits are added and no close is
        // scheduled here.
        if (actualWin > 0) 
        {
            CheckAddCredits ((long)actualWin);
            HideGameDelayed ();
        }
    }

    public override void OnDisable ()
	{
		// Skips the unregister when the GameManager singleton is already gone.
		if(!CSingleton < GameManager>.IsNull)
		{
			gm.FontObserver.UnregisterText(spinsLeftText);
		}

        base.OnDisable ();
	}

	public override void OnDestroy()
	{
        base.OnDestroy ();

        // References are dropped here, and ClearItems empties the target list.
        machine                 = null;
        wannaFindObject         = null;
        OnShowActionEnd         = null;

        wheelItemPrefab         = null;
        wannaFindObject      = null;

        wheel = null;
        wheelBack = null;
        
        wantedItemsCoins.ClearItems();
	}

	public override void OnShowDone()
	{
		base.OnShowDone ();
	}
}
}
