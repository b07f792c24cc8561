/*
 * A row in the tournament history list. Set fills the texts from a UserTournamentInfo and shows a
 * claim button in place of the played date when the entry has a win. Clicking claim starts the
 * Tournaments.Instance.HitForGetWin coroutine with HasWin as its callback. On success HasWin swaps
 * the button back to the date, adds the win to credits through the HomeController and plays a
 * particle effect; on failure it re-enables the button and fades in an error message.
 * CheckActivation hides rows scrolled far from itemsObject.
 */
using UnityEngine;
using System;

namespace RenteNix
{
    public class TournamentHistoryItem : MonoBehaviourGM
    {
        [Space(10)]
        public TournamentsMenuWindow tournamentWindow;
        public Transform itemsObject;
        public GameObject CFX_EffectPrefab;

        [Space(10)]
        public Color unlightghtenedColor;

        public tk2dTextMesh nameText;
        public tk2dTextMesh playedText;
        public tk2dTextMesh positionText;
        public tk2dTextMesh prizesText;

        [Space(10)]
        public tk2dUIItem claimButton;

        public AlphaHelper errorMessage;

        /// <summary>
        /// Entry given to Set. Claim and HasWin read its tournamentId, position and win, so Set
        /// must run before the claim button can be used.
        /// </summary>
        private UserTournamentInfo uti;

        void Awake()
        {
            Libs.Assert.IsAssigned(tournamentWindow);
            Libs.Assert.IsAssigned(nameText);
            Libs.Assert.IsAssigned(playedText);
            Libs.Assert.IsAssigned(positionText);
            Libs.Assert.IsAssigned(prizesText);
            Libs.Assert.IsAssigned(claimButton);
            Libs.Assert.IsAssigned(errorMessage);
        }

        void OnEnable()
        {
            claimButton.OnClick += Claim;
        }

        void OnDisable()
        {
            claimButton.OnClick -= Claim;
        }

        private bool lastActivated = true;
        protected float visibleBorder = 300f;
        /// <summary>
        /// Converts the row's world position into itemsObject's local space and keeps it active
        /// only while that y lies within ±visibleBorder. For example, y = -350 against a border of
        /// 300 deactivates it. lastActivated starts true, so the first out-of-range call really
        /// switches the row off. SetActive runs only on a change, and deactivation also unbinds
        /// Claim through OnDisable.
        /// </summary>
        public bool CheckActivation()
        {
            Vector3 relativePos = itemsObject.InverseTransformPoint(transform.position);
            float y = relativePos.y;
            bool activated = (y >= -visibleBorder && y <= visibleBorder);

            if (activated != lastActivated){
                gameObject.SetActive(activated);
                lastActivated = activated;
            }
            return activated;
        }

        public void Set(int idx, UserTournamentInfo ti)
        {
            uti = ti;
            MachineInfo machineInfo = gm.GetMachineInfoByAssetNum(ti.automatId);
            nameText.text = Utils.GetShortenedText(machineInfo.name, 22);

            // Odd indices get unlightghtenedColor and a disabled renderer, so rows alternate. For
            // example, idx 3 is dimmed and idx 4 keeps its defaults.
            if (idx % 2 != 0)
            {
                nameText.SetColor(unlightghtenedColor);
                playedText.SetColor(unlightghtenedColor);
                positionText.SetColor(unlightghtenedColor);
                prizesText.SetColor(unlightghtenedColor);
                GetComponent<Renderer>().enabled = false;
            }

            DateTime dt = Utils.TimeStampToDateTime(ti.finish);
            // A win shows the claim button and hides the played date; the two never show together.
            claimButton.gameObject.SetActive(ti.hasWin);
            playedText.gameObject.SetActive(!ti.hasWin);
            // A finish time falling today shows the full DateTime.ToString() value; any other day
            // shows only the short date.
            if (DateTime.Today == dt.Date)
            {
                playedText.text = dt.ToString();
            }
            else
            {
                playedText.text = dt.ToShortDateString();
            }
            positionText.text = Utils.GetNumber(ti.position);
            prizesText.text = Utils.GetNumberWithSign(ti.win);
        }

        private void Claim()
        {
            // Disabled while the request is pending so it cannot be sent twice; HasWin re-enables
            // it only on failure.
            claimButton.enabled = false;
            StartCoroutine(Tournaments.Instance.HitForGetWin(uti.tournamentId, uti.position, uti.win, HasWin));
        }

        private void ShowErrorMessage()
        {
            // Returns early if the message is already visible, so repeated failures do not restart
            // its fade.
            if (errorMessage.gameObject.activeSelf)
                return;

            errorMessage.Show(HideErrorMessage, 0.6f);
        }

        private void HideErrorMessage()
        {
            // The delayed hide is bound to errorMessage's GameObject, which lets OnDestroy cancel
            // it with LeanTween.cancel on that object.
            LeanTween.delayedCall(errorMessage.gameObject, 1, errorMessage.WannaHide);
        }

        /// <summary>
        /// Callback from HitForGetWin. A failure leaves uti untouched so the player can claim
        /// again.
        /// </summary>
        private void HasWin(bool isOK)
        {
            if (!isOK)
            {
                claimButton.enabled = true;
                ShowErrorMessage();
                return;
            }
            if (uti == null) return;
            claimButton.gameObject.Deactivate();
            playedText.gameObject.Activate();
            // Passes -1 to the window's RefreshWinNum once per successful claim.
            tournamentWindow.RefreshWinNum(-1);
            HomeController hc = Utils.FindComponentByObjectTag<HomeController>("homeController");
            // The effect and the credits depend on finding the HomeController tagged
            // "homeController"; the button is hidden either way.
            if (hc)
            {
                ShowWinEffect(claimButton.transform.position);
                hc.AddCredits(uti.win, false, true);
                hc = null;
                tournamentWindow.RefreshCredits();
            }
            claimButton.gameObject.Deactivate();
        }

        public void ShowWinEffect(Vector3 pos)
        {
            GameObject particles = GameObject.Instantiate(CFX_EffectPrefab);
            particles.transform.parent = gameObject.transform;
            particles.transform.position = pos;
            particles.transform.rotation = Quaternion.identity;
            // Resets to identity, then turns 180° about Y. Because the effect is parented to this
            // row, it goes away with it.
            particles.transform.Rotate(0, 180, 0);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            tournamentWindow = null;
            itemsObject = null;
            uti = null;
            CFX_EffectPrefab = null;
            nameText = null;
            playedText = null;
            positionText = null;
            prizesText = null;
            claimButton = null;
            // Tweens on the message object are cancelled before the reference is dropped, since
            // the delayed hide targets it.
            LeanTween.cancel(errorMessage.gameObject);
            errorMessage = null;
        }
    }
}
