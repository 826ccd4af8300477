using UnityEngine;

public class SwipeToTranslate : MonoBehaviour {
  public GameObject Construction;
  public float TranslateSpeed = 0.005f;
  [HideInInspector]
  public bool DidTranslate = false;
  private bool _touchedDown = false;

  private Vector3 _toTranslate = Vector3.zero;

  void Update () {
    int button = 0;
    if (Input.GetMouseButtonDown(button)) {
      _touchedDown = true;
    }

    // Needs a press first, then two fingers down together.
    if (_touchedDown && Input.touchCount == 2) {
      // Moves by the average finger delta. 100 px at speed 0.005 gives 0.05 units.
      Vector2 averageDelta = (Input.touches[0].deltaPosition + Input.touches[1].deltaPosition) / 2;
      _toTranslate = new Vector3(averageDelta.x * TranslateSpeed / 10, averageDelta.y * TranslateSpeed / 10, 0);
    }

    // Apply the translation at the end of the function once the action is known
    if (_toTranslate != Vector3.zero) {
      // Push current rotation then identity stack for stable translation in camera view
      var previousRotation = Construction.transform.rotation;
      // Clearing the rotation makes Translate use world axes, not the tilted local ones.
      Construction.transform.rotation = Quaternion.identity;
      Construction.transform.Translate(_toTranslate);
      Construction.transform.rotation = previousRotation;

      _toTranslate = Vector3.zero;
      DidTranslate = true;
    }
    if (Input.GetMouseButtonUp(button)) { _touchedDown = false; }
  }
}
