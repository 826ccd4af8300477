using UnityEngine;

public class GyroCamera : MonoBehaviour {
  public ARCamera ARCamera;
  private bool _ready = false;

  // Update is called once per frame
  void Update () {
    var attitude = Input.gyro.attitude;
    // An identity attitude is taken as no gyro data yet; Ready is called once.
    if (!_ready && attitude != Quaternion.identity) {
      // Gyro is Ready
      this.ARCamera.Ready();
      _ready = true;
    }
    if (!_ready) {return;}

    // Real quaternion conversion
    Quaternion q2 = new Quaternion(attitude.x, attitude.y, -attitude.z, -attitude.w);
    // The rotation is rebuilt from a fixed 90° tilt every frame, so nothing accumulates.
    transform.rotation = Quaternion.Euler(90f, 0f, 0f);
    transform.Rotate(q2.eulerAngles.x, q2.eulerAngles.y, q2.eulerAngles.z );
  }
}
