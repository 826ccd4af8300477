using System.Collections.Generic;
using UnityEngine;

public class Tower : MonoBehaviour {
  /// <summary>
  /// Slots of pulled sticks are set to null, not removed, so indices stay fixed.
  /// </summary>
  public List<GameObject> Sticks;

  // Use this for initialization
  void Start () {}

  // Update is called once per frame
  void Update () {}

  public void ToOrigin() {}

  public void Reposition() {}
}
