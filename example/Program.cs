// The start: a console program that does Unity's part for the game. It registers and loads the scene
// "mainscene", built here in code as the scene file would hold it, then runs the frames and reads
// the player's input, one command a line, from standard input (README.md lists the commands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.iOS;

/// <summary>
/// Reads commands from standard input and turns each into input, device state or frames for the
/// stub engine. Main runs Start once, then hands each line to Run.
/// </summary>
public static class Host {
  public static void Main() {
    Start();
    string line;
    // The quit flag is tested before reading, so no further line is read once a frame has called
    // Application.Quit; end of input also ends the loop.
    while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
      Run(line);
    }
  }

  /// <summary>
  /// The devices as a phone without AR and without a camera has them, then the scene.
  /// </summary>
  public static void Start() {
    // The devices are reset before LoadScene because LoadScene sends Awake and OnEnable to the
    // scene's active objects at once, and they meet the devices as they are at that moment.
    Input.gyro = new Gyroscope();
    GoogleARCore.Session.installed = false;
    GoogleARCore.Session.Status = GoogleARCore.SessionStatus.None;
    GoogleARCore.Frame.PointCloud.PointCount = 0;
    WebCamTexture.devices = new WebCamDevice[0];
    Application.quitRequested = false;
    // LoadScene looks the builder up by this name, so registering must come first; an unregistered
    // name would throw.
    SceneManager.Register("mainscene", MainScene.Build);
    SceneManager.LoadScene("mainscene");
  }

  /// <summary>
  /// Tokens are split on spaces and empty ones are dropped, so a blank line does nothing. A missing
  /// argument, a bad number or an unknown path throws, and the catch prints it as one error line
  /// while the loop goes on.
  /// </summary>
  public static void Run(string line) {
    var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (a.Length == 0) {return;}
    try {
      switch (a[0]) {
        case "frames":
          // The count is parsed on each pass, and the loop stops early once a frame asks to quit.
          // Each frame adds 1/60 s of game time, so "frames 60" is one second.
          for (int i = 0; i < int.Parse(a[1]) && !Application.quitRequested; i++) {
            Engine.Frame();
          }
          break;
        case "click":
          var button = Shown(a[1]);
          // Button listeners are invoked directly, so an exception in one reaches the catch below
          // and OnClick is then not sent. Exceptions inside SendMessage are printed by the engine
          // and do not stop the command.
          if (button.GetComponent<Button>() != null) {
            button.GetComponent<Button>().onClick.Invoke();
          }
          button.SendMessage("OnClick");
          break;
        case "press":
          // Input.EndFrame clears the flag at the end of the frame run below, so
          // GetMouseButtonDown(0) is true for exactly that frame. OnMouseDown is sent before it,
          // outside any frame.
          Input.mouseButtonDown = true;
          if (a.Length > 1) {
            Shown(a[1]).SendMessage("OnMouseDown");
          }
          Engine.Frame();
          break;
        case "drag":
          // For one frame GetAxis("Mouse X") and GetAxis("Mouse Y") return these values: "drag 10
          // -5" gives 10 and -5.
          Input.mouseDelta = new Vector2(Number(a[1]), Number(a[2]));
          Engine.Frame();
          break;
        case "release":
          Input.mouseButtonUp = true;
          Engine.Frame();
          break;
        case "touch":
          var touches = new List<Touch>();
          // Arguments come in groups of four: x y dx dy. An incomplete last group is dropped, so
          // "touch 1 2 3 4 5" makes one touch at (1, 2) moving by (3, 4). With no arguments, a
          // frame runs with no touches.
          for (int i = 1; i + 3 < a.Length; i += 4) {
            touches.Add(new Touch { position = new Vector2(Number(a[i]), Number(a[i + 1])), deltaPosition = new Vector2(Number(a[i + 2]), Number(a[i + 3])) });
          }
          Input.touches = touches.ToArray();
          Engine.Frame();
          break;
        case "collide":
          // The first object gets OnCollisionEnter with the second object's first Collider, or a
          // null collider if it has none; both objects must be shown.
          Shown(a[1]).SendMessage("OnCollisionEnter", new Collision { collider = Shown(a[2]).GetComponent<Collider>() });
          Engine.Frame();
          break;
        case "key":
          // The name must match a KeyCode member exactly, such as Escape; any other name throws
          // and is printed.
          Input.keyDown = Enum.Parse<KeyCode>(a[1]);
          Engine.Frame();
          break;
        case "gyro":
          // Arguments are x y z w, taken as given without normalising. No frame runs, and the
          // attitude stays until the next gyro command, since EndFrame leaves the gyro alone.
          Input.gyro.attitude = new Quaternion(Number(a[1]), Number(a[2]), Number(a[3]), Number(a[4]));
          break;
        case "arcore":
          // "off" removes ARCore, and "tracking N" installs it, tracks and reports N points. Any
          // other word installs it without tracking and with 0 points. The third argument is read
          // only for "tracking".
          GoogleARCore.Session.installed = a[1] != "off";
          GoogleARCore.Session.Status = a[1] == "tracking" ? GoogleARCore.SessionStatus.Tracking : GoogleARCore.SessionStatus.None;
          GoogleARCore.Frame.PointCloud.PointCount = a[1] == "tracking" ? int.Parse(a[2]) : 0;
          break;
        case "arkit":
          // One ARKit frame with N zero points goes to the event's handlers at once, outside any
          // engine frame.
          UnityARSessionNativeInterface.SendFrame(new UnityARCamera { pointCloudData = new Vector3[int.Parse(a[1])] });
          break;
        case "webcam":
          // Only "front" makes the device front facing. The word "mirrored" counts anywhere in the
          // line, even as the name. Devices are appended and only Start clears them; WebCamTexture
          // takes the first device with a given name.
          var device = new WebCamDevice { name = a[1], isFrontFacing = a[2] == "front", rotation = int.Parse(a[3]), mirrored = a.Contains("mirrored") };
          WebCamTexture.devices = WebCamTexture.devices.Append(device).ToArray();
          break;
        case "show":
          // Hidden objects are printed too, since this uses At rather than Shown.
          Show(a[1]);
          break;
        default:
          Console.WriteLine("unknown command: " + a[0]);
          break;
      }
    }
    catch (Exception e) {
      Console.WriteLine("error: " + e.Message);
    }
  }

  /// <summary>
  /// The object at a path from a root, shown or hidden; where names repeat, the newest.
  /// </summary>
  public static GameObject At(string path) {
    // Each segment is matched among the children of the object found so far, starting from roots
    // (parent null). So "Canvas/GamePage/Score" and "Canvas/GamePage/GameOver/Score" reach
    // different objects.
    Transform found = null;
    foreach (var name in path.Split('/')) {
      found = Engine.objects.LastOrDefault(o => o.transform.parent == found && o.name == name)?.transform;
      if (found == null) {throw new ArgumentException("no object " + path);}
    }
    return found.gameObject;
  }

  private static GameObject Shown(string path) {
    var o = At(path);
    // activeInHierarchy also needs every ancestor active, so the OK button is refused while
    // ARPopup is hidden.
    if (!o.activeInHierarchy) {throw new ArgumentException(path + " is not shown");}
    return o;
  }

  private static float Number(string text) {
    // The invariant culture makes "0.5" parse the same under any system locale.
    return float.Parse(text, CultureInfo.InvariantCulture);
  }

  private static void Show(string path) {
    var o = At(path);
    var t = o.transform;
    // Position and rotation are world values, with rotation as Euler angles in 0..360; scale is
    // the local one.
    var text = path + ": active " + o.activeInHierarchy + ", position " + t.position + ", rotation " + t.rotation.eulerAngles + ", scale " + t.localScale;
    // In this scene only Background has a RectTransform, since Make creates plain transforms.
    if (t is RectTransform) {text += ", size " + ((RectTransform)t).sizeDelta;}
    if (o.GetComponent<Text>() != null) {text += ", text \"" + o.GetComponent<Text>().text + "\"";}
    if (o.GetComponent<Image>() != null) {text += ", sprite " + o.GetComponent<Image>().sprite?.name + ", colour " + o.GetComponent<Image>().color;}
    if (o.GetComponent<RawImage>() != null) {text += ", texture " + o.GetComponent<RawImage>().texture?.name;}
    if (o.GetComponent<MeshRenderer>() != null) {text += ", colour " + o.GetComponent<MeshRenderer>().material.color;}
    Console.WriteLine(text);
  }
}

