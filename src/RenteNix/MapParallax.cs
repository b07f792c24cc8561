/*
 * Moves background layers in step with the horizontal movement of a followed object. Init stores
 * the target and its X, Cancel clears it, and each LateUpdate scales the X change since the last
 * frame by speedCoefficient. For world0 and world1 the result translates every direct child along
 * its local X, and for world2 it rotates this object around Z.
 */
namespace RenteNix
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class MapParallax : MonoBehaviour
    {
        public MapParallax.Type type;
        public float mapSize = 803f;
        public float speedCoefficient = 0.2f;
        public List<Transform> transforms = new List<Transform>();
        private Transform followTransform;
        private float followLastX;

        public void Cancel()
        {
            this.followTransform = null;
        }

        public void Init(GameObject follow)
        {
            if (follow != null)
            {
                this.followTransform = follow.transform;
                this.followLastX = this.followTransform.position.x;
            }
        }

        private void LateUpdate()
        {
            if (this.followTransform == null)
                return;

            float shift = 0.0f;
            // At zero delta time the stored X is kept, so any movement made meanwhile is applied
            // once time runs again.
            if (Time.deltaTime > 0f)
            {
                // Example: target X going from 10 to 15 with coefficient 0.2 gives shift -1, which
                // moves children +1 along their local X, or rotates a world2 object by 1 degree.
                shift = (this.followLastX - this.followTransform.position.x) * this.speedCoefficient;
                this.followLastX = this.followTransform.position.x;
            }

            switch (this.type)
            {
                case MapParallax.Type.world0:
                    foreach (Transform current in this.transform)
                    {
                        current.Translate(Vector3.left * shift);
                    }
                    break;
                case MapParallax.Type.world1:
                    foreach (Transform current in this.transform)
                    {
                        current.Translate(Vector3.left * shift);
                    }
                    break;
                case MapParallax.Type.world2:
                    this.transform.Rotate(Vector3.back * shift);
                    break;
            }
        }

        public enum Type : int
        {
            world0,
            world1,
            world2,
        }
	}
}
