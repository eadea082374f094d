// Replaces the iOS Native plugin's notifications (IOSNotificationController, ISN_LocalNotification),
// a device service.
using System;

public class IOSNotificationController
{
    public static IOSNotificationController instance { get; } = new IOSNotificationController();

    /// <summary>
    /// The notification the game was opened from: null, as it is opened from the start here.
    /// </summary>
    public ISN_LocalNotification LaunchNotification { get; }
}

public class ISN_LocalNotification
{
    public int Id { get; set; }

    public DateTime Date { get; set; }

    public string Message { get; set; }

    public string Data { get; set; }
}
