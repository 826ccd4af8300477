/*
 * Logs a home page view; NewGame shows the game page, starts that mode, hides itself.
 */
using UnityEngine;
using Fabric.Answers;

public class HomePage : MonoBehaviour {
  public GameObject GamePage;

  void Start () {
    Answers.LogContentView("HomePage");
  }

  public void NewGame(string mode) {
    GamePage.SetActive(true);
    GamePage.GetComponent<GamePage>().NewGame(mode);

    gameObject.SetActive(false);
  }
}
