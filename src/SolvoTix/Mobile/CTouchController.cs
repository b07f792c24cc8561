using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SolvoTix.Mobile
{
	/// <summary>
	/// Follows a single finger: the first touch that is not over an ignored UI rect. Other fingers
	/// are ignored until it is released. Update must run once per frame, and isTap stays true for
	/// one frame only.
	/// </summary>
	[System.Serializable]
	public class CTouchController
	{
		public bool isTap { get; private set; }
		public bool isHold { get; private set; }

		public bool wasHold { get; private set; }

		public bool isAnyTouch { get; private set; }

        /// <summary> Zda sa prst hybol a nie len drzal stredne dlho na mieste</summary>
		public bool hasMoved { get; private set; }

        public Vector2 startPosition { get; private set; }

        public Vector2 lastTouchPosition { get; private set; }
		public Vector2 lastTouchDelta { get; private set; }

        public float timeFromStart { get; private set; }

        /// <summary> Ulozi sa, ze doslo k prvemu tapu, ktory pripadne deaktivuje dalsi tap. Napr. pre presunutie hexu na ktorom bol vyvolany guide</summary>
		public bool firstTap { get; set; }

		[SerializeField, Tooltip("HUD objekty v hre, ktore sa budu pri touch inpute ignorovat")]
		private RectTransform[] uiObjectsToIgnore;
        
        struct TouchInfo
        {
            public float startTime;
            public Vector2 startPos;
            public bool hasMoved;
        }
		Dictionary<int, TouchInfo> touchData;

        [SerializeField, Tooltip("Po akom case sa zaregistruje drzanie prsta na mieste")]
		float holdDelay = 1f;
        [SerializeField, Tooltip("Minimalny touch delta na rotaciu hraca")]
		float minimumTouchMovement = 1f;

		float minimumTouchMovementPx;
        int lastFingerid = -1; // if more then one finger is touging the screen at once, ignore additional touches and respond only to the originally bounded one
        Vector2 lastTouchDeltaIntern;
		bool progressiveMovement = false;
		AnimationCurve touchSensitivityCurve;

		public void Init()
		{
			float dpi = Screen.dpi;
			// Example: at 320 dpi the multiplier is 3.2, so a minimumTouchMovement of 1 becomes a
			// 3.2 px threshold. Values outside 25–1000, including 0 when dpi is unknown, use 1.5.
			float multi = (dpi < 25 || dpi > 1000) ? 1.5f : dpi * 0.01f; //pokud je dpi null nebo nesmyslna hodnota, je 1.5f - priblizna hodnota na tabletech
			minimumTouchMovementPx = minimumTouchMovement * multi;
			// Init must run before Update, or touchData is null.
			touchData = new Dictionary<int, TouchInfo>();
		}

		/// <summary>
		/// lastFingerid and touchData are not cleared here, so a finger that is still down stays
		/// bound.
		/// </summary>
		public void Reset()
		{
			isTap = false;
			isHold = false;
            lastTouchDelta = Vector2.zero;
            lastTouchPosition = Vector2.zero;
        }

        public void Update()
        {
            // reset
            if (isTap)
            {
                isTap = false;
            }

            // Cleared every frame, so frames without movement give zero rotation.
            lastTouchDelta = Vector2.zero;

            int count = Input.touchCount;
            for (int i = 0; i < count; i++)
			{
				var touch = Input.GetTouch(i);
				switch (touch.phase)
				{
					case TouchPhase.Began:
						HandleBegin(ref touch);
						break;

					case TouchPhase.Moved:
						HandleMoved(ref touch);
						break;

					case TouchPhase.Stationary:
						HandleStationary(ref touch);
						break;

					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						HandleEnd(ref touch);
						break;
				}
			}
		}

        private void HandleBegin(ref Touch touch)
        {
            if (IntersectsWithUI(touch.position) ||
                lastFingerid != -1 // if a finger has been touching the screen, don't allow another touch until it haven't been released
            ) {
                return;
            }
            touchData[touch.fingerId] = new TouchInfo
            {
                startTime = Time.time,
                startPos = touch.position,
            };
            lastFingerid = touch.fingerId;

            startPosition = touch.position;
            lastTouchPosition = touch.position;
            isAnyTouch = true;
            firstTap = false;
            hasMoved = false;
            timeFromStart = 0;
            // A new touch starts from no motion, not from the earlier swipe's smoothed delta.
            lastTouchDeltaIntern = Vector2.zero;
        }

        private void HandleMoved(ref Touch touch)
        {
            if (lastFingerid != touch.fingerId)
                return; // if more then one finger is touging the screen at once, ignore additional touches and respond only to the originally bounded one

            // get info
            if (!touchData.TryGetValue(touch.fingerId, out TouchInfo info))
                return;
            // check moved
            if (Vector2.Distance(info.startPos, touch.position) > minimumTouchMovementPx)
            {
                hasMoved = true;
            }
            timeFromStart = Time.time - info.startTime;
            info.hasMoved = true;

            touchData[touch.fingerId] = info;

            // Example: Time.deltaTime 0.016 with touch.deltaTime 0.016 (raised to 0.04) gives
            // 0.016 / 0.04 / 2.6 ≈ 0.154.
            var touchDeltaTime = Mathf.Clamp(touch.deltaTime, 0.04f, 0.5f);
            var speedCoef = Mathf.Clamp((Time.deltaTime / touchDeltaTime) / 2.6f, 0.01f, 10f); // normalizuje rychlosti pohybu;

            if (progressiveMovement)
            {
                float multipleX = GetProgressiveMultiplicX(touch);
                float multipleY = GetProgressiveMultiplicY(touch);
                // Axes are swapped: vertical finger motion drives x (pitch) and horizontal motion
                // drives y (yaw).
                lastTouchDeltaIntern = new Vector2(touch.deltaPosition.y * multipleY, touch.deltaPosition.x * multipleX);
                lastTouchDelta = lastTouchDeltaIntern;
                lastTouchPosition = touch.position;
            }
            else
            {
                // Moving halfway toward the new delta each frame evens out jitter between touch
                // samples.
                lastTouchDeltaIntern = Vector2.Lerp(lastTouchDeltaIntern, new Vector2(touch.deltaPosition.y, touch.deltaPosition.x) * speedCoef, 0.5f);
                lastTouchDelta = lastTouchDeltaIntern;
				lastTouchPosition = touch.position;
			}

			// The hold check also runs here, but once hasMoved is true the hold can no longer
			// fire.
			HandleStationary(ref touch);
        }

		/// <summary>
		/// A non-null curve must be given before enabling this, because the multipliers evaluate
		/// it.
		/// </summary>
		public void SetProgressiveMovement(bool value, AnimationCurve touchSensitivityCurve)
		{
			progressiveMovement = value;
			this.touchSensitivityCurve = touchSensitivityCurve;
		}

		private float GetProgressiveMultiplicX (Touch touch)
		{
			// The curve is sampled at |delta|/300. Example: 150 px samples it at 0.5. The result
			// is clamped to 0.05–1, so it can only reduce the delta.
			var touchDeltaFactor = Mathf.Clamp(Mathf.Abs(touch.deltaPosition.x), 0.01f, 300);
			var multiple = touchSensitivityCurve.Evaluate(touchDeltaFactor / 300);
			multiple = Mathf.Clamp(multiple, 0.05f, 1f);
			return multiple;
		}

		private float GetProgressiveMultiplicY(Touch touch)
		{
			var touchDeltaFactor = Mathf.Clamp(Mathf.Abs(touch.deltaPosition.y), 0.01f, 300);
			var multiple = touchSensitivityCurve.Evaluate(touchDeltaFactor / 300);
			multiple = Mathf.Clamp(multiple, 0.05f, 1f);
			return multiple;
		}

		private void HandleStationary(ref Touch touch)
        {
            if (lastFingerid != touch.fingerId)
                return; // if more then one finger is touging the screen at once, ignore additional touches and respond only to the originally bounded one
            // After a hold fires, stationary frames no longer update lastTouchPosition.
            if (isHold)
                return; //Pri prvem hold sa nebude try hold troplit zbytocnymi operaciami pri kazdom update

            if (!touchData.TryGetValue(touch.fingerId, out TouchInfo info)) return;

            lastTouchPosition = touch.position;
            timeFromStart = Time.time - info.startTime;

            // set hold
			if (!hasMoved && timeFromStart > holdDelay)
			{
				isHold = true;
				// Moving the start to the hold point measures later movement from there.
				info.startPos = touch.position;
                touchData[touch.fingerId] = info;
			}
        }

        private void HandleEnd(ref Touch touch)
        {
            if (lastFingerid != touch.fingerId)
                return; // if more then one finger is touging the screen at once, ignore additional touches and respond only to the originally bounded one

            if (!touchData.TryGetValue(touch.fingerId, out TouchInfo info)) return;

            // A tap is any release that stays within the threshold, whatever its length, so a hold
            // also ends with isTap set.
            if (!hasMoved)
            {
                isTap = true;
                lastTouchPosition = touch.position;
            }
            // wasHold keeps the hold state after release, until the next release.
            wasHold = isHold;
            lastFingerid = -1;

            // reset
            isHold = false;
            touchData.Remove(touch.fingerId);
            // Only the bound finger is ever stored, so this becomes false here.
            isAnyTouch = touchData.Count > 0;
        }

        private bool IntersectsWithUI(Vector2 pPosition)
		{
			foreach (var transform_ in uiObjectsToIgnore)
			{
				// A null camera matches Screen Space - Overlay canvases. uiObjectsToIgnore must
				// not be null.
				if (transform_.gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(transform_, pPosition, null))
				{
					return true;
				}
			}
			return false;
		}
	}
}
