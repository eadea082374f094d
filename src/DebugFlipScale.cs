/*
 * Mirrors the camera feed by negating its local scale on one axis, and shows the landscape
 * orientation, current scale and camera texture size every frame.
 */
using UnityEngine;
using UnityEngine.UI;

using MelveRiaMobile.Photobooth;

public class DebugFlipScale : MonoBehaviour 
{
    public Text targetText;
    public Transform transformToFlip;
    public CameraController2 cameraController;
    public CameraCanvas camCanvas;

    void Awake()
    {
        // The feed transform always comes from the scene's CameraCanvas, which overrides any
        // inspector value.
        camCanvas = FindObjectOfType<CameraCanvas>();
        transformToFlip = camCanvas.cameraFeed.transform;
    }

    public void FlipHoriz()
    {
        Vector3 s = transformToFlip.localScale;
        // Flipping the sign mirrors the feed, and a second call restores it.
        s.x *= -1f;

        transformToFlip.localScale = s;
    }

    public void FlipVert()
    {
        Vector3 s = transformToFlip.localScale;
        s.y *= -1f;

        transformToFlip.localScale = s;
    }

    void Update()
    {
        string str = string.Empty;
        if(Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            str = "LandscapeLeft";
        }
        else if(Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            str = "LandscapeRight";
        }

        // The size is left blank while the controller has no camImage.
        str += "\nscale: " + transformToFlip.localScale + ",\n size: " + (null != cameraController.camImage ? cameraController.camImage.texture.width + ", " + cameraController.camImage.texture.height : string.Empty);
        targetText.text = str;
    }
}
