using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades an object's Image out, then sends the object a message by name.
/// </summary>
public class Fade : MonoBehaviour {
  private const float Duration = 0.5f;
  private string _message;

  public static void Out(GameObject target, string message) {
    target.AddComponent<Fade>()._message = message;
  }

  void Update() {
    var image = GetComponent<Image>();
    var color = image.color;
    color.a -= Time.deltaTime / Duration;
    image.color = color;
    if (color.a <= 0) {
      gameObject.SendMessage(_message);
      Destroy(this);
    }
  }
}
