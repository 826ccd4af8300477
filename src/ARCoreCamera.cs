/*
 * Reports the AR camera ready once, on the first frame where the ARCore session is tracking and
 * the point cloud holds points.
 */
using GoogleARCore;
using UnityEngine;

public class ARCoreCamera : MonoBehaviour
{
    public ARCamera ARCamera;

    private bool _ready;
    
    void Update()
    {

        if (!_ready && Session.Status == SessionStatus.Tracking
                            && Frame.PointCloud.PointCount != 0)
        {
            Debug.Log("ARCore Camera Ready");
            ARCamera.Ready();
            _ready = true;
        }
    }
}
