/*
 * Provides the shared base for the scene tests and the game-flow tests built on it. SceneTest
 * redirects the console to a buffer, clears event handlers and starts the host. It then offers
 * helpers that send text commands, find objects by path, read texts, pull sticks, compare vectors
 * and count exact output lines. The GameTests cases use these helpers to check game modes,
 * scoring, stick placement, turns, the computer's move, ads, reset, quitting and event priority.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program as example/ does, with no event handlers left from another test,
/// and plays it with the input commands.
/// </summary>
public abstract class SceneTest {
  /// <summary>
  /// Collects everything written to the console since this test's start; Count reads it.
  /// </summary>
  protected readonly StringWriter Output = new StringWriter();

  protected SceneTest() {
    // The redirect happens before Host.Start so lines logged during startup are captured and
    // countable.
    Console.SetOut(Output);
    // Handlers are cleared before the host starts, so only those registered by this start are
    // active.
    LLEvent.Reset();
    Host.Start();
  }

  /// <summary>
  /// Sends each command to the host in order, one line at a time.
  /// </summary>
  protected static void Run(params string[] lines) {
    foreach (var line in lines) {
      Host.Run(line);
    }
  }

  protected static GameObject At(string path) {
    return Host.At(path);
  }

  protected static string Text(string path) {
    return At(path).GetComponent<Text>().text;
  }

  protected static void NewGame(string button) {
    Run("frames 1", "click Canvas/HomePage/" + button, "frames 1");
  }

  protected static void Pull(string stick) {
    // Presses the stick, drags it, releases it and then reports it hitting the table, which is how
    // the game tests take a stick out.
    Run("press Tower(Clone)/Tower/" + stick, "drag 5 0", "release", "collide Tower(Clone)/Tower/" + stick + " Tower(Clone)/Table");
  }

  protected static void Land() {
    // Reports the placed copy landing on Stick46, which the turn tests need before the turn
    // passes.
    Run("collide Tower(Clone)/Tower/Stick(Clone) Tower(Clone)/Tower/Stick46");
  }

  protected static void Near(Vector3 expected, Vector3 actual) {
    // A distance under 0.001 counts as equal; Euler angle checks must use the range Unity reports,
    // such as 315 rather than -45.
    Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
  }

  protected int Count(string line) {
    // Only whole lines equal to the text count, so a longer line containing it does not; output is
    // split on Environment.NewLine.
    return Output.ToString().Split(Environment.NewLine).Count(l => l == line);
  }
}

public class GameTests : SceneTest {
  [Fact]
  public void SoloStartsAGameBeforeTheCamera() {
    // The total persists in PlayerPrefs across tests, so it is read first and the new game must
    // raise it by one.
    int total = PlayerPrefs.GetInt("TotalGameCount");
    NewGame("Solo");
    Assert.True(At("Canvas/GamePage").activeInHierarchy);
    Assert.False(At("Canvas/HomePage").activeInHierarchy);
    Assert.Equal("0", Text("Canvas/GamePage/Score"));
    Near(new Vector3(0, -12.65f, 17.46f), At("Tower(Clone)").transform.position);
    Assert.Equal(1, Count("Answers.LevelStart solo SessionGameCount=1 TotalGameCount=" + (total + 1)));
    Assert.Equal(total + 1, PlayerPrefs.GetInt("TotalGameCount"));
  }

  [Fact]
  public void TwoPlayerModesShowTheTurn() {
    NewGame("PvP");
    Assert.Equal("PLAYER1", Text("Canvas/GamePage/Turn"));
    // Two-player modes hide the score and show turns on the Turn label instead.
    Assert.False(At("Canvas/GamePage/Score").activeSelf);
    Run("click Canvas/GamePage/Home", "click Canvas/HomePage/PvA");
    Assert.Equal("PLAYER", Text("Canvas/GamePage/Turn"));
  }

  [Fact]
  public void PulledSticksScoreAndFillTheTopRows() {
    NewGame("Solo");
    // Expected places relative to the tower: three per row at y 15 along one diagonal, then the
    // fourth opens the next row 0.75 higher.
    var places = new[] { new Vector3(0, 15, 0), new Vector3(1, 15, 1), new Vector3(-1, 15, -1), new Vector3(0, 15.75f, 0) };
    for (int i = 0; i < 4; i++) {
      Pull("Stick" + (10 + i));
      Assert.Equal((i + 1).ToString(), Text("Canvas/GamePage/Score"));
      Near(places[i], At("Tower(Clone)/Tower/Stick(Clone)").transform.position - At("Tower(Clone)").transform.position);
    }
    // The last placed stick lies at 315° about y; Sticks.Count here counts every entry, including
    // any null ones, unlike the restart test.
    Near(new Vector3(0, 315, 0), At("Tower(Clone)/Tower/Stick(Clone)").transform.rotation.eulerAngles);
    Assert.Equal(52, At("Tower(Clone)/Tower").GetComponent<Tower>().Sticks.Count);
  }

  [Fact]
  public void TopAndBottomSticksStayAndAFallEndsTheGame() {
    NewGame("Solo");
    // Stick46 and Stick1 are pressed and released but are expected not to be marked touched.
    Run("press Tower(Clone)/Tower/Stick46", "release", "press Tower(Clone)/Tower/Stick1", "release");
    Assert.False(At("Tower(Clone)/Tower/Stick46").GetComponent<StickBehaviour>().Touched);
    Assert.False(At("Tower(Clone)/Tower/Stick1").GetComponent<StickBehaviour>().Touched);
    Pull("Stick10");
    // Stick20 is moved down and a fall is reported, which is expected to end the game with the
    // score of the single pull.
    At("Tower(Clone)/Tower/Stick20").transform.position += new Vector3(0, -30, 0);
    Run("frames 1", "collide Tower(Clone)/Tower/Stick23 Tower(Clone)/Table");
    Assert.True(At("Canvas/GamePage/GameOver").activeInHierarchy);
    Assert.Equal("1", Text("Canvas/GamePage/GameOver/Score"));
    Assert.Equal(1, Count("GameOver"));
  }

  [Fact]
  public void RestartBuildsANewTowerAndHomeHidesIt() {
    NewGame("Solo");
    Pull("Stick10");
    var first = At("Tower(Clone)");
    Run("click Canvas/GamePage/Restart", "frames 1");
    // Restart destroys the old tower rather than reusing it, and the new one has 48 non-null
    // sticks.
    Assert.DoesNotContain(first, Engine.objects);
    Assert.Equal("0", Text("Canvas/GamePage/Score"));
    Assert.Equal(48, At("Tower(Clone)/Tower").GetComponent<Tower>().Sticks.Count(s => s != null));
    Run("click Canvas/GamePage/Home");
    Assert.True(At("Canvas/HomePage").activeInHierarchy);
    Assert.False(At("Canvas/GamePage").activeInHierarchy);
    Assert.False(At("Tower(Clone)").activeInHierarchy);
  }

  [Fact]
  public void TurnsPassWhenThePlacedStickLands() {
    NewGame("PvP");
    Pull("Stick10");
    // A pull alone does not pass the turn; only the landing does.
    Assert.Equal("PLAYER1", Text("Canvas/GamePage/Turn"));
    Land();
    Assert.Equal("PLAYER2", Text("Canvas/GamePage/Turn"));
    Pull("Stick11");
    Land();
    Assert.Equal("PLAYER1", Text("Canvas/GamePage/Turn"));
    // A fall during PLAYER1's turn is expected to name PLAYER2 the winner.
    Run("press Tower(Clone)/Tower/Stick13", "release", "collide Tower(Clone)/Tower/Stick20 Tower(Clone)/Table");
    Assert.Equal("PLAYER2", Text("Canvas/GamePage/Final/Winner"));
  }

  [Fact]
  public void AFallBeforeAnyTouchGoesToThePlayerOfTheTurn() {
    NewGame("PvP");
    Pull("Stick10");
    Land();
    Run("collide Tower(Clone)/Tower/Stick20 Tower(Clone)/Table");
    Assert.Equal("PLAYER2", Text("Canvas/GamePage/Final/Winner"));
  }

  [Fact]
  public void TheComputerPushesASideStickOutward() {
    NewGame("PvA");
    Pull("Stick10");
    Land();
    Assert.Equal("AI", Text("Canvas/GamePage/Turn"));
    Run("press Tower(Clone)/Tower/Stick12", "release");
    var sticks = At("Tower(Clone)/Tower").GetComponent<Tower>().Sticks;
    // Positions are recorded before the computer acts so its push can be measured.
    var before = sticks.Where(s => s != null).ToDictionary(s => s, s => s.transform.position);
    // Nothing is touched during the first 44 frames; within 60 more the computer has touched one
    // stick.
    Run("frames 44");
    Assert.DoesNotContain(sticks, s => s != null && s.GetComponent<StickBehaviour>().Touched);
    Run("frames 60");
    int index = sticks.FindIndex(s => s != null && s.GetComponent<StickBehaviour>().Touched);
    // A side stick is expected: index 4 to 44 and not a multiple of 3.
    Assert.InRange(index, 4, 44);
    Assert.NotEqual(0, index % 3);
    var stick = sticks[index];
    var outward = before[stick] - At("Tower(Clone)").transform.position;
    outward.y = 0;
    // The push is horizontal, away from the tower's centre and 2.4 units long; the touched stick's
    // red channel is 0.7.
    Near(outward.normalized * 2.4f, stick.transform.position - before[stick]);
    Assert.Equal(0.7f, stick.GetComponent<MeshRenderer>().material.color.r);
    Run("collide Tower(Clone)/Tower/" + stick.name + " Tower(Clone)/Table");
    Land();
    Assert.Equal("PLAYER", Text("Canvas/GamePage/Turn"));
    Run("press Tower(Clone)/Tower/Stick12", "release", "collide Tower(Clone)/Tower/Stick21 Tower(Clone)/Table");
    // The winner text for the computer is IA, while its turn label reads AI.
    Assert.Equal("IA", Text("Canvas/GamePage/Final/Winner"));
  }

  [Fact]
  public void AnAdShowsEveryThreeToFiveGames() {
    NewGame("Solo");
    var shown = new List<int>();
    for (int game = 1; game <= 12; game++) {
      if (game > 1) {Run("click Canvas/GamePage/Restart");}
      // Records the game number each time another ad line appears; the first ad comes at game 3 to
      // 5 and the next 3 to 5 games later.
      if (Count("Advertisement.Show: an ad is shown") > shown.Count) {shown.Add(game);}
    }
    Assert.InRange(shown[0], 3, 5);
    Assert.InRange(shown[1] - shown[0], 3, 5);
  }

  [Fact]
  public void ResetReloadsTheSceneAndTheNextGameScores() {
    NewGame("Solo");
    Pull("Stick10");
    var before = Engine.objects.ToList();
    Run("click Canvas/Reset", "frames 10");
    // Ten frames in, the Reset image is expected to be partway through its fade; after 30 more
    // frames every old object is gone and the home page shows.
    Assert.InRange(At("Canvas/Reset").GetComponent<Image>().color.a, 0.01f, 0.99f);
    Run("frames 30");
    Assert.Empty(Engine.objects.Intersect(before));
    Assert.True(At("Canvas/HomePage").activeInHierarchy);
    NewGame("Solo");
    Pull("Stick10");
    // The score after the reload starts from 0 again, so one pull shows 1.
    Assert.Equal("1", Text("Canvas/GamePage/Score"));
  }

  [Fact]
  public void EscapeQuits() {
    // Commands come from standard input; the show command after Escape is expected not to run, so
    // no Canvas: line appears.
    Console.SetIn(new StringReader("frames 1\nkey Escape\nshow Canvas\n"));
    Host.Main();
    Assert.Equal(1, Count("Application.Quit"));
    Assert.DoesNotContain("Canvas:", Output.ToString());
  }

  [Fact]
  public void EventHandlersRunByPriorityUnderEachName() {
    var calls = new List<string>();
    // The name a|b registers the handler under both a and b with priority 0.
    LLEvent.On<string, int>("a|b", (s, n) => calls.Add("low " + s + n), 0);
    LLEvent.On<string, int>("a", (s, n) => calls.Add("first " + s + n));
    LLEvent.On<string, int>("a", (s, n) => calls.Add("second " + s + n));
    LLEvent.On<string, int>("a", (s, n) => calls.Add("high " + s + n), 5);
    LLEvent.Emit("a", "x", 1);
    LLEvent.Emit("b", "y", 2);
    LLEvent.Emit("a|b", "z", 3);
    LLEvent.Emit("c", "z", 4);
    // Higher priority runs first and equal ones keep registration order. The default-priority pair
    // lands after 5 but before the explicit 0. Emitting a|b or an unknown name calls nothing.
    Assert.Equal(new[] { "high x1", "first x1", "second x1", "low x1", "low y2" }, calls);
    LLEvent.Reset();
    LLEvent.Emit("a", "x", 5);
    // Reset removes every handler, so the later emit adds no call.
    Assert.Equal(5, calls.Count);
  }
}
