/*
 * Two-state image toggle: SetState picks ImageOn or ImageOff as the Image sprite, and with
 * SwitchOnTouch set each button click flips it.
 */
using UnityEngine;

public class UIToggle : MonoBehaviour {
  public Sprite ImageOn;
  public Sprite ImageOff;
  public bool SwitchOnTouch;

  private bool _state = true;

  // Use this for initialization
  void Start() {
    if (SwitchOnTouch) {
      var button = GetComponent<UnityEngine.UI.Button> ();
      button.onClick.AddListener(()=> {SwitchState();});
    }
  }

  public void SetState(bool on) {
    _state = on;
    GetComponent<UnityEngine.UI.Image>().sprite = _state ? ImageOn : ImageOff;
  }

  public void SwitchState() { SetState(!_state); }
}
