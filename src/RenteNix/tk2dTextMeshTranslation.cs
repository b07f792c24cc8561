/*
 * Writes translated strings from CTextMeshTranslationBase into the tk2dTextMesh on the same object
 * and keeps that mesh registered with the GameManager font observer while it is enabled. The mesh
 * scale captured at Awake is the base scale for the show modifier.
 */
using SolvoTix;
using UnityEngine;

namespace RenteNix
{
    public class tk2dTextMeshTranslation : CTextMeshTranslationBase
    {
        private Vector3 defaultScale = Vector3.one;
        private tk2dTextMesh textMesh;
        private GameManager gm;

        protected override void Awake()
        {
            base.Awake();
            gm = GameManager.Instance;
            textMesh = GetComponent<tk2dTextMesh>();
            Libs.Assert.IsAssigned(textMesh);
            // Captured once, so every SetText passes the same base scale to the modifier.
            defaultScale = textMesh.scale;
        }


        protected override void OnEnable()
        {
            base.OnEnable();
            // Initializes the GameManager first when its FontObserver does not exist yet, because
            // registration needs it.
            if (gm.FontObserver == null)
            {
                gm.InitGameManager();
            }
            gm.FontObserver.RegisterText(textMesh);
        }


        protected override void SetText(string text)
        {
            // A null string leaves the current text and scale unchanged.
            if (text == null)
            {
                return;
            }
            textMesh.text = text;
            RefreshByModifier(textMesh);
        }


        private void RefreshByModifier(tk2dTextMesh tm)
        {
            tm.RefreshByTranslationShowModifier(showModifier, defaultScale);
        }


        protected override void OnDisable()
        {
            base.OnDisable();
            if (!GameManager.IsNull)
            {
                gm.FontObserver.UnregisterText(textMesh);
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            textMesh = null;
            gm = null;
        }
    }
}
