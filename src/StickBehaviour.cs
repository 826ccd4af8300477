/*
 * Makes one stick draggable and reports its removal: a permitted click tints it and lets mouse
 * motion slide it along the tower's orientation until release, and dropping below or onto the
 * table emits "Game.StickDestroy" before it is destroyed. Its first collision runs the callback
 * GamePage attaches.
 */
using UnityEngine;

public class StickBehaviour : MonoBehaviour {
  private Material _material;
  private bool _focused = false;
  [HideInInspector]
  public bool Touched = false;
  private bool _move = false;
  private Color _startColor;

  public int row = 1;
  [HideInInspector] public System.Action OnFirstCollision;
  private bool _firstCollision = true;


  // Use this for initialization
  void Start () {
    // Caches this renderer's material instance so tinting and the restore on release affect this
    // stick only.
    _material = gameObject.GetComponent<MeshRenderer>().material;
    _startColor = _material.color;
  }

  // Update is called once per frame
  void Update () {
    if (transform.position.y < GameObject.Find("Table").transform.position.y) {
      Disappear();
    }

    if (_focused) {
      // The drag starts one frame after the click.
      if (!_move) {
        _move = true;
        return;
      }
      if (Input.GetMouseButtonUp(0)) {
        _material.color = _startColor;

        _focused = false;
      }

      Vector3 direction = new Vector3(Input.GetAxis("Mouse X") * 0.1f, 0, Input.GetAxis("Mouse Y") * 0.1f);

      GameObject Tower = GameObject.Find("Canvas/GamePage").GetComponent<GamePage>().Tower;

      // Rotating the mouse motion by the tower's rotation makes drags follow the tower's
      // orientation.
      direction = Tower.transform.rotation * direction;

      transform.position += direction;
    }
  }

  void OnMouseDown() {
    GamePage gamePage = GameObject.Find("Canvas/GamePage").GetComponent<GamePage>();
    // Refuses sticks on the top row, row 0, and clicks during the AI turn.
    if (gamePage.TopRow == row || gamePage.TouchIsBlocked() || row == 0) {return;}
    LLEvent.Emit("game.stickTouched");

    Touched = true;
    _focused = true;
    _move = false;

    _material.color = new Color(1f, 0.67058825f, 0.38431373f);
  }

  public void ChangeColor(Color color) {
    _material.color = color;
  }


  void OnCollisionEnter(Collision collision) {
    if (_firstCollision && OnFirstCollision != null) {
      OnFirstCollision();
      _firstCollision = false;
    }
    if (collision.collider.name == "Table" && row != 0) {
      Disappear();
    }
  }

  void Disappear() {
    LLEvent.Emit("Game.StickDestroy", this);
    Object.Destroy(gameObject);
  }

  void OnMouseEnter() {
  }

  void OnMouseExit() {
  }
}
