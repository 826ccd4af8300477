// Stand-in for the analytics service (Fabric.Answers). Not the service: each event prints a line
// with its attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fabric.Answers {
  public static class Answers {
    /// <summary>
    /// contentType and contentId are ignored and left out of the printed line, unlike Answers,
    /// which records them with the event.
    /// </summary>
    public static void LogContentView(string contentName, string contentType = null, string contentId = null, Dictionary<string, object> customAttributes = null) {
      Print("ContentView", contentName, customAttributes);
    }

    public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null) {
      Print("Custom", eventName, customAttributes);
    }

    public static void LogLevelStart(string level, Dictionary<string, object> customAttributes = null) {
      Print("LevelStart", level, customAttributes);
    }

    private static void Print(string kind, string name, Dictionary<string, object> attributes) {
      var text = attributes == null ? "" : " " + string.Join(" ", attributes.Select(a => a.Key + "=" + a.Value));
      Console.WriteLine("Answers." + kind + " " + name + text);
    }
  }
}
