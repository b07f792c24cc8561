/*
 * Runs a pinball bonus variant in which a rope launcher sets the shot strength. Awake sets the
 * launch tuning, and Start hides decorative sprites and labels four value triggers with
 * multipliers from ConfigGame.mexicoPinballCoeffs. Holding the button runs ButtonDown, which
 * raises the rope and builds strength. OnButtonUp clamps the strength and starts ropeDrop, which
 * lowers the rope and pipe, calls Shoot, then returns both to rest. When a ball reaches a value
 * trigger, OnValueTriggered stops further triggering and CheckTrigger shows the coin effect and
 * lets the ball drop.
 */
using UnityEngine;
using SolvoTix;
using System.Collections;
using System.Collections.Generic;
using Libs;

namespace RenteNix
{
public class BonusGameMexicoPinball : BonusGamePinball {

    [Header("Mexico")]
    [Space(10)]
    public tk2dSprite logo;
    public tk2dSprite sideRope;
    public tk2dSprite gearTop;

    public GameObject middleLeftValueTrigger;

    //rotator
    public GameObject mainRope;
    public GameObject pipe;
    public List<tk2dSprite> nachos = new List<tk2dSprite>();

    public override void Awake()
    {
        Assert.IsAssigned (logo);
        Assert.IsAssigned (sideRope);
        Assert.IsAssigned (gearTop);

        // Launch tuning is assigned before base.Awake runs: initial strength 5000, a cap of 15000,
        // and 7000 added per second while the button is held.
        initStrength = 5000f;
        maxStrength = 15000f;
        deltaStrength = 7000f;
        shootDirection = Vector2.down;
        initPosition = 250f;

        base.Awake();
    }

    protected override void Asserts()
    {
        Assert.IsAssigned (sidePanel);
        Assert.IsAssigned (bottomPanel);
        Assert.IsAssigned (pins);
        Assert.IsAssigned (valueMultipliers);
        Assert.IsAssigned (displaySprite);
        Assert.IsAssigned (coinEffect);
        Assert.IsAssigned (infoBoxHighLight);
        Assert.IsAssigned (shootButton);
        Assert.IsAssigned (shootButtonNormalSprite);
        Assert.IsAssigned (shootButtonActiveSprite);
        Assert.IsAssigned (shootButtonNormalText);
        Assert.IsAssigned (shootButtonActiveText);
        Assert.IsAssigned (tubeExitCollider);
        Assert.IsAssigned (bottomTubeExitCollider);
        Assert.IsAssigned (biggestValueTrigger);
        Assert.IsAssigned (middleValueTrigger);
        Assert.IsAssigned (lowestValueTrigger);
        Assert.IsAssigned (ballSpawnPosition);
        Assert.IsAssigned (ballPrefab);
        Assert.IsAssigned (numOfTriesNormal);
        Assert.IsAssigned (numOfTriesActive);
        Assert.IsAssigned (displayValueText);
    }

    public override void Start()
    {
        base.Start();

        foreach (var nacho in nachos)
        {
            nacho.SetAlpha (0f);
        }

        logo.SetAlpha (0f);
        sideRope.SetAlpha (0f);
        // Rest position of the rope; ropeDrop brings it back to y -185 after each shot.
        mainRope.transform.localPosition = new Vector3(-25f, -185f, 0.1f);

        var t = biggestValueTrigger.GetComponent<tk2dTextMesh>();
        Assert.IsAssigned (t);
        // The labels read the config array out of order: biggest shows x10 (index 3), middle x3
        // (index 2), middle-left x5 (index 1) and lowest x7 (index 0), matching the multipliers
        // CheckTrigger passes to ShowCoinEffect.
        t.text = "x" + ConfigGame.mexicoPinballCoeffs[3];

        // The middle, middle-left and lowest triggers can have several text children, and each one
        // gets the label.
        var lst = middleValueTrigger.GetComponentsInChildren<tk2dTextMesh>();
        Assert.IsAssigned (t);
        foreach (var item in lst)
        {
            item.text = "x" + ConfigGame.mexicoPinballCoeffs[2];
        }
        lst = middleLeftValueTrigger.GetComponentsInChildren<tk2dTextMesh>();
        Assert.IsAssigned (t);
        foreach (var item in lst)
        {
            item.text = "x" + ConfigGame.mexicoPinballCoeffs[1];
        }
        lst = lowestValueTrigger.GetComponentsInChildren<tk2dTextMesh>();
        Assert.IsAssigned (t);
        foreach (var item in lst)
        {
            item.text = "x" + ConfigGame.mexicoPinballCoeffs[0];
        }

    }
    /// <summary>
    /// All four value triggers are handled the same way. The ball stops triggering further values,
    /// and passing false to IgnoreCollision turns collisions between the ball and the bottom tube
    /// exit collider back on.
    /// </summary>
    public override void OnValueTriggered(Ball ball, GameObject trigger)
    {
        if (trigger == biggestValueTrigger)
        {
            ball.CanTrigger = false;
            Physics2D.IgnoreCollision(ball.BallCollider, bottomTubeExitCollider, false);
        }
        if (trigger == middleValueTrigger)
        {
            ball.CanTrigger = false;
            Physics2D.IgnoreCollision(ball.BallCollider, bottomTubeExitCollider, false);
        }
        if (trigger == lowestValueTrigger)
        {
            ball.CanTrigger = false;
            Physics2D.IgnoreCollision(ball.BallCollider, bottomTubeExitCollider, false);
        }
        if (trigger == middleLeftValueTrigger)
        {
            ball.CanTrigger = false;
            Physics2D.IgnoreCollision(ball.BallCollider, bottomTubeExitCollider, false);
        }

    }
    
