/*
 * Rotates Construction around this object's position from single-finger swipes after a press,
 * ignoring moves under 2 pixels per frame.
 */
using UnityEngine;

public class SwipeToRotateV2 : MonoBehaviour {
  public GameObject Construction;
  public float RotationSpeed = 1f;
  [HideInInspector]
  public bool DidRotate = false;
  private bool _touchedDown = false;

  private Vector3 _toRotate = Vector3.zero;

  void Update () {
    if (Input.GetMouseButtonDown(0)) {
      _touchedDown = true;
    }
    if (_touchedDown && Input.touchCount == 1) {
      Vector2 deltaPos = Input.touches[0].deltaPosition;
      if (Mathf.Abs(deltaPos.x) + Mathf.Abs(deltaPos.y) >= 2) {
        // Horizontal swipes yaw around the object's up axis, vertical ones pitch around world
        // right; 40 pixels at speed 1 turn 2 degrees.
        _toRotate = new Vector3(deltaPos.y * RotationSpeed / 20f, -deltaPos.x * RotationSpeed / 20f, 0);
      }
    }

    if (_toRotate != Vector3.zero) {
      var point = transform.position;
      Construction.transform.RotateAround(point, Construction.transform.up, _toRotate.y);
      Construction.transform.RotateAround(point, Vector3.right, _toRotate.x);

      _toRotate = Vector3.zero;
      DidRotate = true;
    }
    if (Input.GetMouseButtonUp(0)) { _touchedDown = false; }
  }
}
