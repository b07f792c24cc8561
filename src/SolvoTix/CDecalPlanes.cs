/*
 * Keeps six shared planes forming a cube around the decal point in a target's local axes. Init
 * overwrites them in place, so they hold only the latest cut's box.
 */
using UnityEngine;

namespace SolvoTix {
    /// <summary>
    /// Planes, that are used to cut down mock decal shape.
    /// </summary>
    public static class CDecalPlanes {
        public static Plane[] Planes = new Plane[6] {
            new Plane(), new Plane(), new Plane(), new Plane(), new Plane(), new Plane()
        };

        /// <summary>
        /// Initialize planes. Used to inssure correct distribution of normals,
        /// because victum's rotation is not equal to decal's rotation.
        /// </summary>
        public static void Init(Vector3 pMidPoint, Quaternion pRotation, Quaternion pVictimRotation, float pSize) {
            // Inverting the target rotation turns world-axis values into the target's axes; origin
            // is then the decal rotation as seen from the target.
            pVictimRotation = Quaternion.Inverse(pVictimRotation);
            var origin = pVictimRotation * pRotation;

            {
                var normal = origin * CVector3.forward;
                // Each plane sits pSize along its own outward normal from the center, so the
                // cube's half-width is pSize. With size 1, the face whose normal is the decal's
                // forward axis lies 1 unit ahead of the center.
                var position = pVictimRotation * pMidPoint + normal * pSize;
                Planes[0].SetNormalAndPosition(normal, position);
            }

            {
                // The six rotations applied to the same base vector give three pairs of opposite
                // normals: 0 and 180 about y, 90 and -90 about y, and -90 and 90 about x.
                var normal = origin * Quaternion.Euler(0, 90, 0) * CVector3.forward;
                var position = pVictimRotation * pMidPoint + normal * pSize;
                Planes[1].SetNormalAndPosition(normal, position);
            }

            {
                var normal = origin * Quaternion.Euler(0, -90, 0) * CVector3.forward;
                var position = pVictimRotation * pMidPoint + normal * pSize;
                Planes[2].SetNormalAndPosition(normal, position);
            }

            {
                var normal = origin * Quaternion.Euler(-90, 0, 0) * CVector3.forward;
                var position = pVictimRotation * pMidPoint + normal * pSize;
                Planes[3].SetNormalAndPosition(normal, position);
            }

            {
                var normal = origin * Quaternion.Euler(90, 0, 0) * CVector3.forward;
                var position = pVictimRotation * pMidPoint + normal * pSize;
                Planes[4].SetNormalAndPosition(normal, position);
            }

            {
                var normal = origin * Quaternion.Euler(0, 180, 0) * CVector3.forward;
                var position = pVictimRotation * pMidPoint + normal * pSize;
                Planes[5].SetNormalAndPosition(normal, position);
            }
        }
    }
}
