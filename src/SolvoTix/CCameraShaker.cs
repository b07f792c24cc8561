/*
 * Shakes the camera by offsetting its local position from the rest position captured on wake. Each
 * timed shake runs as a coroutine that writes its current offset into a CShaker held in a shared
 * list, and LateUpdate adds up every listed offset each frame. A looping fire shake is computed
 * directly in LateUpdate while fireInfo is set. Timed shakes are stopped through the enumerator
 * that Shake returned.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


namespace SolvoTix
{
    public class CCameraShaker : CExtendedMonoBehaviour
    {
        /// <summary>
        /// Links a running shake coroutine to the offset it updates, so StopShaker can find the
        /// entry by its enumerator.
        /// </summary>
        public class CShaker
        {
            public IEnumerator enumerator;
            public float x;
            public float y;
        }

        private class CFireInfo
        {
            public float speed;
            public float magnitude;
            public float loopDuration;
            public float timer;
            /// <summary>
            /// Offset into the Perlin noise input, redrawn each loop so that successive cycles do
            /// not repeat the same path.
            /// </summary>
            public float randomStart;

            public CFireInfo(float pSpeed, float pMaginute, float pLoopDuration)
            {
                speed = pSpeed;
                magnitude = pMaginute;
                loopDuration = pLoopDuration;
                ResetStartPos();
            }

            public void ResetStartPos()
            {
                randomStart = Random.Range(-1000.0f, 1000.0f);
            }
        }

        [SerializeField]
        bool shakeRotation = false;
        [SerializeField]
        float rotationModificator = 100.0f;

        List<CShaker> shakeOffsets = new List<CShaker>();

        CFireInfo fireInfo;
        Vector2 fireOffset;

        Vector3 originalPosition;

        void Awake()
        {
            // Rest position; every LateUpdate rebuilds the local position from it, so other moves
            // of this transform are overwritten or eased back.
            originalPosition = transform.localPosition;
        }

        void LateUpdate()
        {
            Vector3 newPosition = originalPosition;
            int i;
            for(i = 0; i < shakeOffsets.Count; i++)
            {
                newPosition.x += shakeOffsets[i].x;
                newPosition.y += shakeOffsets[i].y;
            }

            // With no active shake the camera eases back toward its rest position instead of
            // snapping; at 60 fps each frame covers about 1/6 of the remaining gap. Last frame's fire
            // offset is taken off first, so it does not build up.
            if(shakeOffsets.Count == 0)
            {
                newPosition = Vector3.Lerp(trans.localPosition - (Vector3)fireOffset, originalPosition, Time.deltaTime * 10.0f);
            }

            fireOffset = GetFireShake();

            newPosition.x += fireOffset.x;
            newPosition.y += fireOffset.y;

            trans.localPosition = newPosition;

            // Only the z angle is tilted, and it eases toward its target rather than jumping.
            if(shakeRotation)
            {
                Vector3 angles = trans.localEulerAngles;
                // Tilt follows the horizontal offset from rest; with the default 100, an offset of 0.3
                // targets 30 degrees.
                angles.z = Mathf.LerpAngle(angles.z, (newPosition.x - originalPosition.x) * rotationModificator, Time.deltaTime * 10.0f);
                trans.localEulerAngles = angles;
            }
        }

        /// <summary>
        /// StartCoroutine runs DoShake up to its first yield, so the shaker is already in the list
        /// when the enumerator is returned for use with StopShaker.
        /// </summary>
        public IEnumerator Shake(float pDuration = 1.0f, float pShakeSpeed = 20.0f, float pMagnitude = 0.3f)
        {
            CShaker shaker = new CShaker();
            IEnumerator shake = DoShake(pDuration, pShakeSpeed, pMagnitude, shaker);
            shaker.enumerator = shake;
            StartCoroutine(shake);
            return shake;
        }

        /// <summary>
        /// Matches by reference; a shake that has already finished has left the list, so the call
        /// then does nothing.
        /// </summary>
        public void StopShaker(IEnumerator pShaker)
        {
            for(int i = 0; i < shakeOffsets.Count; i++)
            {
                if(shakeOffsets[i].enumerator == pShaker)
                {
                    StopCoroutine(shakeOffsets[i].enumerator);
                    shakeOffsets.Remove(shakeOffsets[i]);
                    break;
                }
            }
        }

        public void StopAllShakes()
        {
            for(int i = 0; i < shakeOffsets.Count; i++)
            {
                StopCoroutine(shakeOffsets[i].enumerator);
            }
            // Stopped coroutines never reach their own Remove, so the list must be cleared here.
            shakeOffsets.Clear();
        }

        public void StartFire(float pShakeSpeed, float pMagnitude, float pLoopDuration)
        {
            fireInfo = new CFireInfo(pShakeSpeed, pMagnitude, pLoopDuration);
        }

        public void StopFireShake()
        {
            fireInfo = null;
        }

        Vector2 GetFireShake()
        {
            Vector2 offset = CVector2.zero;
            if(fireInfo != null)
            {
                fireInfo.timer += Time.deltaTime;
                // The timer wraps each loopDuration, so the fire shake repeats its rise-and-fade
                // cycle until StopFireShake.
                if(fireInfo.timer > fireInfo.loopDuration)
                {
                    fireInfo.ResetStartPos();
                    fireInfo.timer = 0.0f;
                }
                float percentComplete = fireInfo.timer / fireInfo.loopDuration;
                float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);
                float alpha = fireInfo.randomStart + fireInfo.speed * percentComplete;
                // map noise to [-1, 1]
                float x = Mathf.PerlinNoise(alpha, 0.0f) * 2.0f - 1.0f;
                // Sampling along different axes of the noise gives x and y unrelated motion from
                // the same alpha.
                float y = Mathf.PerlinNoise(0.0f, alpha) * 2.0f - 1.0f;
                x *= fireInfo.magnitude * damper;
                y *= fireInfo.magnitude * damper;
                offset.x = x;
                offset.y = y;
            }
            return offset;
        }

        IEnumerator DoShake(float pDuration, float pShakeSpeed, float pMagnitude, CShaker pShaker)
        {
            float elapsed = 0.0f;
            float randomStart = Random.Range(-1000.0f, 1000.0f);

            shakeOffsets.Add(pShaker);

            while(elapsed < pDuration)
            {
                elapsed += Time.deltaTime;

                float percentComplete = elapsed / pDuration;
                // Full strength for the first half, then a linear fade to zero: at 75% done,
                // 2*0.75-1 = 0.5 gives a damper of 0.5.
                float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

                // map noise to [-1, 1]
                float alpha = randomStart + pShakeSpeed * percentComplete;
                float x = Mathf.PerlinNoise(alpha, 0.0f) * 2.0f - 1.0f;
                float y = Mathf.PerlinNoise(0.0f, alpha) * 2.0f - 1.0f;

                x *= pMagnitude * damper;
                y *= pMagnitude * damper;

                pShaker.x = x;
                pShaker.y = y;

                yield return null;
            }
            // Reached only when the shake runs its full duration; StopShaker and StopAllShakes
            // remove the entry themselves.
            shakeOffsets.Remove(pShaker);
        }
    }
}
