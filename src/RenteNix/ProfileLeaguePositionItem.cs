/*
 * Shows one entry of a league ranking list and shows or hides itself by its position. Set fills in
 * the position, name, level and points, picks the online or offline sprite, and chooses text
 * colors and background by row parity and highlight. Once loaded is true, CheckActivation compares
 * the item's height inside leaguePositionObject against visibleBorder and toggles the GameObject
 * only when visibility changes.
 */
namespace RenteNix {
    using UnityEngine;
    using Libs;

    public class ProfileLeaguePositionItem : MonoBehaviour
    {
        [Space(10f)]
        public GameObject leaguePositionObject;
        [Space(10f)]
        public tk2dTextMesh positionText;
        public tk2dTextMesh nameText;
        public tk2dTextMesh levelText;
        public tk2dTextMesh pointsText;
        public tk2dSprite onlineSprite;

        public bool loaded;

        /// <summary>
        /// Starts true, matching an active object, so the first check that finds the item out of
        /// range deactivates it.
        /// </summary>
        private bool lastActivated = true;
        protected float visibleBorder = 250f;

        public bool CheckActivation()
        {
            if (!this.loaded)
                return false;

            // This is the item's world position expressed in leaguePositionObject's local space;
            // with the default border, a y of 300 hides the item and a y of -200 shows it.
            float y = this.leaguePositionObject.transform.InverseTransformPoint(this.transform.position).y;
            bool visible = y >= -this.visibleBorder && y <= this.visibleBorder;
            if (visible != this.lastActivated)
            {
                this.gameObject.SetActive(visible);
                this.lastActivated = visible;
            }
            return visible;
        }

        private void OnDestroy()
        {
            this.leaguePositionObject = null;
            this.positionText = null;
            this.nameText = null;
            this.levelText = null;
            this.pointsText = null;
            this.onlineSprite = null;
        }

        private void SetTextsColor(Color color)
        {
            Exts.SetColor(this.positionText, color);
            Exts.SetColor(this.nameText, color);
            Exts.SetColor(this.levelText, color);
            Exts.SetColor(this.pointsText, color);
        }

        private void Start()
        {
            Assert.IsAssigned(this.leaguePositionObject);
            Assert.IsAssigned(this.positionText);
            Assert.IsAssigned(this.nameText);
            Assert.IsAssigned(this.levelText);
            Assert.IsAssigned(this.pointsText);
            Assert.IsAssigned(this.onlineSprite);
        }

        public void Set(int ind, bool online, int position, string name, int level, long points, bool highlighted)
        {
            this.positionText.text = Utils.GetNumber(position, 9) + ".";
            this.nameText.text = string.IsNullOrEmpty(name) ? "-" : name;
            this.levelText.text = Utils.GetNumber(level, 9);
            this.pointsText.text = Utils.GetNumber(points, 9);

            tk2dSprite background = Exts.Get2dSprite(this.gameObject);
            this.onlineSprite.SetSprite(!online ? "offline" : "online");
            // Colors are applied in order and later ones win: highlighting sets (255, 227, 140),
            // and the parity branch below may then override it.
            if (highlighted)
            {
                float toUnit = 1f / 255f;
                Color color = new Color(255f * toUnit, 227f * toUnit, 140f * toUnit, 1f);
                this.SetTextsColor(color);
            }

            if (ind % 2 == 1)
            {
                if (!highlighted)
                {
                    float toUnit = 1f / 255f;
                    Color color = new Color(255f * toUnit, 227f * toUnit, 140f * toUnit, 1f);
                    this.SetTextsColor(color);
                }
                // An odd row with a background sprite hides its renderer and sets the text to (63,
                // 37, 10), which also overrides the highlight color; for example, ind 3 ends with
                // that color whether highlighted or not.
                if (background != null)
                {
                    background.GetComponent<Renderer>().enabled = false;
                    float toUnit = 1f / 255f;
                    Color color = new Color(63f * toUnit, 37f * toUnit, 10f * toUnit, 1f);
                    this.SetTextsColor(color);
                }
            }
            else
            {
                // Even rows that are not highlighted use (225, 227, 140), and the background
                // renderer stays shown.
                if (!highlighted)
                {
                    float toUnit = 1f / 255f;
                    Color color = new Color(225f * toUnit, 227f * toUnit, 140f * toUnit, 1f);
                    this.SetTextsColor(color);
                }
                if (background != null) background.GetComponent<Renderer>().enabled = true;
            }
        }
    }
}
