// Replaces the push notification service: registrations and badge clears are printed.
using UnityEngine;

public static class PushService
{
    public static void Register()
    {
        Debug.Log("Push registered for notifications");
    }

    public static void ClearBadge()
    {
        Debug.Log("Push badge cleared");
    }
}
