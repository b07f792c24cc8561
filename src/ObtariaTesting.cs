/*
 * On each left click, casts a ray from the main camera through the cursor. On a hit, it moves this
 * object to the hit point, facing along the ray, and cuts a decal from the hit object.
 */
using SolvoTix;
using UnityEngine;

public class ObtariaTesting : MonoBehaviour {
    CDecalMeshCutter cutter;

    public Material m;
    public Transform target;
    public float size = 1;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out hit)) {
                transform.forward = ray.direction;
                transform.position = hit.point;

                cutter = new CDecalMeshCutter(hit.transform, transform.position,
                transform.rotation, size);
                // The .1 offset moves the decal object back along the decal rotation's forward
                // axis from the hit object's position.
                var renderer = cutter.GetDecalRenderer(hit.transform, transform.position,
                transform.rotation, .1f);
                renderer.material = m;
            }
        }
    }

    void OnDrawGizmos() {

    }
}
