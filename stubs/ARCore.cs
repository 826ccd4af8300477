// Stand-in for the ARCore device SDK (GoogleARCore). Not the SDK: the host sets whether the device
// has ARCore, whether it tracks and how many feature points it sees.
using System;

namespace GoogleARCore {
  public enum SessionStatus { None, Tracking }

  public static class Session {
    public static bool installed;
    public static SessionStatus Status;

    /// <summary>
    /// Throws TypeInitializationException while the device has no ARCore, as the SDK does.
    /// </summary>
    public static void CheckApkAvailability() {
      if (!installed) {
        throw new TypeInitializationException("GoogleARCore.Session", null);
      }
    }
  }

  public static class Frame {
    public static class PointCloud {
      public static int PointCount;
    }
  }
}
