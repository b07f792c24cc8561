/*
 * Shows one title/value row of profile statistics. Only the title text is registered with the font
 * observer while enabled, and it is unregistered on disable unless the GameManager singleton is
 * gone.
 */
namespace RenteNix
{
    using SolvoTix;
    using UnityEngine;
    using Libs;

    public class ProfileStatItem : MonoBehaviourGM
    {
        public tk2dTextMesh statTitle;
        public tk2dTextMesh statValue;

        private void Start()
        {
            Assert.IsAssigned(this.statTitle);
            Assert.IsAssigned(this.statValue);
        }

        private void OnDisable()
        {
            if (CSingleton<GameManager>.IsNull)
                return;
            this.gm.FontObserver.UnregisterText(this.statTitle);
        }

        private void OnEnable()
        {
            this.gm.FontObserver.RegisterText(this.statTitle);
        }

        public void Set(int ind, string title, string value)
        {
            this.statTitle.text = title;
            this.statValue.text = value;

            tk2dSprite background = Exts.Get2dSprite(this.gameObject);
            // Rows alternate by index: odd rows use (109, 69, 0) text and hide the background
            // renderer, while even rows use (255, 227, 140) and show it, so ind 0 and 2 look
            // alike. The background lookup may return null, in which case only the colors change.
            if (ind % 2 == 1)
            {
                Exts.SetColor(this.statTitle, 109, 69, 0, 1f);
                Exts.SetColor(this.statValue, 109, 69, 0, 1f);
                if (background != null) background.GetComponent<Renderer>().enabled = false;
            }
            else
            {
                Exts.SetColor(this.statTitle, 255, 227, 140, 1f);
                Exts.SetColor(this.statValue, 255, 227, 140, 1f);
                if (background != null) background.GetComponent<Renderer>().enabled = true;
            }
        }
    }
}
