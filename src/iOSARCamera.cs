/*
 * Listens to ARKit frame updates and calls ARCamera.Ready once, on the first frame whose point
 * cloud has any points; the handler is removed when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.XR.iOS;

public class iOSARCamera : MonoBehaviour {
  public ARCamera ARCamera;
  private bool _ready = false;

  // Use this for initialization
  void Start () {
    UnityARSessionNativeInterface.ARFrameUpdatedEvent += _ARFrameUpdated;
  }

  void OnDestroy() {
    UnityARSessionNativeInterface.ARFrameUpdatedEvent -= _ARFrameUpdated;
  }

  void _ARFrameUpdated(UnityARCamera cam)
  {
    Debug.Log("point could count: " + cam.pointCloudData.Length);
    if (!_ready && cam.pointCloudData.Length != 0)
    {
      // Session is ready
      this.ARCamera.Ready();
      _ready = true;
    }
  }
}