/// <summary>
/// What the scene file "mainscene" holds: its objects, components and references.
/// </summary>
public static class MainScene {
  /// <summary>
  /// SceneManager.LoadScene calls this with Engine.loading set, so no AddComponent or SetActive
  /// here sends Awake or OnEnable. Every reference assigned after AddComponent is therefore in
  /// place before LoadScene wakes the active roots.
  /// </summary>
  public static void Build() {
    var canvas = Make("Canvas", null);
    var homeObject = Make("HomePage", canvas);
    var home = homeObject.AddComponent<HomePage>();
    // GamePage starts hidden, so its components and children stay unawakened until it is
    // activated.
    var page = Make("GamePage", canvas, false);
    var game = page.AddComponent<GamePage>();
    home.GamePage = page;
    MakeButton(homeObject, "Solo", () => home.NewGame("solo"));
    MakeButton(homeObject, "PvP", () => home.NewGame("pvp"));
    MakeButton(homeObject, "PvA", () => home.NewGame("pva"));
    // Toggle gets no click listener, and it is the one toggle made with SwitchOnTouch true.
    MakeToggle(MakeButton(homeObject, "Toggle", null), true);

    // Background is the one object built with a RectTransform. SetParent with false keeps its
    // local pose under Canvas.
    var background = new GameObject("Background", typeof(RectTransform));
    background.transform.SetParent(canvas.transform, false);
    var video = background.AddComponent<CameraVideo>();
    video.Background = background.AddComponent<RawImage>();
    video.Background.texture = new Texture { name = "background" };
    video.Fit = background.AddComponent<AspectRatioFitter>();

    // The four rigs are created in this order and all start active. Camera.main, the first active
    // camera in creation order, is therefore ARKitCamera until that rig is hidden.
    var rigs = Make("ARCamera", null);
    var ar = rigs.AddComponent<ARCamera>();
    ar.ARKitCamera = MakeRig(rigs, "ARKitCamera");
    ar.ARKitCamera.AddComponent<iOSARCamera>().ARCamera = ar;
    ar.GyroCamera = MakeRig(rigs, "GyroCamera");
    ar.GyroCamera.AddComponent<GyroCamera>().ARCamera = ar;
    ar.ARCoreCamera = MakeRig(rigs, "ARCoreCamera");
    ar.ARCoreCamera.AddComponent<ARCoreCamera>().ARCamera = ar;
    ar.DefaultCamera = MakeRig(rigs, "DefaultCamera");
    ar.DefaultCamera.AddComponent<DefaultCamera>().ARCamera = ar;

    game.HomePage = homeObject;
    game.ARCamera = ar;
    game.RecenterButton = MakeButton(page, "Recenter", game.Recenter);
    game.ARSwitchButton = MakeToggle(MakeButton(page, "ARSwitch", game.SwitchAR), false);
    game.ARPopup = Make("ARPopup", page, false);
    MakeButton(game.ARPopup, "OK", game.HideARPopup);
    MakeButton(page, "Restart", game.Restart);
    MakeButton(page, "Home", game.GoHome);
    game.ScoreObject = Make("Score", page);
    game.ScoreText = game.ScoreObject.AddComponent<Text>();
    game.TurnObject = Make("Turn", page);
    game.TurnText = game.TurnObject.AddComponent<Text>();
    game.GameOverPopup = Make("GameOver", page, false);
    game.GameOverScoreText = Make("Score", game.GameOverPopup).AddComponent<Text>();
    game.FinalPopup = Make("Final", page, false);
    game.FinalPopupText = Make("Winner", game.FinalPopup).AddComponent<Text>();

    var construction = Make("Construction", null);
    var gestures = Make("Gestures", null);
    gestures.AddComponent<PinchToZoom>().Construction = construction;
    gestures.AddComponent<SwipeToRotateV2>().Construction = construction;
    gestures.AddComponent<SwipeToTranslate>().Construction = construction;
    Make("Context", null).AddComponent<JengaContext>();

    // AdPopup is itself a button, with TapPopup as its listener; its Close and Download children
    // have buttons of their own.
    var popup = MakeButton(canvas, "AdPopup", null).AddComponent<AdPopup>();
    popup.GetComponent<Button>().onClick.AddListener(popup.TapPopup);
    MakeButton(popup.gameObject, "Close", popup.ClosePopup);
    MakeButton(popup.gameObject, "Download", popup.TapDownload);
    Make("blackeffect", canvas).AddComponent<Image>();
    MakeButton(canvas, "ad", null).AddComponent<RedirectAd>().packagename = "com.example.companion";
    MakeButton(canvas, "closead", null).AddComponent<CloseAd>();
    MakeButton(canvas, "Reset", null).AddComponent<Reset>();

    // Prefabs are assets, not scene objects: under an inactive root, they never run.
    var prefabs = Make("Prefabs", null, false);
    game.TowerPrefab = Make("Tower", prefabs);
    // Tower and Prefabs sit at the origin unrotated, so this world position is also the Table's
    // local one.
    Make("Table", game.TowerPrefab).AddComponent<Collider>().transform.position = new Vector3(0, 2.5f, 0);
    var tower = Make("Tower", game.TowerPrefab).AddComponent<Tower>();
    // When the prefab is instantiated, the engine remaps this list, so a clone's Sticks point at
    // the clone's own sticks.
    tower.Sticks = new List<GameObject>();
    // Row r, slot s is stick 3 r + s, at the place and angle that GamePage.PlaceNewStick gives it.
    for (int row = 0; row < 16; row++) {
      for (int slot = 0; slot < 3; slot++) {
        var stick = MakeStick("Stick" + (3 * row + slot), tower.gameObject, row);
        // Slots 0, 1 and 2 give side 0, 1 and -1. Row 1, slot 1 is Stick4 at (-1, 3.75, 1), turned
        // -45 degrees. Heights run from 3 for row 0 to 14.25 for row 15.
        float side = slot == 0 ? 0 : slot == 1 ? 1 : -1;
        stick.transform.position = new Vector3(row % 2 == 0 ? side : -side, 0.75f * (row + 4), side);
        stick.transform.rotation = Quaternion.Euler(0, row % 2 == 0 ? 45 : -45, 0);
        tower.Sticks.Add(stick);
      }
    }
    // The spare stick prefab takes row 1 and hangs straight under the inactive Prefabs root.
    game.StickPrefab = MakeStick("Stick", prefabs, 1);
  }

