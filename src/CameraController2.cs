using UnityEngine;
using UnityEngine.UI;

namespace MelveRiaMobile.Photobooth
{
    /// <summary>
    /// Runs the device camera into camImage, the front-facing one when there is one.
    /// </summary>
    public class CameraController2 : MonoBehaviour
    {
        public RawImage camImage;

        private WebCamTexture m_camTexture;
        private bool m_isFrontFacing;

        /// <summary>
        /// Starts the feed; without a camera the image keeps what it shows.
        /// </summary>
        public void Init()
        {
            ClosePressed();
            WebCamDevice[] devices = WebCamTexture.devices;
            if (devices.Length == 0)
            {
                return;
            }
            WebCamDevice device = devices[0];
            for (int i = 0; i < devices.Length; i++)
            {
                if (devices[i].isFrontFacing)
                {
                    device = devices[i];
                    break;
                }
            }
            m_isFrontFacing = device.isFrontFacing;
            m_camTexture = new WebCamTexture(device.name);
            camImage.texture = m_camTexture;
            m_camTexture.Play();
        }

        /// <summary>
        /// Stops the feed, so the camera is free while the screen is away.
        /// </summary>
        public void ClosePressed()
        {
            if (null != m_camTexture)
            {
                m_camTexture.Stop();
                m_camTexture = null;
            }
        }

        public bool CheckCameraFrontFacing()
        {
            return null != m_camTexture && m_isFrontFacing;
        }
    }
}
