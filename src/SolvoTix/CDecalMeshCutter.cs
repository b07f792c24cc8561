/*
 * Cuts a box-shaped piece out of a target's mesh and wraps it in a new decal object.
 * GetDecalRenderer sets the shared CDecalPlanes around the decal point in the target's local axes,
 * then sorts each triangle. A triangle wholly outside any plane is dropped, one inside all six is
 * kept whole, and one crossing a plane joins a border list. A second pass clips each border
 * triangle plane by plane, appending any piece a cut splits off, and keeps what remains. UVs come
 * from the kept border triangles' bounds in decal axes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolvoTix {
    public class CDecalMeshCutter {
        private const string Decal = "Decal";

        private static bool DebugEnabled = true;

        // A cut point lands a rounding error off its plane; within this it counts as inside, so
        // the pieces appended by clipping are not cut again without end.
        private const float Tolerance = 1e-5f;

        /// <summary>
        /// The output mesh has no shared vertices: AddTriangle appends three vertices and three
        /// indices pointing at them, so index i always names vertex i.
        /// </summary>
        private List<Vector3> finalVerts = new List<Vector3>(4);
        private List<Vector2> finalUvs = new List<Vector2>(2);
        private List<int> finalIndicies = new List<int>(6);

        /// <summary>
        /// Holds triangles crossing a box face, three consecutive entries each. Clipping rewrites
        /// entries in place and appends the triangles it splits off, which the second pass then
        /// clips too. These lists and the bounds are never cleared, so one instance holds one
        /// decal's data.
        /// </summary>
        private List<Vector3> borderVerts = new List<Vector3>();

        private float size;
        // Turns the target's local space into the decal's, whose x and y the UVs follow.
        private Quaternion toDecal;
        /// <summary>
        /// Minimums start at float.MaxValue and maximums at float.MinValue so the first vertex
        /// checked always replaces them.
        /// </summary>
        private float minX = float.MaxValue;
        private float maxX = float.MinValue;
        private float minY = float.MaxValue;
        private float maxY = float.MinValue;

        /// <summary>
        /// Only pSize is stored; GetDecalRenderer uses it as the distance from the decal point to
        /// each cutting plane.
        /// </summary>
        public CDecalMeshCutter(Transform pVictim, Vector3 pMidPoint, Quaternion pRotation, float pSize) {
            size = pSize;
        }

        public void Init() {
        }

        public void CreateDecalMesh(Collider[] pTarget, Vector3 pMidPoint, Quaternion pRotation, float pOffset) {
        }

        /// <summary>
        /// Requires a MeshFilter on pTarget. Vertices stay in the target's local space throughout,
        /// so the planes and the returned object are set up in that frame too.
        /// </summary>
        public MeshRenderer GetDecalRenderer(Transform pTarget, Vector3 pMidPoint, Quaternion pRotation,
        float pOffset) {
            var originalMesh = pTarget.GetComponent<MeshFilter>().sharedMesh;

            var vertices = originalMesh.vertices;


            // Inverse(target) * decal is the decal's rotation seen from the target's axes;
            // inverting it maps target-local points onto the decal's axes for CheckMinMax and the
            // UVs.
            toDecal = Quaternion.Inverse(Quaternion.Inverse(pTarget.rotation) * pRotation);
            // The offset from the target's position is passed in world axes; Init turns it into
            // the target's axes to match the vertices.
            CDecalPlanes.Init(pMidPoint - pTarget.position, pRotation, pTarget.rotation, size);

            // Indices are read per submesh and stepped by three, so each submesh is read as a
            // triangle list, and all of them end up in one output index list.
            int[][] triangles = new int[originalMesh.subMeshCount][];

            for (int i = 0; i < triangles.Length; i++) {
                triangles[i] = originalMesh.GetIndices(i);
            }


            for (int i = 0; i < triangles.Length; i++) {
                for (int j = 0; j < triangles[i].Length; j += 3) {
                    var index1 = triangles[i][j];
                    var index2 = triangles[i][j + 1];
                    var index3 = triangles[i][j + 2];

                    var vert1 = vertices[index1];
                    var vert2 = vertices[index2];
                    var vert3 = vertices[index3];

                    // A triangle stops at the first plane that decides it. Wholly outside drops
                    // it, and crossing sends it to the border list. Only a triangle inside every
                    // plane reaches the last one and is added.
                    for (int k = 0; k < CDecalPlanes.Planes.Length; k++) {
                        var result = ProcessTriangleFirstpass(vert1, vert2, vert3, CDecalPlanes.Planes[k],
                        k == CDecalPlanes.Planes.Length - 1);

                        if (result == ETriagnePosition.Right) {
                            break;
                        } else if (result == ETriagnePosition.Intersact) {
                            borderVerts.Add(vert1);
                            borderVerts.Add(vert2);
                            borderVerts.Add(vert3);
                            break;
                        }
                    }
                }
            }

            // Count is read on each pass, so triangles appended by clipping are processed as well,
            // each starting again from the first plane.
            for (int i = 0; i < borderVerts.Count; i += 3) {
                for (int j = 0; j < CDecalPlanes.Planes.Length; j++) {
                    var result = ProcessBorderTriangle(i, i + 1, i + 2, CDecalPlanes.Planes[j],
                    j == CDecalPlanes.Planes.Length - 1);
                    if (false == result) {
                        break;
                    }
                }
            }

            for (int i = 0; i < finalVerts.Count; i++) {
                // UVs map the border triangles' x/y bounds (decal axes) to 0..1. For example, x = 0.5 with minX
                // = 0 and maxX = 2 gives u = 0.25. Interior triangles are outside these bounds and
                // may fall outside 0..1. With no border triangle, max - min is infinite and every
                // UV is 0.
                var vert = toDecal * finalVerts[i];
                finalUvs.Add(new Vector2((vert.x - minX) / (maxX - minX),
                (vert.y - minY) / (maxY - minY)));
            }

            var decal = new GameObject(Decal);
            decal.AddComponent<MeshFilter>().sharedMesh = new Mesh() {
                    vertices = CUtils.GetArray(finalVerts),
                triangles = CUtils.GetArray(finalIndicies),
                uv = CUtils.GetArray(finalUvs)
            };

            // The decal takes the target's rotation and position, since its vertices are
            // target-local, then moves pOffset against the decal's forward axis.
            decal.transform.position = pTarget.transform.position - pRotation * CVector3.forward * pOffset;
            decal.transform.rotation = pTarget.transform.rotation;

            return decal.AddComponent<MeshRenderer>();
        }

        private enum ETriagnePosition {
            Left = 0,
            Intersact = 1,
            Right = 2,
        };

        /// <summary>
        /// GetSide is true on the normal's side, which is outside the box because every plane faces
        /// outward; a vertex exactly on the plane counts as inside. An all-inside triangle is added
        /// only on the last plane, since earlier planes would have stopped any other.
        /// </summary>
        private ETriagnePosition ProcessTriangleFirstpass(Vector3 pVert1, Vector3 pVert2, Vector3 pVert3,
        Plane pPlane, bool pAddToList) {
            var outside1 = pPlane.GetSide(pVert1);
            var outside2 = pPlane.GetSide(pVert2);
            var outside3 = pPlane.GetSide(pVert3);

            if (outside1 && outside2 && outside3) {
                return ETriagnePosition.Right;
            } else if (!outside1 && !outside2 && !outside3) {
                if (pAddToList) {
                    AddTriangle(pVert1, pVert2, pVert3);
                }

                return ETriagnePosition.Left;
            }

            return ETriagnePosition.Intersact;
        }


        private void Debug(Vector3 pMidPoint, Quaternion pRotation, float pSize) {
            var color = new Color(1, 0, 0, .3f);

            var mat = Matrix4x4.TRS(pMidPoint, pRotation, CVector3.one);
        }

        private void AddTriangle(Vector3 pVert1, Vector3 pVert2, Vector3 pVert3) {
            finalVerts.Add(pVert1);
            finalVerts.Add(pVert2);
            finalVerts.Add(pVert3);

            var totalCount = finalVerts.Count;

            finalIndicies.Add(totalCount - 3);
            finalIndicies.Add(totalCount - 2);
            finalIndicies.Add(totalCount - 1);
        }

        /// <summary>
        /// Bounds are taken in decal axes, so the UVs follow the decal's x and y whatever the
        /// target's rotation; only kept border triangles feed them.
        /// </summary>
        private void CheckMinMax(Vector3 pVec) {
            pVec = toDecal * pVec;
            if (minX > pVec.x) {
                minX = pVec.x;
            }

            if (maxX < pVec.x) {
                maxX = pVec.x;
            }

            if (minY > pVec.y) {
                minY = pVec.y;
            }

            if (maxY < pVec.y) {
                maxY = pVec.y;
            }
        }

        /// <summary>
        /// Returns false when all three vertices are outside, which drops the triangle. Otherwise
        /// it clips the triangle against this plane, and after the last plane adds it and widens
        /// the UV bounds.
        /// </summary>
        private bool ProcessBorderTriangle(int pVert1, int pVert2, int pVert3, Plane pPlane,
        bool pLastPlane) {
            var vert1 = borderVerts[pVert1];
            var vert2 = borderVerts[pVert2];
            var vert3 = borderVerts[pVert3];

            var outside1 = pPlane.GetDistanceToPoint(vert1) > Tolerance;
            var outside2 = pPlane.GetDistanceToPoint(vert2) > Tolerance;
            var outside3 = pPlane.GetDistanceToPoint(vert3) > Tolerance;

            if (outside1 && outside2 && outside3) {
                return false;
            }

            // The first vertex on the outside is clipped against this plane; a second one outside
            // is moved in the same call. The others follow in the triangle's order, so its winding
            // is kept.
            if (outside1) {
                CheckBorderTriangle(pVert1, outside2, pVert2, outside3, pVert3, pPlane);
            } else if (outside2) {
                CheckBorderTriangle(pVert2, outside3, pVert3, outside1, pVert1, pPlane);
            } else if (outside3) {
                CheckBorderTriangle(pVert3, outside1, pVert1, outside2, pVert2, pPlane);
            }

            if (pLastPlane) {
                AddTriangle(borderVerts[pVert1], borderVerts[pVert2], borderVerts[pVert3]);
                CheckMinMax(borderVerts[pVert1]);
                CheckMinMax(borderVerts[pVert2]);
                CheckMinMax(borderVerts[pVert3]);
            }

            return true;
        }

        /// <summary>
        /// With both other vertices inside, the outside vertex is moved to the first crossing and
        /// an extra triangle is appended to fill the quad, in the triangle's own winding (the quad
        /// runs crossing 1, second, third, crossing 2). With one other vertex also
        /// outside, both outside vertices move to their crossings toward the inside vertex.
        /// </summary>
        private void CheckBorderTriangle(int pPositiveVert, bool pSecondVertSide, int pSecondVert,
        bool pThirtVertSide, int pThirtVert, Plane pPlane) {
            if (!pSecondVertSide && !pThirtVertSide) {
                var intersactPoint1 = GetIntersactPoint(pPlane, borderVerts[pPositiveVert],
                borderVerts[pSecondVert]);
                var intersactPoint2 = GetIntersactPoint(pPlane, borderVerts[pPositiveVert],
                borderVerts[pThirtVert]);

                borderVerts[pPositiveVert] = intersactPoint1;

                // The appended triangle is processed later by the loop in GetDecalRenderer from
                // the first plane, so it is clipped against every plane.
                borderVerts.Add(borderVerts[pThirtVert]);
                borderVerts.Add(intersactPoint2);
                borderVerts.Add(intersactPoint1);
            } else if (!pSecondVertSide) {
                var intersactPoint1 = GetIntersactPoint(pPlane, borderVerts[pPositiveVert],
                borderVerts[pSecondVert]);
                var intersactPoint2 = GetIntersactPoint(pPlane, borderVerts[pThirtVert],
                borderVerts[pSecondVert]);

                borderVerts[pPositiveVert] = intersactPoint1;
                borderVerts[pThirtVert] = intersactPoint2;
            } else if (!pThirtVertSide) {
                var intersactPoint1 = GetIntersactPoint(pPlane, borderVerts[pPositiveVert],
                borderVerts[pThirtVert]);
                var intersactPoint2 = GetIntersactPoint(pPlane, borderVerts[pSecondVert],
                borderVerts[pThirtVert]);

                borderVerts[pPositiveVert] = intersactPoint1;
                borderVerts[pSecondVert] = intersactPoint2;
            }
        }

        /// <summary>
        /// Every caller passes an outside point as pPointA and an inside one as pPointB. distA is
        /// above Tolerance and distB is not, so the denominator is above zero.
        /// </summary>
        private Vector3 GetIntersactPoint(Plane pPlane, Vector3 pPointA, Vector3 pPointB) {
            var distA = pPlane.GetDistanceToPoint(pPointA);
            var distB = pPlane.GetDistanceToPoint(pPointB);

            // The fraction is where the signed distance reaches zero along A to B. For example,
            // distA = 2 and distB = -1 give 2 / 3, and the point's distance is 2 + (2/3)(-3) = 0.
            var fraction = distA / (distA - distB);

            var nDir = pPointB - pPointA;

            return pPointA + (fraction * nDir);
        }

        /// <summary>
        /// When collected, drops the references to the working lists.
        /// </summary>
        ~CDecalMeshCutter() {
            finalVerts = null;
            finalIndicies = null;
            finalUvs = null;
            borderVerts = null;
        }
    }
}
