using UnityEngine;

/// <summary>
/// The scene's link to the push notification service.
/// </summary>
public class PushBehaviour : MonoBehaviour
{
    public void RegisterForPushNotifications()
    {
        PushService.Register();
    }

    public void ClearBadgeCount()
    {
        PushService.ClearBadge();
    }
}
