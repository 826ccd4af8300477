using UnityEngine;

public class Reset : MonoBehaviour {
  static private int count = -1;

  // Use this for initialization
	void Start () {}

  // Update is called once per frame
  void Update () {}

  void OnClick() {
    // The name passed must match OnFadeFinished below, or the scene never reloads.
    Fade.Out(gameObject, "OnFadeFinished");
  }

  void OnFadeFinished() {
    // The handlers of the old scene's objects would outlive them.
    LLEvent.Reset();
    Application.LoadLevel("mainscene");
  }
}
