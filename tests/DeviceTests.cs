/*
 * Drives the scene through text commands to check several areas: the camera rigs, the AR switch
 * and recentering, the webcam background, touch gestures on the construction, and the ad popup and
 * overlay. Each test builds on SceneTest, which starts the host fresh. The tests check object
 * state, sprite names, saved preferences and counts of exact lines in the captured console output.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DeviceTests : SceneTest {
  /// <summary>
  /// Lists the names of active objects holding a Camera, in Engine.objects order, so a test can
  /// check that exactly one rig is live.
  /// </summary>
  private static string[] ActiveRigs() {
    return Engine.objects.Where(o => o.GetComponent<Camera>() != null && o.activeInHierarchy).Select(o => o.name).ToArray();
  }

  [Fact]
  public void WithoutARCoreTheSwitchShowsThePopup() {
    NewGame("Solo");
    // No arcore command has been sent, so the switch is expected to open the popup and log its
    // message once instead of turning AR on.
    Run("click Canvas/GamePage/ARSwitch");
    Assert.True(At("Canvas/GamePage/ARPopup").activeInHierarchy);
    Assert.Equal(1, Count("AR not available"));
    Run("click Canvas/GamePage/ARPopup/OK");
    Assert.False(At("Canvas/GamePage/ARPopup").activeInHierarchy);
    Assert.Equal(new[] { "DefaultCamera" }, ActiveRigs());
  }

  [Fact]
  public void WithARCoreTheSwitchTogglesARAndRecenters() {
    NewGame("Solo");
    // The arcore command is sent before the click so the switch sees AR support when it is tapped.
    Run("arcore on", "click Canvas/GamePage/ARSwitch");
    Assert.Equal(new[] { "ARCoreCamera" }, ActiveRigs());
    Assert.Equal("ARSwitchOn", At("Canvas/GamePage/ARSwitch").GetComponent<Image>().sprite.name);
    Assert.True(At("Canvas/GamePage/Recenter").activeInHierarchy);
    // The AR choice is kept in PlayerPrefs as 1 here and is expected back at 0 once switched off
    // below.
    Assert.Equal(1, PlayerPrefs.GetInt("ARMode"));
    // The device moves and turns the AR camera.
    At("ARCamera/ARCoreCamera").transform.position = new Vector3(1, 2, 3);
    At("ARCamera/ARCoreCamera").transform.rotation = Quaternion.Euler(0, 90, 0);
    // Recenter places the tower at the camera position plus the default offset turned by the
    // camera's yaw: (0, -12.65, 17.46) turned 90° about y becomes (17.46, -12.65, 0), and adding
    // (1, 2, 3) gives (18.46, -10.65, 3).
    Run("click Canvas/GamePage/Recenter");
    Near(new Vector3(18.46f, -10.65f, 3), At("Tower(Clone)").transform.position);
    Near(new Vector3(0, 90, 0), At("Tower(Clone)").transform.rotation.eulerAngles);
    Run("click Canvas/GamePage/ARSwitch");
    Assert.Equal(new[] { "DefaultCamera" }, ActiveRigs());
    Assert.Equal("ARSwitchOff", At("Canvas/GamePage/ARSwitch").GetComponent<Image>().sprite.name);
    Assert.False(At("Canvas/GamePage/Recenter").activeInHierarchy);
    Assert.Equal(0, PlayerPrefs.GetInt("ARMode"));
    // Turning AR off puts the tower back at the same default offset the solo start uses.
    Near(new Vector3(0, -12.65f, 17.46f), At("Tower(Clone)").transform.position);
  }

  [Fact]
  public void EachRigReportsReadyOnce() {
    var ar = At("ARCamera").GetComponent<ARCamera>();
    int ready = 0;
    // Counts ready reports; each rig is expected to add exactly one once it is live, so the count
    // tells which rig has come up.
    ar.OnReadyCallback = () => ready++;
    Assert.Equal(new[] { "DefaultCamera" }, ActiveRigs());
    Run("frames 2");
    Assert.True(ar.IsReady);
    Assert.Equal(1, ready);
    // With tracking at 0 the ARCore rig stays not ready for two frames; only the later tracking
    // value raises the count to 2.
    Run("arcore tracking 0");
    ar.SwitchAR(true);
    Run("frames 2", "arcore tracking 5", "frames 2");
    Assert.Equal(2, ready);
    ar.ChangeCamera(ARCamera.CameraType.ARKit);
    // ARKit readiness is expected only after the repeated arkit readings, giving the third report.
    Run("frames 1", "arkit 0", "arkit 3", "arkit 3");
    Assert.Equal(3, ready);
    ar.ChangeCamera(ARCamera.CameraType.Gyro);
    // The gyro rig does not report until a gyro reading arrives, so the count stays at 3 here.
    Run("frames 2");
    Assert.Equal(3, ready);
    Run("gyro 0 0 0.7071068 0.7071068", "frames 2");
    Assert.Equal(4, ready);
    Assert.Equal(new[] { "GyroCamera" }, ActiveRigs());
    // Quaternion == in Unity compares with a small tolerance, so the composed expected rotation
    // need not match bit for bit.
    Assert.True(At("ARCamera/GyroCamera").transform.rotation == Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, 0, 90));
    Run("gyro 0.7071068 0 0 0.7071068", "frames 1");
    Near(Vector3.zero, At("ARCamera/GyroCamera").transform.rotation.eulerAngles);
  }

  [Fact]
  public void TheBackCameraFillsTheBackground() {
    // Two webcams are declared; the back-facing one, rotated 90 and mirrored, is expected to be
    // chosen over the front one.
    Run("webcam selfie front 0", "webcam main back 90 mirrored", "frames 1");
    var background = At("Canvas/Background");
    var rect = (RectTransform)background.transform;
    Assert.Equal("main", background.GetComponent<RawImage>().texture.name);
    // A 90° mirrored feed is expected to give a 270° z turn with y scale -1, and the aspect is
    // compared to three decimal places, 16/9 ≈ 1.778.
    Near(new Vector3(0, 0, 270), rect.localEulerAngles);
    Near(new Vector3(1, -1, 1), rect.localScale);
    Near(new Vector3(1920, 1080, 0), rect.sizeDelta);
    Assert.Equal(16f / 9, background.GetComponent<AspectRatioFitter>().aspectRatio, 3);
  }

  [Fact]
  public void WithoutABackCameraTheBackgroundStays() {
    // With no webcam declared the first start logs that no camera exists; the restart then offers
    // only a front camera, which is also refused, so the background keeps its own texture.
    Run("frames 1");
    Assert.Equal(1, Count("No camera detected"));
    Host.Start();
    Run("webcam selfie front 0", "frames 1");
    Assert.Equal(1, Count("No back camera found"));
    Assert.Equal("background", At("Canvas/Background").GetComponent<RawImage>().texture.name);
  }

  [Fact]
  public void PinchScalesWithinBounds() {
    var construction = At("Construction").transform;
    // A small pinch changes the scale slightly; the two huge pinches after it are expected to stop
    // at 0.5 and 2.5.
    Run("frames 1", "touch 110 0 10 0 290 0 -10 0");
    Near(Vector3.one * 0.98f, construction.localScale);
    Run("touch 100 0 -1000 0 300 0 1000 0");
    Near(Vector3.one * 0.5f, construction.localScale);
    Run("touch 0 0 -5000 0 9000 0 5000 0");
    Near(Vector3.one * 2.5f, construction.localScale);
  }

  [Fact]
  public void OneFingerSwipeRotatesAfterAPress() {
    var construction = At("Construction").transform;
    // Neither the swipe before the press nor the small one after it may turn the construction.
    Run("frames 1", "touch 0 0 40 0", "press", "touch 0 0 1 0");
    Assert.True(construction.rotation == Quaternion.identity);
    Run("touch 0 0 40 0");
    Assert.True(construction.rotation == Quaternion.Euler(0, -2, 0));
    Run("touch 0 0 0 40");
    // The vertical swipe's pitch is multiplied on the left, so it is expected about the world x
    // axis, not the construction's own turned axis.
    Assert.True(construction.rotation == Quaternion.Euler(2, 0, 0) * Quaternion.Euler(0, -2, 0));
  }

  [Fact]
  public void TwoFingerSwipeMovesAlongWorldAxes() {
    var construction = At("Construction").transform;
    // The construction is turned first so the check shows the move follows world x rather than its
    // local axes.
    construction.rotation = Quaternion.Euler(30, 60, 0);
    Run("frames 1", "press", "touch 0 0 100 0 50 50 100 0");
    Near(new Vector3(0.05f, 0, 0), construction.position);
  }

  [Fact]
  public void AToggleFlipsItsSpriteAtEachTap() {
    // The first tap shows ToggleOff, so the toggle is expected to start on.
    Run("frames 1", "click Canvas/HomePage/Toggle");
    Assert.Equal("ToggleOff", At("Canvas/HomePage/Toggle").GetComponent<Image>().sprite.name);
    Run("click Canvas/HomePage/Toggle");
    Assert.Equal("ToggleOn", At("Canvas/HomePage/Toggle").GetComponent<Image>().sprite.name);
  }

  [Fact]
  public void TheAdPopupClosesOrOpensTheStore() {
    // Closing without tapping the ad logs withAd=0. The loop below then taps the popup body and
    // the Download button; each tap should close the popup, log withAd=1 and open the store, hence
    // the counts of 2.
    Run("frames 1", "click Canvas/AdPopup/Close");
    Assert.Equal(1, Count("Answers.Custom CloseAdPopup withAd=0"));
    Assert.Equal(1, Count("Answers.Custom ClosePopup"));
    Assert.False(At("Canvas/AdPopup").activeInHierarchy);
    foreach (var tap in new[] { "Canvas/AdPopup", "Canvas/AdPopup/Download" }) {
      // Reactivated before each tap because the previous step hid it.
      At("Canvas/AdPopup").SetActive(true);
      Run("frames 1", "click " + tap);
      Assert.False(At("Canvas/AdPopup").activeInHierarchy);
    }
    Assert.Equal(1, Count("Answers.ContentView AdPopup"));
    Assert.Equal(1, Count("Answers.Custom TapPopup"));
    Assert.Equal(1, Count("Answers.Custom TapDownload"));
    Assert.Equal(2, Count("Answers.Custom CloseAdPopup withAd=1"));
    Assert.Equal(2, Count("Application.OpenURL https://play.google.com/store/apps/details?id=io.photomapper.android"));
  }

  [Fact]
  public void TheAdOverlayClosesOrRedirects() {
    Run("frames 1", "click Canvas/closead");
    // Closing is expected to hide all three overlay objects together.
    Assert.DoesNotContain(new[] { "ad", "blackeffect", "closead" }, name => At("Canvas/" + name).activeSelf);
    // Host.Start begins a fresh run so the tap on the ad is tested from a new start.
    Host.Start();
    Run("frames 1", "click Canvas/ad");
    Assert.Equal(1, Count("Application.OpenURL market://details?id=com.example.companion"));
    Assert.DoesNotContain(new[] { "ad", "blackeffect", "closead" }, name => At("Canvas/" + name).activeSelf);
  }
}
