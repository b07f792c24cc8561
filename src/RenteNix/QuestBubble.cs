/*
 * Shows a single quest in a pop-up. InitQuest fills in the target count, picks an icon by quest
 * type and places a coin after the reward. A coroutine, started on each enable, counts down to the
 * quest's end time once a second. The window's position, rotation and scale are captured once in
 * Awake and put back in OnEnable, because HideWindow shrinks the window, flies it toward the quest
 * button and then deactivates it. The OK button is hooked to HideWindow on enable and unhooked on
 * disable, so each showing holds one subscription.
 */
using UnityEngine;
using System.Collections;
using SolvoTix;

/// <summary>
/// prikaz indiviualnog questa
/// </summary>

namespace RenteNix
{
    public class QuestBubble : Window
    {
        [Space(10)]
        public tk2dSpriteCollectionData panelsCollection;
        public tk2dSpriteCollectionData questSymbolCollection;
        public tk2dSpriteCollectionData specialSymbolCollection;
        [Space(10)]
        public tk2dUIItem okButton;
        public tk2dSprite questIcon;
        public tk2dTextMesh questEndValue;
        public tk2dTextMesh reward;
        public tk2dSprite coin;
        public GameObject questButton;

        public tk2dTextMesh timeRemaining;

        /// <summary>
        /// Set by InitQuest and read by the countdown; while it is null the countdown stops without
        /// writing any text.
        /// </summary>
        InGameQuest quest;

        //default windopw settings, for animate 
        private Vector3 defaultPosition;
        private Quaternion defaultRotation;
        private Vector3 defaultScale;

        /// <summary>
        /// Handle of the running countdown, kept so a re-enable can stop the old loop before
        /// starting a new one.
        /// </summary>
        private Coroutine timeCoroutine = null;

        public override void Awake()
        {
            base.Awake();
            Libs.Assert.IsAssigned(okButton);
            Libs.Assert.IsAssigned(questEndValue);
            Libs.Assert.IsAssigned(questIcon);
            Libs.Assert.IsAssigned(reward);
            Libs.Assert.IsAssigned(coin);
            Libs.Assert.IsAssigned(panelsCollection);
            Libs.Assert.IsAssigned(questSymbolCollection);
            Libs.Assert.IsAssigned(specialSymbolCollection);
            Libs.Assert.IsAssigned(timeRemaining);

            // Captured before any hide animation has run, so these are the layout values the
            // window returns to each time it is enabled.
            defaultPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            defaultRotation = transform.rotation;
            defaultScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }

        public void InitQuest(InGameQuest quest)
        {
            this.quest = quest;
            // The end value is followed by an "x", so a quest needing 50 reads "50x".
            questEndValue.text = string.Format("{0}x", quest.GetEndValue());

            switch (quest.QuestInfo.type)
            {
                case "SPINS":
                    questIcon.SetSprite(panelsCollection, "btnSpin");
                    break;
                case "SYMBOLS":
                    string nameOfSymbol = quest.GetSpriteName();
                    
                    // The sprite name joins the quest's asset number and its symbol name: asset
                    // number 3 with symbol name "a" looks up "machine3_a" in the symbol
                    // collection.
                    questIcon.SetSprite(questSymbolCollection, string.Format("machine{0}_{1}", quest.AssetNumber , nameOfSymbol));
                    break;
                case "BONUS_GAMES":
                    questIcon.SetSprite(specialSymbolCollection, string.Format("bonus{0}", quest.AssetNumber));
                    break;
                // Any other type leaves the icon that was set before.
                default:
                    break;
            }

            reward.text = Utils.GetNumber(quest.GetReward());
            Bounds bounds = reward.GetEstimatedMeshBoundsForString(reward.text);
            Vector3 desiredPosition = Vector3.zero;
            // The coin's x is the right edge of the reward text (centre plus half width), plus
            // half the coin's own width, plus a gap of 2. A centre of 10, extents of 20 and a coin
            // 16 wide give 10 + 20 + 8 + 2 = 40.
            desiredPosition.x = bounds.center.x + bounds.extents.x + coin.GetSpriteSize().x / 2 + 2;
            desiredPosition.y = coin.transform.localPosition.y;
            desiredPosition.z = coin.transform.localPosition.z;
            coin.transform.localPosition = desiredPosition;
        }

