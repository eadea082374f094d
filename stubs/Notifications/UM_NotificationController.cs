// Replaces the Ultimate Mobile plugin's local notifications (UM_NotificationController), a device
// service: scheduled notifications are printed and kept, as the device keeps them across starts, in
// notifications.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class UM_NotificationController
{
    private static readonly UM_NotificationController s_instance = new UM_NotificationController();

    private class Entry
    {
        public int id { get; set; }
        public string title { get; set; }
        public DateTime date { get; set; }
        public string message { get; set; }
        public string data { get; set; }
    }

    private class Saved
    {
        public int lastId { get; set; }
        public List<Entry> scheduled { get; set; } = new List<Entry>();
    }

    private string m_path;
    private List<ISN_LocalNotification> m_scheduled;
    private int m_lastId;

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
                Saved saved = File.Exists(path) ? JsonSerializer.Deserialize<Saved>(File.ReadAllText(path)) : new Saved();
                m_lastId = saved.lastId;
                m_scheduled = saved.scheduled.Select(n => new ISN_LocalNotification(n.date, n.message, n.data) { Id = n.id, Title = n.title }).ToList();
            }
            return m_scheduled;
        }
    }

    private void Save()
    {
        List<Entry> entries = scheduled.Select(n => new Entry { id = n.Id, title = n.Title, date = n.Date, message = n.Message, data = n.Data }).ToList();
        File.WriteAllText(m_path, JsonSerializer.Serialize(new Saved { lastId = m_lastId, scheduled = entries }));
    }

    public static UM_NotificationController instance
    {
        get { return s_instance; }
    }

    public static UM_NotificationController Instance
    {
        get { return s_instance; }
    }

    /// <summary>
    /// Schedules a notification p_seconds from now, carrying p_data back to the game when it is
    /// opened; returns its id for CancelLocalNotification.
    /// </summary>
    public int ScheduleLocalNotification(string p_title, string p_message, int p_seconds, string p_data = "")
    {
        List<ISN_LocalNotification> list = scheduled;
        m_lastId++;
        ISN_LocalNotification notification = new ISN_LocalNotification(DateTime.Now.AddSeconds(p_seconds), p_message, p_data);
        notification.Id = m_lastId;
        notification.Title = p_title;
        list.Add(notification);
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
