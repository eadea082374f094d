using UnityEngine;

namespace MelveRiaMobile.Photobooth
{
    /// <summary>
    /// The preview of a taken photo, shown over the camera feed.
    /// </summary>
    public class Screenshot : MonoBehaviour
    {
        public GameObject previewRoot;

        /// <summary>
        /// Hides the preview, back to the live feed.
        /// </summary>
        public void Close()
        {
            previewRoot.SetActive(false);
        }
    }
}