  /// <summary>
  /// SetActive runs even for active objects; while the scene is loading, Engine.Propagate returns
  /// at once, so nothing is woken here.
  /// </summary>
  private static GameObject Make(string name, GameObject parent, bool active = true) {
    var o = new GameObject(name);
    if (parent != null) {o.transform.SetParent(parent.transform, false);}
    o.SetActive(active);
    return o;
  }

  private static GameObject MakeButton(GameObject parent, string name, Action onClick) {
    var o = Make(name, parent);
    o.AddComponent<Image>();
    var button = o.AddComponent<Button>();
    // A null onClick adds no listener; such a button reacts to "click" only through components
    // that take the OnClick message.
    if (onClick != null) {button.onClick.AddListener(onClick);}
    return o;
  }

  private static GameObject MakeToggle(GameObject button, bool switchOnTouch) {
    var toggle = button.AddComponent<UIToggle>();
    // Sprites are named after the button, such as ARSwitchOn and ARSwitchOff.
    toggle.ImageOn = new Sprite { name = button.name + "On" };
    toggle.ImageOff = new Sprite { name = button.name + "Off" };
    toggle.SwitchOnTouch = switchOnTouch;
    return button;
  }

  private static GameObject MakeRig(GameObject parent, string name) {
    var o = Make(name, parent);
    o.AddComponent<Camera>();
    return o;
  }

  private static GameObject MakeStick(string name, GameObject parent, int row) {
    var o = Make(name, parent);
    // row is set right after AddComponent and before any Awake, since the scene is still loading.
    o.AddComponent<StickBehaviour>().row = row;
    o.AddComponent<MeshRenderer>();
    o.AddComponent<Collider>();
    return o;
  }
}
