/*
 * Produces a fading two-dimensional shake offset from a coroutine. Each frame, Shake samples noise
 * along a path that starts at a random point, scales it by the magnitude and a fade factor, and
 * stores it in shakeOffset for other code to read. It resets the offset to zero when the duration
 * ends.
 */
namespace SolvoTix
{

    using UnityEngine;
    using System.Collections;
    using SolvoTix;

    [System.Obsolete("Pouzivat CCameraShaker")]
    [System.Serializable]
    public class CCameraBob
    {
        public CCameraBob()
        {
            this.shakeOffset = CVector3.zero;
        }

        public Vector3 shakeOffset { get; private set; }

        public IEnumerator Shake(float pDuration = 1.0f, float pShakeSpeed = 20.0f, float pMagnitude = 0.3f)
        {
            var elapsed = 0f;
            var randomStart = Random.Range(-1000.0f, 1000.0f);
            
            while (elapsed < pDuration)
            {
                elapsed += Time.deltaTime;

                var percentComplete = elapsed / pDuration;
                // The shake runs at full strength for the first half, then fades linearly. At 75%
                // elapsed, damper is 1 - (1.5 - 1) = 0.5, and from 100% on it is 0.
                var damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

                var alpha = randomStart + pShakeSpeed * percentComplete;

                // Multiplying by 2 and subtracting 1 rescales a 0..1 noise value to -1..1, so the
                // shake swings both ways around the rest position.
                var x = CNoiseUtil.GetNoise(alpha, 0, 0) * 2.0f - 1.0f;
                var y = CNoiseUtil.GetNoise(0, alpha, 0) * 2.0f - 1.0f;

                x *= pMagnitude * damper;
                y *= pMagnitude * damper;

                this.shakeOffset = new Vector3(x, y, 0);
                yield return null;
            }
            this.shakeOffset = CVector3.zero;
        }
    }

}
