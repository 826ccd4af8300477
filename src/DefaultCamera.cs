/*
 * Signals the AR camera ready on the first Update, with no other condition.
 */
using UnityEngine;

public class DefaultCamera : MonoBehaviour
{
    public ARCamera ARCamera;

    private bool _ready;
    
    private void Update()
    {
        if (!_ready)
        {
            ARCamera.Ready();
            _ready = true;
        }
    }
}
