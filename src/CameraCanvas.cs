using UnityEngine;
using UnityEngine.UI;

namespace MelveRiaMobile.Photobooth
{
    /// <summary>
    /// The canvas the camera feed is drawn on.
    /// </summary>
    public class CameraCanvas : MonoBehaviour
    {
        public RawImage cameraFeed;
    }
}
