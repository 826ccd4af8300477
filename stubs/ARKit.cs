// Stand-in for the ARKit plugin (UnityEngine.XR.iOS). Not the plugin: the host sends the session's
// frames with SendFrame.
namespace UnityEngine.XR.iOS {
  public struct UnityARCamera {
    public Vector3[] pointCloudData;
  }

  public static class UnityARSessionNativeInterface {
    public delegate void ARFrameUpdate(UnityARCamera camera);

    public static event ARFrameUpdate ARFrameUpdatedEvent;

    public static void SendFrame(UnityARCamera camera) {
      if (ARFrameUpdatedEvent != null) {
        ARFrameUpdatedEvent(camera);
      }
    }
  }
}
