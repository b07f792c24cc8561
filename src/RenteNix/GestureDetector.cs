/*
 * Turns single-finger touch input into left or right swipe events. Update stores the first touch's
 * position when it begins and, when it ends, raises OnSwipe if the movement was mostly horizontal
 * and long enough, so each swipe needs a Began before its Ended.
 */
using SolvoTix;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RenteNix
{
    [CSingleton(false)]
    public class GestureDetector : CSingleton<GestureDetector>
    {
        public enum SwipeDirection
        {
            left,
            right
        }
        public event Action<SwipeDirection, Vector2, float> OnSwipe;
        private Vector2 swipeStartPos;
        /// <summary>
        /// Applies to horizontal movement only, e.g. 60 right and 10 up passes, 40 right does not.
        /// </summary>
        private float swipeMinDistance = 50;

        protected override void Init() { }
        private Vector2 GetPosition(Vector3 pos)
        {
            return pos;
        }

        void Update()
        {
            if (Input.touchCount == 0)
            {
                return;
            }
            // Only the first touch is read; other fingers are ignored.
            var touch = Input.touches[0];
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    //touch start phase
                    swipeStartPos = this.GetPosition(touch.position);
                    break;

                case TouchPhase.Ended:
                    //touch ending phase
                    var swipeEndPos = this.GetPosition(touch.position);
                    var x = swipeEndPos.x - swipeStartPos.x;
                    var y = swipeEndPos.y - swipeStartPos.y;

                    // Equal horizontal and vertical movement counts as not horizontal and is
                    // rejected.
                    if ((Mathf.Abs(x) > Mathf.Abs(y)) && (Mathf.Abs(x) > swipeMinDistance) && (OnSwipe != null))
                    {
                        var swipeDirection = x > 0 ? SwipeDirection.right : SwipeDirection.left;
                        // The reported distance is the full straight-line length, including
                        // vertical movement.
                        OnSwipe(swipeDirection, swipeStartPos, (touch.position - swipeStartPos).magnitude);
                    }
                    break;
            }
        }

        protected override void OnDestroy()
        {
            // Drops listener references before the base teardown.
            OnSwipe = null;
            base.OnDestroy();
        }

    }

}
