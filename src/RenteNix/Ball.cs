/*
 * Unity component for a pinball ball: while CanTrigger is true it reports 2D trigger entries and
 * exits to the bonus game, and it tracks passes through the start-position trigger so the ball is
 * reset and removed on its second entry.
 */
using UnityEngine;

namespace RenteNix
{
    public class Ball : MonoBehaviour
    {
        public BonusGamePinball bgp;
        public bool CanTrigger { get; set; }
        private Collider2D myCollider;
        private Rigidbody2D rb;

        public Collider2D BallCollider
        {
            get
            {
                return myCollider;
            }
        }

        public Rigidbody2D BallRigidbody
        {
            get
            {
                return rb;
            }
        }
        // Use this for initialization
        void Awake()
        {
            myCollider = gameObject.GetComponent<Collider2D>();
            rb = gameObject.GetComponent<Rigidbody2D>();
            // Both components are fetched once here and exposed read-only through the two
            // properties.
            Libs.Assert.IsAssigned(myCollider);
            Libs.Assert.IsAssigned(rb);

            CanTrigger = true;
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (CanTrigger)
            {
                bgp.OnValueTriggered(this, other.gameObject);
            }
        }

        /// <summary>
        /// Stays false until the first entry into the start trigger.
        /// </summary>
        bool released = false;
        void OnTriggerEnter2D(Collider2D other)
        {
            if (CanTrigger)
            {
                bgp.CheckTrigger(gameObject, other.gameObject);
            }

            // This check runs before released is set below, so the first entry only arms the flag
            // and the second entry resets and destroys.
            if (other == bgp.startPositionTrigger && released)
            {
                bgp.ResetBall();
                Destroy(gameObject);
            }

            if (other == bgp.startPositionTrigger && !released)
            {
                released = true;
            }
        }
    }
}
