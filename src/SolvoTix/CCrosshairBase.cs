/*
 * Base for crosshairs built from several UI parts that spread apart along their own right axes.
 * Init caches each part's starting position and SetMinSpread sets a fixed extra offset.
 * UpdatePosition, fed a spread value by CCrosshairController each physics step, moves every part
 * out from its cached position.
 */
namespace SolvoTix
{
    using UnityEngine;

    using System;

    public abstract class CCrosshairBase : CExtendedMonoBehaviour
    {
        [SerializeField]
        [Tooltip("Prvky ze kterých se crosshair skládá")]
        private CCrosshairPart[] parts;

        [SerializeField]
        [Tooltip("Vzdálenost rozptylu crosshairu")]
        private float visualSpreadModificator = 5;

        private float min;

        public void Init()
        {
            for (int i = 0; i < this.parts.Length; i++)
            {
                this.parts[i].Init();
            }
        }

        public void UpdatePosition(float pReliativePosition)
        {
            for (int i = 0; i < this.parts.Length; i++)
            {
                RectTransform part = this.parts[i].rect;
                // Offset along the part's right axis is min plus spread times
                // visualSpreadModificator. With SetMinSpread(0.2), min is 10; with spread 2 and
                // modificator 5, a part sits 20 units out. Init must run first, since rect is
                // unset until then.
                part.localPosition = this.parts[i].defaultPosition + 
                    this.parts[i].rect.right*this.min +
                    part.right* pReliativePosition * this.visualSpreadModificator;
            }
        }

        public virtual void SetActivaState(bool pState)
        {
            this.gObject.SetActive(pState);
        }

        public void SetMinSpread(float pMin)
        {
            // The controller's minimum is scaled by 50 here, so 0.2 becomes a 10-unit offset.
            this.min = pMin * 50.0f;
        }

        public float GetSpread()
        { return this.visualSpreadModificator; }
        public abstract int GetCrosshairType();

        public abstract Type GetCrosshairEnumType();
    }
}
