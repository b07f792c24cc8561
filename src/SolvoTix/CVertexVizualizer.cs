/*
 * Draws a gizmo sphere at each vertex of this object's shared mesh, in the chosen color and
 * radius.
 */
using UnityEngine;

namespace SolvoTix {
    /// <summary>
    /// CVertexVizualizer component. Created to visualize mesh's vertices.
    /// </summary>
    public class CVertexVizualizer : CExtendedMonoBehaviour {
        [SerializeField] private Color color = Color.red;
        [SerializeField] private float sphereRadius = .025f;

        private void OnDrawGizmos() {
            var mesh = GetComponent<MeshFilter>().sharedMesh;
            var vertices = mesh.vertices;


            for (int i = 0; i < vertices.Length; i++) {
                Gizmos.color = color;

                // Vertices are placed by the object's rotation and position; its scale is not
                // applied.
                var worldPosition = trans.position + trans.rotation * vertices[i];
                Gizmos.DrawSphere(worldPosition, sphereRadius);
            }
        }
    }
}
