// Replaces the iOS Native plugin's notifications (IOSNotificationController, ISN_LocalNotification),
// a device service.
using System;

public class IOSNotificationController
{
    private static readonly IOSNotificationController s_instance = new IOSNotificationController();

    public static IOSNotificationController instance
    {
        get { return s_instance; }
    }

    /// <summary>
    /// The notification the game was opened from, or null; set by the host to open from one.
    /// </summary>
    public ISN_LocalNotification LaunchNotification { get; set; }
}

public class ISN_LocalNotification
{
    public ISN_LocalNotification(DateTime p_date, string p_message, string p_data)
    {
        Date = p_date;
        Message = p_message;
        Data = p_data;
    }

    public int Id { get; set; }

    public string Title { get; set; }

    public DateTime Date { get; private set; }

    public string Message { get; private set; }

    public string Data { get; private set; }
}
