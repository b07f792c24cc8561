/*
 * Shows one row of a tournament list: position, shortened player name, signed score, an optional
 * background sprite and a player picture looked up by ID in PlayerImages. Refresh fills the row.
 * The picture is either fetched at once, or its ID is stored and polled every 3 seconds by a
 * coroutine that starts on the next OnEnable and stops on disable. CheckActivation hides the row
 * when it is outside the checkUpPos to checkDownPos band and fades it near the band's edges
 * through alphaHelper. The first enable also fades the row in from zero.
 */
using Libs;
using System.Collections;
using UnityEngine;

namespace RenteNix
{
    public class TournamentUserItem : MonoBehaviourGM
    {
        [Space(10)]
        public TournamentWindow tournamentWindow;
        public Transform itemsObject;
        /// <summary>
        /// Height of the fade zone at each band edge, in itemsObject local units; CheckActivation
        /// divides by it, so it should stay above zero.
        /// </summary>
        public float checkAlphaBorder = 10f;
        public AlphaHelper alphaHelper;

        [Space(10)]
        public tk2dTextMesh positionText;
        public tk2dTextMesh nameText;
        public tk2dTextMesh scoreText;
        public tk2dSpriteFromTexture fcbPicture;
        [Space(10)]
        public tk2dSprite backSprite;
        [Space(10)]
        public float checkUpPos;
        public float checkDownPos;
        /// <summary>
        /// The AlphaHelper on this object, used once for the fade-in on the first OnEnable and then
        /// cleared.
        /// </summary>
        private AlphaHelper thisAlphaHelper;
        private PlayerImages playerImages;
        private string wantedFCBImageID;
        /// <summary>
        /// Set by Refresh so that Awake does not replace real score text with the translated label
        /// when Refresh runs before the object first wakes.
        /// </summary>
        private bool scoreTextChanged;
        /// <summary>
        /// Holds the last state CheckActivation or Activate applied, so SetActive is called only
        /// when the state changes.
        /// </summary>
        private bool lastActivated = true;

        void Awake()
        {
            Assert.IsAssigned(positionText);
            Assert.IsAssigned(scoreText);
            thisAlphaHelper = gameObject.GetComponent<AlphaHelper>();
            if (playerImages == null)
            {
                playerImages = PlayerImages.Instance;
            }
            if (!scoreTextChanged)
            {
                scoreText.text = SolvoTix.CTranslation.Instance.GetText("Tournaments.Score");
            }
        }


        void OnEnable()
        {
            // Registered on every enable and unregistered in OnDisable, which keeps the two calls
            // paired.
            gm.FontObserver.RegisterText(scoreText);
            if (fcbPicture)
            {
                fcbPicture.gameObject.Deactivate();
                // Polling starts only for an ID that Refresh stored in coroutine mode; the picture
                // stays hidden until a texture is found.
                if (wantedFCBImageID != null)
                {
                    StartCoroutine(CheckFCBImagePeriodically());
                }
            }

            if (thisAlphaHelper)
            {
                float wantedAlpha = 1f;
                if (tournamentWindow)
                {
                    wantedAlpha = tournamentWindow.WantedAlpha;
                }
                thisAlphaHelper.SetAlpha(0f);
                thisAlphaHelper.Show(wantedAlpha, null, 0.6f);
                // Clearing the reference limits the fade-in to the first enable; later enables
                // keep their current alpha.
                thisAlphaHelper = null;
            }
        }


        void OnDisable()
        {
            // gm.FontObserver is reached only while the GameManager singleton still exists.
            if (!SolvoTix.CSingleton<GameManager>.IsNull)
            {
                gm.FontObserver.UnregisterText(scoreText);
            }
            if (fcbPicture)
            {
                fcbPicture.gameObject.Deactivate();
            }
            scoreTextChanged = false;
            // Stops the picture poll; OnEnable restarts it if an ID is still stored.
            StopAllCoroutines();
        }


        /// <summary>
        /// Calls CheckFCBPicture every 3 seconds and ends only when a texture is shown or when the
        /// coroutine is stopped.
        /// </summary>
        IEnumerator CheckFCBImagePeriodically()
        {
            if (wantedFCBImageID == null)
            {
                yield break;
            }
            while (true)
            {
                if (CheckFCBPicture(wantedFCBImageID))
                {
                    yield break;
                }
                yield return new WaitForSeconds(3f);
            }
        }


