// Stand-in for the Unity engine (UnityEngine): game objects and components, the messages the engine
// sends by name, coroutines, transforms, input, devices and the small services that src/ calls. Not
// Unity: a plain stand-in that lets the game's scripts run in a console host (example/), which
// builds the scene, calls Engine.Frame for each frame and sets the input and the devices. It has no
// physics and no rendering, and a parent's scale does not reach its children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    public virtual string name { get; set; }
    internal bool destroyed;

    public static implicit operator bool(Object o) {
      return o != null && !o.destroyed;
    }

    /// <summary>
    /// Takes effect at the end of the frame.
    /// </summary>
    public static void Destroy(Object o) {
      Engine.doomed.Add(o);
    }

    /// <summary>
    /// Copies the object with its children and components; references inside the copy point at the
    /// copies, as Unity does.
    /// </summary>
    public static GameObject Instantiate(GameObject original) {
      var copies = new Dictionary<object, object>();
      var copy = original.Copy(null, copies);
      foreach (var component in copies.Values.OfType<Component>()) {
        for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType) {
          foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
            field.SetValue(component, Remap(field.GetValue(component), copies));
          }
        }
      }
      copy.name = original.name + "(Clone)";
      Engine.Propagate(copy);
      return copy;
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
      var copy = Instantiate(original);
      copy.transform.position = position;
      copy.transform.rotation = rotation;
      return copy;
    }

    private static object Remap(object value, Dictionary<object, object> copies) {
      var list = value as IList;
      if (list != null && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0])) {
        var newList = (IList)Activator.CreateInstance(value.GetType());
        foreach (var item in list) {
          newList.Add(Remap(item, copies));
        }
        return newList;
      }
      return value != null && copies.ContainsKey(value) ? copies[value] : value;
    }
  }

  public class GameObject : Object {
    internal List<Component> components = new List<Component>();
    public Transform transform { get; private set; }
    public bool activeSelf { get; private set; } = true;

    /// <summary>
    /// A new root object of the scene; with typeof(RectTransform) it gets a RectTransform.
    /// </summary>
    public GameObject(string name, params Type[] components) {
      this.name = name;
      transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
      transform.gameObject = this;
      Engine.objects.Add(this);
    }

    public bool activeInHierarchy {
      get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value) {
      activeSelf = value;
      Engine.Propagate(this);
    }

    public T GetComponent<T>() {
      return components.OfType<T>().FirstOrDefault();
    }

    public T AddComponent<T>() where T : Component, new() {
      var component = new T();
      component.gameObject = this;
      components.Add(component);
      Engine.Propagate(this);
      return component;
    }

    /// <summary>
    /// Calls the method of that name, private or not, on each component that has one.
    /// </summary>
    public void SendMessage(string methodName, object value = null) {
      foreach (var component in components.ToList()) {
        Engine.Send(component, methodName, value);
      }
    }

    /// <summary>
    /// Finds an active object by name, or by a path "A/B" from a root object.
    /// </summary>
    public static GameObject Find(string name) {
      int slash = name.IndexOf('/');
      foreach (var o in Engine.objects) {
        if (slash < 0 ? o.name != name : o.name != name.Substring(0, slash) || o.transform.parent != null) {continue;}
        var found = slash < 0 ? o.transform : o.transform.Find(name.Substring(slash + 1));
        if (found != null && found.gameObject.activeInHierarchy) {
          return found.gameObject;
        }
      }
      return null;
    }

    internal GameObject Copy(Transform parent, Dictionary<object, object> copies) {
      var copy = new GameObject(name) { activeSelf = activeSelf };
      copies[this] = copy;
      copy.transform.localPosition = transform.localPosition;
      copy.transform.localRotation = transform.localRotation;
      copy.transform.localScale = transform.localScale;
      copy.transform.SetParent(parent, false);
      copies[transform] = copy.transform;
      foreach (var component in components) {
        var c = component.Copy(copy);
        copy.components.Add(c);
        copies[component] = c;
      }
      foreach (var child in Engine.objects.Where(o => o.transform.parent == transform).ToList()) {
        child.Copy(copy.transform, copies);
      }
      return copy;
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    internal bool awoken, started, live;

    public override string name {
      get { return gameObject.name; }
      set { gameObject.name = value; }
    }

    public T GetComponent<T>() {
      return gameObject.GetComponent<T>();
    }

    internal Component Copy(GameObject owner) {
      var copy = (Component)MemberwiseClone();
      copy.gameObject = owner;
      copy.awoken = copy.started = copy.live = false;
      return copy;
    }
  }

  public class MonoBehaviour : Component {
    /// <summary>
    /// Runs the routine up to its first yield now; it goes on after a frame (null) or after
    /// WaitForSeconds of game time, while this object stays active.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) {
      Engine.Resume(new Engine.Routine { owner = this, steps = routine });
    }
  }

  public class Transform : Component {
    public Vector3 localPosition;
    internal Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    private Transform _parent;

    public Vector3 position {
      get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
      set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
    }

    public Quaternion rotation {
      get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
      set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    }

    public Vector3 up { get { return rotation * Vector3.up; } }

    /// <summary>
    /// Setting it keeps the world pose.
    /// </summary>
    public Transform parent {
      get { return _parent; }
      set { SetParent(value, true); }
    }

    public void SetParent(Transform parent, bool worldPositionStays) {
      Vector3 worldPosition = position;
      Quaternion worldRotation = rotation;
      _parent = parent;
      if (worldPositionStays) {
        position = worldPosition;
        rotation = worldRotation;
      }
    }

    public Transform Find(string path) {
      Transform found = this;
      foreach (var name in path.Split('/')) {
        found = Engine.objects.FirstOrDefault(o => o.transform._parent == found && o.name == name)?.transform;
        if (found == null) {break;}
      }
      return found;
    }

    public void RotateAround(Vector3 point, Vector3 axis, float angle) {
      var turn = Quaternion.AngleAxis(angle, axis);
      position = point + turn * (position - point);
      rotation = turn * rotation;
    }

    public void Rotate(float xAngle, float yAngle, float zAngle) {
      localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public void Translate(Vector3 translation) {
      position = position + rotation * translation;
    }

    internal bool IsChildOf(Transform ancestor) {
      for (var t = this; t != null; t = t._parent) {
        if (t == ancestor) {return true;}
      }
      return false;
    }
  }

  public class RectTransform : Transform {
    public Vector2 sizeDelta;

    public Vector3 localEulerAngles {
      get { return localRotation.eulerAngles; }
      set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
    }
  }

  /// <summary>
  /// The player loop, which the host drives.
  /// </summary>
  public static class Engine {
    public static List<GameObject> objects = new List<GameObject>();
    internal static List<Object> doomed = new List<Object>();
    internal static List<Routine> routines = new List<Routine>();
    internal static bool loading;
    internal static string nextScene;
    private static int _frameCount;
    private static Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

    internal class Routine {
      public MonoBehaviour owner;
      public IEnumerator steps;
      public int frame;
      public float wakeTime;
    }

    /// <summary>
    /// One frame of 1/60 s: Start where due, Update, the coroutines, then the destroys, a scene
    /// load asked for, and the end of this frame's input.
    /// </summary>
    public static void Frame() {
      _frameCount++;
      Time.time = _frameCount * Time.deltaTime;
      var components = objects.SelectMany(o => o.components).ToList();
      foreach (var c in components.Where(c => c.live && !c.started)) {
        c.started = true;
        Send(c, "Start");
      }
      foreach (var c in components.Where(c => c.live && c.started)) {
        Send(c, "Update");
      }
      foreach (var r in routines.ToList()) {
        if (_frameCount >= r.frame && Time.time + 1e-4f >= r.wakeTime) {Resume(r);}
      }
      foreach (var o in doomed) {
        var component = o as Component;
        if (component != null) {
          SendOnDestroy(new[] { component });
          component.gameObject.components.Remove(component);
          continue;
        }
        o.destroyed = true;
        var subtree = objects.Where(x => x.transform.IsChildOf(((GameObject)o).transform)).ToList();
        SendOnDestroy(subtree.SelectMany(x => x.components).ToList());
        objects.RemoveAll(subtree.Contains);
      }
      doomed.Clear();
      if (nextScene != null) {
        string name = nextScene;
        nextScene = null;
        SceneManagement.SceneManager.LoadScene(name);
      }
      Input.EndFrame();
    }

    /// <summary>
    /// OnDestroy to the components that were ever awake.
    /// </summary>
    internal static void SendOnDestroy(IEnumerable<Component> components) {
      foreach (var c in components.Where(c => c.awoken)) {
        Send(c, "OnDestroy");
      }
    }

    internal static void Resume(Routine r) {
      routines.Remove(r);
      try {
        if (!r.owner.live || !r.steps.MoveNext()) {return;}
      }
      catch (Exception e) {
        Console.WriteLine(e.GetType().Name + ": " + e.Message + " in a coroutine of " + r.owner.GetType().Name);
        return;
      }
      var wait = r.steps.Current as WaitForSeconds;
      r.frame = _frameCount + 1;
      r.wakeTime = Time.time + (wait == null ? 0 : wait.seconds);
      routines.Add(r);
    }

    /// <summary>
    /// Awake (once) and OnEnable to the components that became active, OnDisable to those that
    /// stopped being active, in this object and below it.
    /// </summary>
    internal static void Propagate(GameObject root) {
      if (loading) {return;}
      foreach (var o in objects.Where(o => o.transform.IsChildOf(root.transform)).ToList()) {
        bool on = o.activeInHierarchy;
        foreach (var c in o.components.ToList()) {
          if (c.live == on) {continue;}
          c.live = on;
          if (on && !c.awoken) {
            c.awoken = true;
            Send(c, "Awake");
          }
          Send(c, on ? "OnEnable" : "OnDisable");
        }
      }
    }

    /// <summary>
    /// An exception in a script is printed, and the frame goes on, as in Unity.
    /// </summary>
    internal static void Send(Component c, string methodName, object value = null) {
      MethodInfo method;
      if (!_methods.TryGetValue((c.GetType(), methodName), out method)) {
        method = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        _methods[(c.GetType(), methodName)] = method;
      }
      if (method == null) {return;}
      try {
        method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { value });
      }
      catch (TargetInvocationException e) {
        var error = e.InnerException.GetBaseException();
        Console.WriteLine(error.GetType().Name + ": " + error.Message + " in " + c.GetType().Name + "." + methodName);
      }
    }
  }

  public class WaitForSeconds {
    internal float seconds;

    public WaitForSeconds(float seconds) {
      this.seconds = seconds;
    }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public class HideInInspector : Attribute {}

  public class Camera : Component {
    /// <summary>
    /// The first active camera.
    /// </summary>
    public static Camera main {
      get { return Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
    }
  }

  public class Collider : Component {}

  public class Collision {
    public Collider collider;
  }

  public class Material : Object {
    public Color color = new Color(1, 1, 1);
  }

  public class MeshRenderer : Component {
    private Material _material;

    /// <summary>
    /// Each renderer has its own material.
    /// </summary>
    public Material material {
      get { return _material ?? (_material = new Material()); }
    }
  }

  public class Sprite : Object {}

  public class Texture : Object {}

  /// <summary>
  /// A camera device that the host names, with the rotation and mirroring of its video.
  /// </summary>
  public struct WebCamDevice {
    public string name;
    public bool isFrontFacing;
    public int rotation;
    public bool mirrored;
  }

  /// <summary>
  /// The video of a device, at the size asked for.
  /// </summary>
  public class WebCamTexture : Texture {
    public static WebCamDevice[] devices = new WebCamDevice[0];
    public int width, height, videoRotationAngle;
    public bool videoVerticallyMirrored;

    public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) {
      var device = devices.First(d => d.name == deviceName);
      name = deviceName;
      width = requestedWidth;
      height = requestedHeight;
      videoRotationAngle = device.rotation;
      videoVerticallyMirrored = device.mirrored;
    }

    public void Play() {}
  }

  public enum KeyCode { None, Escape }

  public struct Touch {
    public Vector2 position, deltaPosition;
  }

  public class Gyroscope {
    public Quaternion attitude = Quaternion.identity;
  }

  /// <summary>
  /// The host sets the input of a frame; it is cleared at the end of that frame, but for the gyro.
  /// </summary>
  public static class Input {
    public static Touch[] touches = new Touch[0];
    public static Gyroscope gyro = new Gyroscope();
    public static bool mouseButtonDown, mouseButtonUp;
    public static Vector2 mouseDelta;
    public static KeyCode keyDown;

    public static int touchCount { get { return touches.Length; } }
    public static Touch GetTouch(int index) { return touches[index]; }
    public static bool GetKeyDown(KeyCode key) { return key == keyDown; }
    public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
    public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonUp; }

    public static float GetAxis(string axisName) {
      return axisName == "Mouse X" ? mouseDelta.x : axisName == "Mouse Y" ? mouseDelta.y : 0;
    }

    internal static void EndFrame() {
      touches = new Touch[0];
      mouseButtonDown = mouseButtonUp = false;
      mouseDelta = Vector2.zero;
      keyDown = KeyCode.None;
    }
  }

  public static class Time {
    public static float deltaTime = 1f / 60;
    internal static float time;
  }

  public static class Screen {
    public static int width = 1080, height = 1920;
  }

  public static class Debug {
    public static void Log(object message) {
      Console.WriteLine(message);
    }
  }

  public static class Random {
    private static System.Random _random = new System.Random();

    public static int Range(int min, int max) {
      return _random.Next(min, max);
    }
  }

  public static class Application {
    /// <summary>
    /// Set by Quit; the host ends the program.
    /// </summary>
    public static bool quitRequested;

    public static void OpenURL(string url) {
      Console.WriteLine("Application.OpenURL " + url);
    }

    public static void Quit() {
      Console.WriteLine("Application.Quit");
      quitRequested = true;
    }

    /// <summary>
    /// The scene is destroyed and loaded again at the end of the frame.
    /// </summary>
    public static void LoadLevel(string name) {
      Engine.nextScene = name;
    }
  }

  /// <summary>
  /// Kept in the file PlayerPrefs.txt of the working folder, a "key=value" line each.
  /// </summary>
  public static class PlayerPrefs {
    private const string FileName = "PlayerPrefs.txt";

    private static Dictionary<string, int> Load() {
      if (!File.Exists(FileName)) {return new Dictionary<string, int>();}
      return File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
    }

    public static bool HasKey(string key) {
      return Load().ContainsKey(key);
    }

    public static int GetInt(string key) {
      int value;
      Load().TryGetValue(key, out value);
      return value;
    }

    public static void SetInt(string key, int value) {
      var values = Load();
      values[key] = value;
      File.WriteAllLines(FileName, values.Select(p => p.Key + "=" + p.Value));
    }
  }
}

namespace UnityEngine.SceneManagement {
  /// <summary>
  /// The scenes that the host registered, built again at each load.
  /// </summary>
  public static class SceneManager {
    private static Dictionary<string, Action> _scenes = new Dictionary<string, Action>();

    public static void Register(string name, Action build) {
      _scenes[name] = build;
    }

    /// <summary>
    /// Destroys every object of the scene, builds the named scene, then wakes its active objects.
    /// </summary>
    public static void LoadScene(string name) {
      Engine.SendOnDestroy(Engine.objects.SelectMany(o => o.components).ToList());
      foreach (var o in Engine.objects) {
        o.destroyed = true;
      }
      Engine.objects.Clear();
      Engine.routines.Clear();
      Engine.doomed.Clear();
      Engine.loading = true;
      _scenes[name]();
      Engine.loading = false;
      foreach (var root in Engine.objects.Where(o => o.transform.parent == null).ToList()) {
        Engine.Propagate(root);
      }
    }
  }
}
