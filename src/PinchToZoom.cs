/*
 * Scales the Construction object with a two-finger pinch, clamped between 0.5 and 2.5 on each
 * axis.
 */
using UnityEngine;

public class PinchToZoom : MonoBehaviour {
  public GameObject Construction;
  public bool DidZoom;

  // Update is called once per frame
  void Update () {
    if (Input.touchCount == 2) {
      DidZoom = true;
      // get current touch positions
      Touch tZero = Input.GetTouch (0);
      Touch tOne = Input.GetTouch (1);

      Vector2 tZeroPrevious = tZero.position - tZero.deltaPosition;
      Vector2 tOnePrevious = tOne.position - tOne.deltaPosition;

      float oldTouchDistance = (tZeroPrevious - tOnePrevious).magnitude;
      float currentTouchDistance = (tZero.position - tOne.position).magnitude;

      // Positive when the fingers move closer, which shrinks the object.
      float deltaDistance = oldTouchDistance - currentTouchDistance;
      ZoomConstruction(deltaDistance);
    }
  }

  private void ZoomConstruction(float delta) {
    Vector3 max = new Vector3(2.5f, 2.5f, 2.5f);
    Vector3 min = new Vector3(0.5f, 0.5f, 0.5f);
    // Each pixel of distance change alters scale by 0.001 per axis; fingers closing by 100 pixels
    // take a scale of 1 to 0.9.
    Construction.transform.localScale = Construction.transform.localScale - new Vector3(delta, delta, delta) * 0.001f;
    Construction.transform.localScale = Vector3.Max(min, Vector3.Min(Construction.transform.localScale, max));
  }
}