        public void Refresh(string usId, string fcbId, string plName, int pos, long score, string spriteName = null, bool getFCBImageInCoroutine = false)
        {
            scoreTextChanged = true;
            positionText.text = Utils.GetNumber(pos, 9) + ".";
            positionText.Commit();
            if (nameText)
            {
                string text = plName;
                // A name is cut when limit divided by length is below 0.9. With a sprite the limit
                // is 14, so 16 or more characters become 14 plus "...", while 15 stay whole;
                // without a sprite, 22 or more are cut to 19. An empty name divides to infinity
                // and is never cut. plName must be non-null here.
                int maxNameLength = ((spriteName != null) ? 14 : 19);
                if ((float)maxNameLength / (float)text.Length < 0.9f)
                {
                    text = text.Substring(0, maxNameLength) + "...";
                }
                nameText.text = text;
            }
            if (!string.IsNullOrEmpty(spriteName) && backSprite)
            {
                backSprite.SetSprite(spriteName);
                // Position text wider than 60 units is shrunk uniformly, so an estimated width of
                // 80 gives a scale of 0.75; narrower text goes back to scale one.
                float maxPositionWidth = 60f;
                float positionWidth = positionText.GetEstimatedMeshBoundsForString(positionText.text).size.x;
                if (positionWidth > maxPositionWidth)
                {
                    float scale = maxPositionWidth / positionWidth;
                    positionText.transform.localScale = new Vector3(scale, scale, 1f);
                }
                else
                {
                    positionText.transform.localScale = Vector3.one;
                }
            }
            scoreText.text = Utils.GetNumberWithSign(score);
            scoreText.ScaleToSize(110f, 1f);
            // In coroutine mode only the ID is stored, and polling begins on the next OnEnable
            // rather than now.
            if (getFCBImageInCoroutine)
            {
                wantedFCBImageID = fcbId;
            }
            else
            {
                CheckFCBPicture(fcbId);
            }
        }


        private bool CheckFCBPicture(string wantedID)
        {
            // Returns false without touching the picture while the row is inactive, so the poll
            // keeps trying.
            if (!gameObject.activeInHierarchy)
            {
                return false;
            }

            if (!fcbPicture)
            {
                return false;
            }

            if (wantedID == null)
            {
                fcbPicture.gameObject.Deactivate();
                return false;
            }

            if (playerImages == null)
            {
                playerImages = PlayerImages.Instance;
            }

            // A null texture means the image is not available yet: the picture is hidden, and
            // false lets the poll retry.
            Texture2D texture = playerImages.GetTexture(wantedID, null, 0);

            if (texture != null)
            {
                fcbPicture.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
                fcbPicture.gameObject.Activate();
                texture = null;
                return true;
            }

            fcbPicture.gameObject.Deactivate();
            return false;
        }


        public void Activate()
        {
            gameObject.SetActive(true);
            // Keeps the cached state matched to the real one, so that the next CheckActivation
            // still deactivates the row if it is out of the band.
            lastActivated = true;
        }


        public void CheckActivation()
        {
            if (itemsObject == null)
            {
                return;
            }

            // Measures the row's position in itemsObject space, where both band limits are defined
            // and counted as inside.
            Vector3 localPosition = itemsObject.InverseTransformPoint(transform.position);
            float posY = localPosition.y;
            bool isVisible = posY <= checkUpPos && posY >= checkDownPos;
            if (isVisible != lastActivated)
            {
                gameObject.SetActive(isVisible);
                lastActivated = isVisible;
            }
            if (!isVisible)
            {
                return;
            }
            // Alpha rises linearly across checkAlphaBorder at each edge. With limits 100 and -100
            // and a border of 10, posY 95 gives 5/10 = 0.5, and posY 0 stays 1. The top edge is
            // tested first, so the top ramp wins when the band is narrower than two borders.
            float value = 1f;
            float distanceFromTop = checkUpPos - posY;
            if (distanceFromTop <= checkAlphaBorder)
            {
                value = distanceFromTop / checkAlphaBorder;
            }
            else
            {
                float distanceFromBottom = posY - checkDownPos;
                if (distanceFromBottom <= checkAlphaBorder)
                {
                    value = distanceFromBottom / checkAlphaBorder;
                }
            }
            // alphaHelper is used without a check, so it must be assigned whenever itemsObject is.
            alphaHelper.SetAlpha(value);
        }


        /// <summary>
        /// Drops the stored references when the component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            StopAllCoroutines();
            thisAlphaHelper = null;
            tournamentWindow = null;
            playerImages = null;
            fcbPicture = null;
        }
    }
}
