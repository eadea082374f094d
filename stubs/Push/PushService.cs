// Replaces the push notification service: registrations and badge clears are counted and printed.
using UnityEngine;

public static class PushService
{
    public static int registrations;
    public static int badgeClears;

    public static void Register()
    {
        registrations++;
        Debug.Log("Push registered for notifications");
    }

    public static void ClearBadge()
    {
        badgeClears++;
        Debug.Log("Push badge cleared");
    }
}
