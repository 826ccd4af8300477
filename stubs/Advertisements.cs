// Stand-in for the ad service (UnityEngine.Advertisements). Not the service: it is ready once
// initialised, and showing an ad prints a line.
using System;

namespace UnityEngine.Advertisements {
  public static class Advertisement {
    private static bool _initialized;

    public static void Initialize(string gameId, bool testMode) {
      _initialized = true;
    }

    public static bool IsReady() {
      return _initialized;
    }

    public static void Show() {
      Console.WriteLine("Advertisement.Show: an ad is shown");
    }
  }
}
