/*
 * Keeps a registry of crosshairs keyed by their GetCrosshairType id, shows one at a time and
 * animates its spread. AddImpulse raises a target size. FixedUpdate lets that target sink back
 * toward the minimum while the displayed size chases it, then hands the displayed size to the
 * active crosshair's UpdatePosition.
 */
namespace SolvoTix
{
    using System.Collections.Generic;
    using UnityEngine;

    public class CCrosshairController : CExtendedMonoBehaviour
    {
        [SerializeField]
        [Tooltip("Pole objektů crosshairů")]
        private CCrosshairBase[] crosshairs;

        [SerializeField]
        [Tooltip("Rychlost zmenšování")]
        protected float decreseSpeed = 3.0f;

        [SerializeField]
        [Tooltip("Rychlost zvětšování")]
        protected float increaseSpeed = 7.0f;

        [SerializeField]
        [Tooltip("Maximální povolený rozptyl")]
        protected float maxRecoil = 25.0f;

        private Dictionary<int, CCrosshairBase> crosshairsDb = new Dictionary<int, CCrosshairBase>(new IntDictionaryComparer());

        public CCrosshairBase CurrentActive { get; private set; }

        private bool isInited;
        private float targetSize;
        private float currentSize;
        private float min;

        private void Awake()
        {
            if (crosshairs.Length == 0 || crosshairs == null)
            {
                Debug.LogError("Je nunté vyplnit alespon jeden crosshair - CCrosshairDefault.cs");
            }

            this.Init();
        }

        private void FixedUpdate()
        {
            //Recoil
            this.targetSize = Mathf.Lerp(this.targetSize, this.min, Time.deltaTime * this.decreseSpeed);
            // Two chained lerps: the target decays toward min at decreseSpeed, and the shown size
            // follows the target at increaseSpeed, so a kick grows smoothly and then shrinks. With
            // deltaTime 0.02 and increaseSpeed 7, currentSize closes 14% of its gap each step.
            this.currentSize = Mathf.Lerp(this.currentSize, this.targetSize, Time.deltaTime * this.increaseSpeed);

            if (this.CurrentActive)
            {
                this.CurrentActive.UpdatePosition(this.currentSize);
            }
        }

        public void Init()
        {
            // The guard lets EnableCrosshair, which calls Init itself, work even before Awake has
            // run, without registering crosshairs twice.
            if (this.isInited)
            {
                return;
            }

            this.isInited = true;

            for (int i = 0; i < this.crosshairs.Length; i++)
            {
                this.crosshairs[i].Init();
                // Dictionary.Add throws if two crosshairs report the same type id.
                this.crosshairsDb.Add(this.crosshairs[i].GetCrosshairType(), this.crosshairs[i]);
            }
        }

        public void EnableCrosshair(int pCrosshairId)
        {
            this.Init();
            CCrosshairBase crosshair;
            if (this.crosshairsDb.TryGetValue(pCrosshairId, out crosshair))
            {
                if (this.CurrentActive)
                {
                    this.CurrentActive.SetActivaState(false);
                }
                
                this.CurrentActive = crosshair;
                this.CurrentActive.SetActivaState(true);
            }
            else if (this.CurrentActive)
            {
                // An unknown id hides the current crosshair but keeps it as CurrentActive.
                // FixedUpdate still positions it, and SetCrossharActive can show it again.
                this.CurrentActive.SetActivaState(false);
            }

            // Re-applies the stored minimum to the crosshair now active, which scales it by 50.
            this.CurrentActive.SetMinSpread(this.min);
        }

        public float? GetCrosshairSpread(int pCrosshairId)
        {
            CCrosshairBase crosshair;
            if (this.crosshairsDb.TryGetValue(pCrosshairId, out crosshair))
            {
                return crosshair.GetSpread();
            }

            // Null tells an unregistered id apart from a real spread of zero.
            return null;
        }

        public float AddImpulse(float pForce)
        {
            // Clamped to 0..maxRecoil: a target of 20 plus a force of 10, with the default cap,
            // gives 25. The returned currentSize is from before FixedUpdate has moved toward the
            // new target.
            this.targetSize = Mathf.Clamp(this.targetSize + pForce, 0, this.maxRecoil);
            return this.currentSize;
        }

        public void SetCrossharActive(bool pState)
        {
            if (this.CurrentActive)
            {
                this.CurrentActive.SetActivaState(pState);
            }
        }

        public void SetMinimumSpread(float pMin)
        {
            this.min = pMin;
            this.CurrentActive.SetMinSpread(pMin);
        }

        public CCrosshairBase[] GetCrosshairs()
        {
            return this.crosshairs;
        }
    }
}
