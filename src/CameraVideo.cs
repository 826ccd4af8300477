/*
 * Shows the device's back camera feed in a RawImage; when no camera or no back camera exists it
 * keeps the original texture and skips per-frame work. Each Update corrects mirroring, rotation,
 * aspect ratio and size from the live texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraVideo : MonoBehaviour
{
    public RawImage Background;
    public AspectRatioFitter Fit;

    private bool _cameraAvailable;
    private WebCamTexture _backCamera;
    private Texture _defaultBackground;
    
    void Start()
    {
        _defaultBackground = Background.texture;
        WebCamDevice[] devices = WebCamTexture.devices;
        if (devices.Length == 0)
        {
            Debug.Log("No camera detected");
            _cameraAvailable = false;
            return;
        }

        for (int i = 0; i < devices.Length; i++)
        {
            if (!devices[i].isFrontFacing)
            {
                // No break, so the last back-facing device in the list wins.
                _backCamera = new WebCamTexture(devices[i].name, Screen.height, Screen.width);
            }
        }

        // Unity's object-to-bool conversion is false while no texture was created.
        if (!_backCamera)
        {
            Debug.Log("No back camera found");
            _cameraAvailable = false;
            return;
        }
        
        _backCamera.Play();
        Background.texture = _backCamera;
        _cameraAvailable = true;
    }

    void Update()
    {
        if (_cameraAvailable)
        {
            float scaleY = _backCamera.videoVerticallyMirrored ? -1f : 1f;
            Background.rectTransform.localScale = new Vector3(1f, scaleY, 1f);

            int orient = -_backCamera.videoRotationAngle;
            Background.rectTransform.localEulerAngles = new Vector3(0f, 0f, orient);
   
            float videoRatio = (float)_backCamera.width / (float)_backCamera.height;
            Fit.aspectRatio = videoRatio;
            
            float h = Screen.height;
            // Width follows from screen height: a 1280x720 feed on a 1920-high screen gives ratio
            // 1.78 and w 1080.
            float w = Screen.height / videoRatio;
            
            Vector2 v = Quaternion.Euler(0, 0, orient) * new Vector2(w, h);
            // Rotation can swap and negate components, e.g. (1080,1920) at -90 degrees becomes
            // (1920,-1080), so absolute values give the size.
            v = new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));

            Background.rectTransform.sizeDelta = v;
        }
    }
}
