/*
 * Holds decal placement settings from the inspector, a queue of CDecalMeshCutter objects and a
 * per-thread flag array. ApplyDecal takes a point, normal and size; only when raycasting is
 * requested and rayCastsPerEdge is positive does it derive a center above the surface and loop
 * over a square rayCastsPerEdge-by-rayCastsPerEdge grid. Thread ids are passed as nullable ints,
 * and only non-null ids enter the thread branches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolvoTix{
    public class CDecalManager : CExtendedMonoBehaviour {
        /// <summary>
        /// Init sizes runningThreads from this value, so it must be set before Init runs.
        /// </summary>
        [SerializeField][Range(0, 6)] private int threadCount = 0;
        /// <summary>
        /// The nested loops in ApplyDecal run this value squared times, so 3 gives 9 passes, while
        /// 0 skips the raycast branch entirely.
        /// </summary>
        [SerializeField][Range(0, 10)] private int rayCastsPerEdge = 0;

        [SerializeField] private LayerMask rayCastMask;
        /// <summary>
        /// Stays null until Init allocates one slot per thread.
        /// </summary>
        private bool[] runningThreads;

        private List<CDecalMeshCutter> queuedDecals = new List<CDecalMeshCutter>();

        private void Awake() {}

        private void Update() {}

        public void ApplyDecal(Vector3 pPoint, Vector3 pNormal, float pSize, bool pTryRaycast) {
            if(pTryRaycast && rayCastsPerEdge > 0) {
                float lStep = pSize / threadCount;
                // Offsets the point along the normal by half the size, so size 2 with an upward
                // unit normal gives a point 1 unit above.
                Vector3 lCenter = pPoint + pNormal * (pSize / 2.0f);
                
                // Nullable so that having no hit yet can be told apart from a hit at the origin.
                Vector3? lClosestHit = null;
                for (int i = 0;i < rayCastsPerEdge;i++) {
                    for (int j = 0;j < rayCastsPerEdge;j++) {

                    }
                }
            }
        }

        public void ReleasThread(int pId) {
            if(queuedDecals.Count > 0) {
            }
        }

        public void OnDecalComputeComplete(CDecalMeshCutter pDecal, int? pThreadId) {
            if(pThreadId != null) {
                
            }
        }

        private void ProcessDecal(CDecalMeshCutter pDecal, int? pThreadId) {
            if(pThreadId != null) {

            }
        }

        private void Init() {
            runningThreads = new bool[threadCount];
        }
    }
}
