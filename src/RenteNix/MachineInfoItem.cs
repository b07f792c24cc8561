/*
 * Fills one row of the machine info window with an optional icon, drawn from a given sprite
 * collection, and a line of text, and registers that text with the font observer while the row is
 * enabled.
 */
using SolvoTix;
using Libs;
using UnityEngine;

namespace RenteNix
{
    public class MachineInfoItem : MonoBehaviourGM
    {
        public tk2dSprite icon;
        public tk2dTextMesh text;

        void Start()
        {
            Libs.Assert.IsAssigned(icon);
            Libs.Assert.IsAssigned(text);
        }

        /// <summary>
        /// A null or empty sprite name hides the icon and leaves only the text. The scale applies
        /// equally to all three axes.
        /// </summary>
        public void Init(tk2dSpriteCollectionData collection, string spriteName, string txt, float scale)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                icon.SetActive(false);
            }
            else
            {
                icon.SetActive(true);
                icon.SetSprite(collection, spriteName);
                icon.transform.localScale = new Vector3(scale, scale, scale);
            }

            text.text = txt;
        }

        void OnEnable()
        {
            gm.FontObserver.RegisterText(text);
        }

        void OnDisable()
        {
            // The GameManager singleton may already be gone during teardown, so the text is
            // unregistered only while it exists.
            if (!CSingleton<GameManager>.IsNull)
            {
                gm.FontObserver.UnregisterText(text);
            }
        }
    }
}
