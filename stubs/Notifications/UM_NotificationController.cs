// Replaces the Ultimate Mobile plugin's local notifications (UM_NotificationController), a device
// service: scheduled notifications are printed and kept, as the device keeps them across starts, in
// notifications.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class UM_NotificationController
{
    private class Saved
    {
        public int lastId { get; set; }
        public List<ISN_LocalNotification> scheduled { get; set; } = new List<ISN_LocalNotification>();
    }

    private string m_path;
    private Saved m_saved;

    public static UM_NotificationController instance { get; } = new UM_NotificationController();

    public static UM_NotificationController Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// The notifications waiting to be shown, in the order they were scheduled; read again from the
    /// device's file when persistentDataPath has changed.
    /// </summary>
    public List<ISN_LocalNotification> scheduled
    {
        get
        {
            string path = Path.Combine(Application.persistentDataPath, "notifications.json");
            if (path != m_path)
            {
                m_path = path;
                m_saved = File.Exists(path) ? JsonSerializer.Deserialize<Saved>(File.ReadAllText(path)) : new Saved();
            }
            return m_saved.scheduled;
        }
    }

    private void Save()
    {
        File.WriteAllText(m_path, JsonSerializer.Serialize(m_saved));
    }

    /// <summary>
    /// Schedules a notification p_seconds from now, carrying p_data back to the game when it is
    /// opened; returns its id for CancelLocalNotification.
    /// </summary>
    public int ScheduleLocalNotification(string p_title, string p_message, int p_seconds, string p_data)
    {
        ISN_LocalNotification notification = new ISN_LocalNotification { Date = DateTime.Now.AddSeconds(p_seconds), Message = p_message, Data = p_data };
        scheduled.Add(notification);
        notification.Id = ++m_saved.lastId;
        Save();
        Debug.Log("Notification scheduled: #" + notification.Id + " \"" + p_title + "\" \"" + p_message + "\" at "
                  + notification.Date.ToString("yyyy-MM-dd HH:mm:ss") + " (" + p_data + ")");
        return notification.Id;
    }

    public void CancelLocalNotification(int p_id)
    {
        if (scheduled.RemoveAll(n => n.Id == p_id) > 0)
        {
            Save();
            Debug.Log("Notification cancelled: #" + p_id);
        }
    }

    /// <summary>
    /// Cancels every scheduled notification (on a device this clears the badge too).
    /// </summary>
    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
        Save();
        Debug.Log("Notifications all cancelled");
    }
}
