/*
 * Runs one round of a stick-tower game on a UI page. NewGame resets counters and popups, sets up
 * solo scoring or a two-sided turn display, and replaces the tower with a fresh copy of the prefab
 * placed in front of the camera. Sticks report back through the static LLEvent bus: a touch marks
 * the turn as started, and a destroyed stick either ends the game, if its Touched flag is unset,
 * or scores and makes PlaceNewStick stack a replacement. Each placed stick's first collision calls
 * SwitchTurn, which in "pva" mode launches AILogic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Fabric.Answers;

public class GamePage : MonoBehaviour {
  public GameObject HomePage;
  public GameObject TowerPrefab;
  public ARCamera ARCamera;
  public GameObject RecenterButton;
  public GameObject ARSwitchButton;
  public GameObject ARPopup;
  public GameObject StickPrefab;
  public GameObject Tower;
  public Text ScoreText;
  public Text TurnText;
  public GameObject GameOverPopup;
  public Text GameOverScoreText;
  public GameObject FinalPopup;
  public Text FinalPopupText;
  public GameObject ScoreObject;
  public GameObject TurnObject;
  public int TopRow = 15;
  /// <summary>
  /// Filled slots on the top row, out of three; starting at 3 makes the first PlaceNewStick open
  /// row 16.
  /// </summary>
  private int _currentStickOnTopRow = 3;
  private float _incrementScore = 0f;
  private int _score = 0;
  private bool _gameover = false;
  public string mode = "solo";
  private string _currentTurn;
  private bool _turnStarted = false;
  private int _gameCount = 0;
  /// <summary>
  /// Games left before the next ad; -1 means no count has been drawn yet.
  /// </summary>
  private int _pubCount = -1;

  void Awake() {
    Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
  }

  void Start() {
    ARPopup.SetActive(false);

    LLEvent.On("game.stickTouched", () => {
      _turnStarted = true;
    });

    LLEvent.On<StickBehaviour>("Game.StickDestroy", (stick) => {
      // GameOver
      if (_gameover) {return;}
      // A fall of an untouched stick ends the game; a stick the player or AI moved scores and gets
      // a replacement on top.
      if (!stick.Touched) {
        GameOver();
      }
      else {
        int index = Tower.transform.Find("Tower").GetComponent<Tower>().Sticks.IndexOf(stick.gameObject);
        // Nulled rather than removed so the other sticks keep their indices; AILogic skips null
        // slots.
        Tower.transform.Find("Tower").GetComponent<Tower>().Sticks[index] = null;
        _score = _score + 1;
        ScoreText.text = _score.ToString();
        PlaceNewStick();
      }
    });

    ARSwitchButton.GetComponent<UIToggle>().SetState(ARCamera.ARMode());
    RecenterButton.SetActive(ARCamera.ARMode());
  }

  private IEnumerator ShowAdWhenReady() {
    while (!Advertisement.IsReady())
      yield return null;

    Advertisement.Show();
  }

  public void NewGame(string mode) {
    // Log start level
    _gameCount++;

    int totalGameCount = 0;
    if (PlayerPrefs.HasKey("TotalGameCount")) {
      totalGameCount = PlayerPrefs.GetInt("TotalGameCount");
    }
    totalGameCount++;
    PlayerPrefs.SetInt("TotalGameCount", totalGameCount);


    var attributes = new Dictionary<string, object> {
      { "SessionGameCount", _gameCount },
      { "TotalGameCount", totalGameCount }
    };
    Answers.LogLevelStart(mode, attributes);

    // Show ad
    if (_pubCount == -1) {
      _pubCount = UnityEngine.Random.Range(3, 6);
    }
    // Integer Random.Range excludes 6, so each draw is 3 to 5; a first draw of 4 counts down 3, 2,
    // 1, 0 and the fourth game shows the ad.
    _pubCount--;
    Debug.Log("Count: " + _pubCount);
    if (_pubCount <= 0) {
      StartCoroutine(ShowAdWhenReady());
      _pubCount = UnityEngine.Random.Range(3, 6);
    }

    TopRow = 15;
    _currentStickOnTopRow = 3;
    _gameover = false;
    GameOverPopup.SetActive(false);
    FinalPopup.SetActive(false);

    if (mode == "solo") {
      ScoreObject.SetActive(true);
      TurnObject.SetActive(false);
      _score = 0;
      ScoreText.text = _score.ToString();
    }
    else if (mode == "pvp") {
      _currentTurn = "PLAYER1";
      TurnText.text = _currentTurn;
      ScoreObject.SetActive(false);
      TurnObject.SetActive(true);
    }
    else if (mode == "pva") {
      _currentTurn = "PLAYER";
      TurnText.text = _currentTurn;
      ScoreObject.SetActive(false);
      TurnObject.SetActive(true);
    }

    // The tower is a root object, so it is destroyed here before a new one is instantiated.
    if (Tower != null) {
      Destroy(Tower);
    }
    this.mode = mode;
    Tower = Instantiate(TowerPrefab);
    Tower.SetActive(true);
    Recenter();
  }

  public bool TouchIsBlocked() {
    return _currentTurn == "AI";
  }

  void OnEnable() {
    if (Tower != null) {
      Tower.SetActive(true);
    }
  }

  void OnDisable() {
    if (Tower != null) {
      Tower.SetActive(false);
    }
  }

  // Update is called once per frame
  void Update() {
  }

  /// <summary>
  /// Runs on a placed stick's first collision; clearing _turnStarted lets the next side start
  /// fresh.
  /// </summary>
  void SwitchTurn() {
    if (mode == "pvp") {
      if (_currentTurn == "PLAYER1") {
        _currentTurn = "PLAYER2";
      }
      else {
        _currentTurn = "PLAYER1";
      }
    }
    else if (mode == "pva") {
      if (_currentTurn == "PLAYER") {
        StartCoroutine(AILogic());
        _currentTurn = "AI";
      }
      else {
        _currentTurn = "PLAYER";
      }
    }
    TurnText.text = _currentTurn;
    _turnStarted = false;
  }

  /// <summary>
  /// After 0.8 s, marks a random stick as touched so its fall scores instead of ending the game,
  /// greys it and pushes it outward.
  /// </summary>
  IEnumerator AILogic() {
    yield return new WaitForSeconds(0.8f);

    var sticks = Tower.transform.Find("Tower").GetComponent<Tower>().Sticks;
    int random = 0;
    // Starting at 0 forces a draw; indices divisible by 3, null slots and the first and last three
    // entries are never picked.
    while (random % 3 == 0 || sticks[random] == null) {
      random = UnityEngine.Random.Range(3, sticks.Count - 3);
    }
    var stick = sticks[random];
    stick.GetComponent<StickBehaviour>().Touched = true;

    // Horizontal direction from the parent's origin to the stick, then turned by the camera's yaw.
    Vector2 direction2D = new Vector2(stick.transform.localPosition.x, stick.transform.localPosition.z).normalized;
    Vector3 direction = new Vector3(direction2D.x, 0, direction2D.y);

    Camera cam = Camera.main;
    Quaternion rotation = Quaternion.Euler(0, cam.transform.rotation.eulerAngles.y, 0);

    direction = rotation * direction;

    stick.GetComponent<StickBehaviour>().ChangeColor(new Color(0.7f, 0.7f, 0.7f));

    // move stick
    for (int i = 0; i < 12; i++) {
      // Twelve 0.2-unit steps 0.05 s apart push 2.4 units in about 0.6 s; setting _turnStarted
      // blames any collapse on the AI.
      if (sticks[random] == null) {continue;}
      _turnStarted = true;
      stick.transform.position += direction * 0.2f;
      yield return new WaitForSeconds(0.05f);
    }
  }

  void PlaceNewStick() {
    if (_currentStickOnTopRow >= 3) {
      TopRow = TopRow + 1;
      _currentStickOnTopRow = 0;
    }

    Vector3 position = new Vector3();
    Quaternion rot = new Quaternion();

    // Layers are 0.75 units apart; row 16 sits at y = 0.75 × 20 = 15.
    float yPos = 0.75f * (TopRow + 4);
    // Rows alternate between +45° and -45° with mirrored diagonal offsets so each layer crosses
    // the one below; slot 0 is the centre.
    if (TopRow % 2 == 0) {
      rot = Quaternion.Euler(0, 45, 0);

      if (_currentStickOnTopRow == 0) {
        position = new Vector3(0, yPos, 0);
      }
      else if (_currentStickOnTopRow == 1) {
        position = new Vector3(1, yPos, 1);
      }
      else if (_currentStickOnTopRow == 2) {
        position = new Vector3(-1, yPos, -1);
      }
    }
    else {
      rot = Quaternion.Euler(0, -45, 0);

      if (_currentStickOnTopRow == 0) {
        position = new Vector3(0, yPos, 0);
      }
      else if (_currentStickOnTopRow == 1) {
        position = new Vector3(-1, yPos, 1);
      }
      else if (_currentStickOnTopRow == 2) {
        position = new Vector3(1, yPos, -1);
      }
    }

    var stick = Instantiate(StickPrefab, position, rot);

    // Push current rotation then identity stack for stable placement in children
    var previousRotation = Tower.transform.rotation;
    var previousPosition = Tower.transform.position;
    Tower.transform.rotation = Quaternion.identity;
    Tower.transform.position = Vector3.zero;
    // With worldPositionStays false the stick's instantiated pose becomes an offset in the tower's
    // space; the tower's pose is restored right after.
    stick.transform.SetParent(Tower.transform, false);
    Tower.transform.rotation = previousRotation;
    Tower.transform.position = previousPosition;

    stick.GetComponent<StickBehaviour>().row = TopRow;
    // The stick's first contact, normally landing on the stack, ends the current turn.
    stick.GetComponent<StickBehaviour>().OnFirstCollision = () => {
      SwitchTurn();

      Debug.Log("new turn");
    };
    // Assigning parent keeps the world pose, so the stick stays where it is under the inner
    // "Tower".
    stick.transform.parent = Tower.transform.Find("Tower").transform;

    _currentStickOnTopRow = _currentStickOnTopRow + 1;

    Tower.transform.Find("Tower").GetComponent<Tower>().Sticks.Add(stick);
  }

  void GameOver() {
    Debug.Log("GameOver");

    // Set first so later StickDestroy events from the collapsing stack are ignored.
    _gameover = true;
    if (mode == "solo") {
      GameOverScoreText.text = _score.ToString();
      GameOverPopup.SetActive(true);
    }
    else {
      if (mode == "pvp") {
        // A side that touched a stick this turn caused the fall and the other side wins; with no
        // touch since SwitchTurn, the side on turn is named. Example: PLAYER1 on turn after a
        // touch gives "PLAYER2".
        if (_turnStarted) {
          FinalPopupText.text = _currentTurn == "PLAYER1" ? "PLAYER2" : "PLAYER1";
        }
        else {
          FinalPopupText.text = _currentTurn == "PLAYER1" ? "PLAYER1" : "PLAYER2";
        }
      }
      else if (mode == "pva") {
        if (_turnStarted) {
          FinalPopupText.text = _currentTurn == "PLAYER" ? "IA" : "PLAYER";
        }
        else {
          FinalPopupText.text = _currentTurn == "PLAYER" ? "PLAYER" : "IA";
        }
      }
      FinalPopup.SetActive(true);
    }
  }

  public void Restart() {
    NewGame(mode);
  }

  public void GoHome() {
    HomePage.SetActive(true);
    gameObject.SetActive(false);
  }

  public void Recenter() {
    var cam = Camera.main;
    if (cam == null) {
      return;
    }

    // Reset rotation first
    Tower.transform.rotation = Quaternion.identity;
    Tower.transform.position = Vector3.zero;

    // Placed 17.46 units ahead of and 12.65 below the camera on world axes, then swung around the
    // camera by its yaw so the tower sits in front of its horizontal facing.
    Vector3 offset = new Vector3(0, -12.65f, 17.46f);
    Tower.transform.position = offset + cam.transform.position;

    Tower.transform.RotateAround(cam.transform.position, Vector3.up, cam.transform.rotation.eulerAngles.y);
  }

  public void SwitchAR() {
    if (ARCamera.ARAvailable()) {
      ARCamera.SwitchAR(!ARCamera.ARMode());
      ARSwitchButton.GetComponent<UIToggle>().SetState(ARCamera.ARMode());
      RecenterButton.SetActive(ARCamera.ARMode());
      Recenter();
    }
    else {
      ARPopup.SetActive(true);
      Debug.Log("AR not available");
    }
  }
  
  public void HideARPopup() {
    ARPopup.SetActive(false);
  }
}