        private IEnumerator SetTime()
        {
            // Reading quest only after the end of the frame lets a quest that is assigned later in
            // the same frame as the enable still be picked up.
            yield return new WaitForEndOfFrame();
            if (quest == null) yield break;
            // The end time is read once, so a different quest set while the loop runs does not
            // change it until the next enable restarts the coroutine.
            System.DateTime endTime = quest.EndTime;
            while (true)
            {
                if (quest == null) yield break;
                // Hours are the whole span's, on the quests' own clock, as the quest card shows them.
                System.TimeSpan diff = endTime.Subtract(Utils.Now());
                // Once the end time is reached the loop ends, and the last text written stays on
                // screen.
                if (diff.TotalSeconds <= 0)
                {
                    yield break;
                }
                // Total hours are cast to int so spans over a day keep counting up: 26 hours, 5
                // minutes and 9 seconds show as 26:05:09.
                timeRemaining.text = CTranslation.Instance.GetText("InGameQuests.Time") + string.Format("{0,2:00}:{1,2:00}:{2,2:00}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);
                yield return new WaitForSeconds(1f);
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();
            gm.FontObserver.RegisterText(timeRemaining);

            transform.position = defaultPosition;
            transform.rotation = defaultRotation;
            transform.localScale = defaultScale;
            // HideWindow turns the button off while the bubble animates away; it is turned back on
            // here for the next showing.
            okButton.enabled = true;

            okButton.OnClick += HideWindow;
            // Either way exactly one countdown runs after enabling, because the old one is stopped
            // first and two loops never write the text at once.
            if (timeCoroutine == null)
            {
                timeCoroutine = StartCoroutine(SetTime());
            }
            else
            {
                StopCoroutine(timeCoroutine);
                timeCoroutine = StartCoroutine(SetTime());
            }
        }

        public override void OnDisable()
        {
            // The text is unregistered only while the GameManager singleton still exists.
            if (!CSingleton<GameManager>.IsNull) gm.FontObserver.UnregisterText(timeRemaining);
            
            base.OnDisable();
            okButton.OnClick -= HideWindow;
            if (timeCoroutine != null)
                StopCoroutine(timeCoroutine);
        }

        public override void HideWindow()
        {
            // Turning off the base movement lets the tweens below animate the hide instead;
            // OnWindowHidden turns it back on when they finish.
            useBaseMovement = false;
            base.HideWindow();
            okButton.enabled = false;
            tk2dCameraAnchor cameraAnchor = this.gameObject.GetComponent<tk2dCameraAnchor>();
            // The camera anchor is destroyed before the tweens start, and nothing in this class
            // adds it back.
            Destroy(cameraAnchor);

            // Three 0.6-second ease-out tweens run together, moving the window onto the quest
            // button and shrinking it to a tenth of its size. Only the scale tween's completion
            // deactivates the object and reports the window hidden.
            LeanTween.moveX(this.gameObject, questButton.transform.position.x, 0.6f)
                .setEase(LeanTweenType.easeOutQuad);
            LeanTween.moveY(this.gameObject, questButton.transform.position.y, 0.6f)
                .setEase(LeanTweenType.easeOutQuad);
            LeanTween.scale(this.gameObject, new Vector3(0.1f, 0.1f, 1f), 0.6f)
                .setEase(LeanTweenType.easeOutQuad)
                .setOnComplete(() =>
            {
                this.gameObject.Deactivate();
                OnWindowHidden();
            });
        }

        public override void OnWindowHidden()
        {
            base.OnWindowHidden();
            useBaseMovement = true;
        }
    }

}
