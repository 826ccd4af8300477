using UnityEngine;

public class RedirectAd : MonoBehaviour {
  public string packagename = string.Empty;

	// Use this for initialization
	void Start () {
	}

  // Update is called once per frame
  void Update () { }

  void OnClick(){
    // Opens the store page through the market scheme. GameObject.Find sees only active objects.
    string url = "market://details?id="+packagename;

    Application.OpenURL(url);

    GameObject.Find ("blackeffect").SetActive (false);
    GameObject.Find ("closead").SetActive (false);

    gameObject.SetActive (false);
  }
}
