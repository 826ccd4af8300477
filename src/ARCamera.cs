/*
 * Activates one of four camera objects at a time, stores whether AR mode is on in PlayerPrefs and
 * reports readiness to a callback. Awake turns all four off, then SwitchAR(false) activates the
 * default camera. SwitchAR(true) probes ARCore and falls back to the default camera when that
 * probe throws a TypeInitializationException. The ARCoreCamera and DefaultCamera components call
 * Ready once their camera is usable.
 */
using System;
using UnityEngine;

public class ARCamera : MonoBehaviour
{
    public OnReadyDelegate OnReadyCallback;
    public GameObject ARKitCamera;
    public GameObject GyroCamera;
    public GameObject ARCoreCamera;
    public GameObject DefaultCamera;

    /// <summary>
    /// Set only by Ready and never cleared, so it stays true after later camera changes.
    /// </summary>
    [HideInInspector] public bool IsReady = false;
    
    public enum CameraType
    {
        ARKit,
        ARCore,
        Gyro,
        Default
    };
    public delegate void OnReadyDelegate();

    /// <summary>
    /// True only while the ARKit or ARCore camera is current.
    /// </summary>
    private bool _ARMode;
    /// <summary>
    /// Null until the first ChangeCamera call, which is why each case checks it before
    /// deactivating.
    /// </summary>
    private GameObject _currentCamera;

    public void Awake()
    {
        ARKitCamera.SetActive(false);
        GyroCamera.SetActive(false);
        ARCoreCamera.SetActive(false);
        DefaultCamera.SetActive(false);
        // Every camera is off first, so the default camera chosen here ends up the only active
        // one.
        SwitchAR(false);
    }

    public void ChangeCamera(CameraType cameraType)
    {
        switch (cameraType)
        {
            case CameraType.ARKit:
                // Turning the old camera off before the swap keeps a single camera active.
                if (_currentCamera) _currentCamera.SetActive(false);
                _ARMode = true;
                _currentCamera = ARKitCamera;
                _currentCamera.SetActive(true);
                break;
            case CameraType.ARCore:
                Debug.Log("USE ARCore Camera");
                if (_currentCamera) _currentCamera.SetActive(false);
                _ARMode = true;
                _currentCamera = ARCoreCamera;
                _currentCamera.SetActive(true);
                break;
            case CameraType.Gyro:
                if (_currentCamera) _currentCamera.SetActive(false);
                _ARMode = false;
                _currentCamera = GyroCamera;
                _currentCamera.SetActive(true);
                break;
            default:
                Debug.Log("USE Default Camera");
                if (_currentCamera) _currentCamera.SetActive(false);
                _ARMode = false;
                _currentCamera = DefaultCamera;
                _currentCamera.SetActive(true);
                break;
        }
        // Saved after every switch as 1 or 0 under the key ARMode.
        PlayerPrefs.SetInt("ARMode", _ARMode ? 1 : 0);
    }

    public void SwitchAR(bool useAR)
    {
        Debug.Log("Switch AR: " + useAR);
        if (useAR)
        {
            try
            {
                Debug.Log("call check apk availability");
                GoogleARCore.Session.CheckApkAvailability();
                Debug.Log("after check apk availability");
                // Reached only when the probe above does not throw.
                ChangeCamera(CameraType.ARCore);
        }
        catch (TypeInitializationException e)
        {
                Debug.Log("failed to init arcore session: " + e);
                ChangeCamera(CameraType.Default); 
            }
        }
        else
        {
            ChangeCamera(CameraType.Default);
        } 
    }
    
    public bool ARMode()
    {
        return _ARMode;
    }

    public bool ARAvailable()
    {
        try
        {
            GoogleARCore.Session.CheckApkAvailability();
            return true;
        }
        catch (TypeInitializationException)
        { 
            // Same probe as SwitchAR, but reports the result without changing cameras.
            return false;
        }
    }
    
    public void Ready()
    {
        IsReady = true;
        // Without this check, calling Ready with no subscriber would throw.
        if (OnReadyCallback != null)
        {
            OnReadyCallback();
        }
    }

}
