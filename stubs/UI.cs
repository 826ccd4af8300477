// Stand-in for Unity's UI kit (UnityEngine.UI): the members of Text, Image, RawImage, Button and
// AspectRatioFitter that src/ uses. Not Unity: a plain stand-in; nothing is drawn, and the host
// taps a button by invoking its onClick.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI {
  public class Text : Component {
    public string text;
  }

  public class Image : Component {
    public Sprite sprite;
    public Color color = new Color(1, 1, 1);
  }

  public class RawImage : Component {
    public Texture texture;
    public RectTransform rectTransform { get { return transform as RectTransform; } }
  }

  public class AspectRatioFitter : Component {
    public float aspectRatio;
  }

  public class Button : Component {
    public ButtonClickedEvent onClick = new ButtonClickedEvent();

    public class ButtonClickedEvent {
      private List<Action> _calls = new List<Action>();

      public void AddListener(Action call) {
        _calls.Add(call);
      }

      public void Invoke() {
        foreach (var call in _calls.ToList()) {
          call();
        }
      }
    }
  }
}
