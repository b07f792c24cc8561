/*
 * Shows a smoothed frame rate on this object's text mesh, and destroys the object in Awake when
 * debug mode is off.
 */
using UnityEngine;
using SolvoTix;

namespace RenteNix
{
  public class FPSDisplay : MonoBehaviour
  {
    float deltaTime = 0.0f;
    tk2dTextMesh textMesh = null;

    void Awake()
    {
      if (ConfigDebug.Instance.debugMode == false) { Destroy(gameObject); }
      textMesh = GetComponent<tk2dTextMesh>();
    }

    void Update()
    {
      // Exponential moving average giving each new frame 10% weight: average 0.02 with a 0.03 s
      // frame becomes 0.021, about 48 fps; the first frames read high because it starts at zero.
      deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
      float fps = 1.0f / deltaTime;
      textMesh.text = string.Format("{0:0.} fps", fps);
    }

    void OnDestroy()
    {
      textMesh = null;
    }
  }
}