    /// <summary>
    /// Shows the coin effect with the trigger's multiplier, then zeroes the ball's velocity and
    /// sets gravity scale 5 and mass 1, so the ball falls from the trigger.
    /// </summary>
    public override void CheckTrigger(GameObject start, GameObject trigger)
    {
        // A start object without a Rigidbody2D still gets the coin effect; only the physics change
        // is skipped.
        Rigidbody2D rb = start.GetComponent<Rigidbody2D>();

        if (trigger == biggestValueTrigger)
        {
            ShowCoinEffect(start, ConfigGame.mexicoPinballCoeffs[3], 7);

            if (rb != null)
            {
                rb.gravityScale = 5;
                rb.velocity = Vector3.zero;
                rb.mass = 1;
            }
        }

        if (trigger == middleValueTrigger)
        {
            ShowCoinEffect(start, ConfigGame.mexicoPinballCoeffs[2], 5);

            if (rb != null)
            {
                rb.gravityScale = 5;
                rb.mass = 1;
                rb.velocity = Vector3.zero;
            }
        }

        if (trigger == middleLeftValueTrigger)
        {
            ShowCoinEffect(start, ConfigGame.mexicoPinballCoeffs[1], 4);
            if (rb != null)
            {
                rb.gravityScale = 5;
                rb.velocity = Vector3.zero;
                rb.mass = 1;
            }
        }

        if (trigger == lowestValueTrigger)
        {
            ShowCoinEffect(start, ConfigGame.mexicoPinballCoeffs[0], 3);

            if (rb != null)
            {
                rb.gravityScale = 5;
                rb.velocity = Vector3.zero;
                rb.mass = 1;
            }
        }
    }

    private void Update()
    {
        // Each nacho turns 30 degrees per second about z and is wrapped back by 360 once its angle
        // reaches 360.
        for (int i = 0; i < nachos.Count; i++)
        {
            Quaternion rotation = nachos[i].transform.localRotation;
            if (rotation.eulerAngles.z >= 360) nachos[i].transform.localRotation = Quaternion.Euler(nachos[i].transform.localRotation.eulerAngles - new Vector3(0,0,360));
            nachos[i].transform.localRotation = Quaternion.Euler(nachos[i].transform.localRotation.eulerAngles + new Vector3(0, 0, 30 * Time.deltaTime));
        }
    }

    protected override void DeactivateButton()
    {
        base.DeactivateButton();
        // The top gear is visible only while the shoot button is active.
        gearTop.SetAlpha (0);
    }

    protected override void ActivateButton()
    {
        base.ActivateButton();
        gearTop.SetAlpha (1);
    }

    protected override void HideSlots()
    {
        // Hiding shows the close button and hides the machine before the slots; OnHidden reverses
        // both.
        ShowCloseButton(true);
        ShowMachine (false, false, false, null);
        ShowSlots (false, OnSlotsHidden);
    }

    protected void OnHidden()
    {
        ShowMachine (true, false, false, null);   
        ShowSlots (true, OnSlotsShown);
    }

    protected override IEnumerator ButtonDown()
    {
        buttonReleased = false;
        // 385 is the rope's travel from its rest y of -185 to the stop at 200. The strength gained
        // over a full climb therefore equals maxStrength: the rope rises about 180 units per
        // second and reaches the top in about 2.1 s.
        float difference = 385 / maxStrength;

        // Stops when the button is released or the rope reaches y 200; strength keeps only what
        // was added before that.
        while (!buttonReleased && mainRope.transform.localPosition.y < 200f)
        {
            strength += Time.deltaTime * deltaStrength;
            mainRope.transform.localPosition += Vector3.up * difference * Time.deltaTime * deltaStrength;
            gearTop.transform.Rotate(Vector3.back, 10);
            yield return new WaitForEndOfFrame();
        }
    }
    protected override void OnButtonUp()
    {
        // Ignored when no tries remain or the shoot button is disabled.
        if (numOfTries > 0 && shootButton.enabled)
        {
            buttonReleased = true;

            // The clamp keeps a hold past the cap from shooting harder than maxStrength.
            strength = strength > maxStrength ? maxStrength : strength;

            StartCoroutine (ropeDrop());
        }
    }

    private IEnumerator ropeDrop()
    {
        // The drop runs at three times the climb speed, down to y -210.
        float difference = 385 / maxStrength;
        while (mainRope.transform.localPosition.y > -210)
        {
            mainRope.transform.localPosition += Vector3.down * Time.deltaTime * deltaStrength * difference * 3;
            // Once the rope is below its rest height, the pipe is pushed down too, but not past y
            // 100.
            if (mainRope.transform.localPosition.y <= -185)
            {
                if(pipe.transform.localPosition.y > 100)
                {
                    pipe.transform.localPosition += Vector3.down * Time.deltaTime * deltaStrength * difference * 3;
                }
            }
            gearTop.transform.Rotate(Vector3.forward, 30);

            yield return new WaitForEndOfFrame();
        }

        // The ball is launched only after the rope has fully dropped.
        Shoot();

        // The rope and pipe then rise at climb speed back to their rest heights of -185 and 125.
        while (mainRope.transform.localPosition.y < -185 || pipe.transform.localPosition.y < 125)
        {
            if(mainRope.transform.localPosition.y < -185)
            {
                mainRope.transform.localPosition += Vector3.up * Time.deltaTime * deltaStrength * difference;
            }
            if(pipe.transform.localPosition.y < 125)
            {
                pipe.transform.localPosition += Vector3.up * Time.deltaTime * deltaStrength * difference;
            }

            gearTop.transform.Rotate(Vector3.back, 10);

            yield return new WaitForEndOfFrame();
        }
    }
}
}
