/*
 * Static string-keyed event bus: On registers typed Action callbacks, Emit calls every callback
 * stored under the exact name with the given arguments, and Reset drops all registrations. A
 * pattern given to On may list several names separated by '|', each receiving the same callback.
 */
using System.Collections.Generic;
using System;

public class LLEvent {
  private static Dictionary<string, List<KeyValuePair<int, Delegate>>> _callbacks =
  new Dictionary<string, List<KeyValuePair<int, Delegate>>>();

  private const int DEFAULT_PRIORITY = 1;

  private string[] names;

  /// <summary>
  /// Only used to split a pattern into its names.
  /// </summary>
  private LLEvent(string pattern) {
    names = pattern.Split('|');
  }

  public static void Emit(string pattern, params object[] args) {
    if (!_callbacks.ContainsKey(pattern)) {return;}

    foreach (KeyValuePair<int, Delegate> c in _callbacks[pattern]) {
      // DynamicInvoke needs arguments matching the delegate's parameter count and types, or it
      // throws.
      c.Value.DynamicInvoke(args);
    }
  }

  // Reset all the bindings
  public static void Reset() {
    _callbacks.Clear();
  }

  public static void On(string pattern, Action callback, int priority = DEFAULT_PRIORITY) {
    _addCallback(pattern, callback, priority);
  }

  public static void On<T1>(string pattern, Action<T1> callback, int priority = DEFAULT_PRIORITY) {
    _addCallback(pattern, callback, priority);
  }

  public static void On<T1, T2>(string pattern, Action<T1, T2> callback, int priority = DEFAULT_PRIORITY) {
    _addCallback(pattern, callback, priority);
  }

  public static void On<T1, T2, T3>(string pattern, Action<T1, T2, T3> callback, int priority = DEFAULT_PRIORITY) {
    _addCallback(pattern, callback, priority);
  }

  public static void On<T1, T2, T3, T4>(string pattern, Action<T1, T2, T3, T4> callback, int priority = DEFAULT_PRIORITY) {
    _addCallback(pattern, callback, priority);
  }

  private static void _addCallback(string pattern, Delegate callback, int priority) {
    LLEvent event_ = new LLEvent(pattern);
    for (int i = 0; i < event_.names.Length; i++) {
      if (!_callbacks.ContainsKey(event_.names[i])) {
        _callbacks[event_.names[i]] = new List<KeyValuePair<int, Delegate>>();
      }
      _insertForPriority(event_.names[i], callback, priority);
    }
  }

  private static void _insertForPriority(string key, Delegate callback, int priority) {
    // Keeps each list in descending priority; a new callback goes before the first strictly lower
    // one, so equal priorities run in registration order. Example: [2, 1] plus a new 1 gives [2,
    // 1, 1]; a new 3 goes first.
    for (int i = 0; i < _callbacks[key].Count; i++) {
      if (_callbacks[key][i].Key < priority) {
        _callbacks[key].Insert(i, new KeyValuePair<int, Delegate>(priority, callback));
        return;
      }
    }
    _callbacks[key].Add(new KeyValuePair<int, Delegate>(priority, callback));
  }
}
