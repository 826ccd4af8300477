/*
 * Quits the application whenever the Escape key goes down.
 */
using UnityEngine;

public class JengaContext : MonoBehaviour {
  void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Application.Quit();
    }
  }
}
