// Stand-in for the native local-notification plugin (NotificationsPlugin and its per-app subclasses): keeps the scheduled notifications, shows none.
using System.Collections.Generic;

public abstract class NotificationsPlugin
{
	static readonly Dictionary<System.Type, NotificationsPlugin> instances = new Dictionary<System.Type, NotificationsPlugin>();

	public static T GetInstance<T>() where T : NotificationsPlugin, new()
	{
		NotificationsPlugin plugin;
		if (!instances.TryGetValue(typeof(T), out plugin)) {
			plugin = new T();
			instances[typeof(T)] = plugin;
		}
		return (T)plugin;
	}

	readonly Dictionary<int, KeyValuePair<int, string>> scheduled = new Dictionary<int, KeyValuePair<int, string>>();

	/// <summary>Scheduled notifications: id -> (seconds from when it was set, message).</summary>
	public IDictionary<int, KeyValuePair<int, string>> LocalNotifications {
		get { return scheduled; }
	}

	public void RegisterLocalNotification(int id, int seconds, string message)
	{
		scheduled[id] = new KeyValuePair<int, string>(seconds, message);
	}

	public void RemoveLocalNotification(int id)
	{
		scheduled.Remove(id);
	}

	public void RemoveAllLocalNotification()
	{
		scheduled.Clear();
	}

	/// <summary>The device's push token: none, as nothing registers for push.</summary>
	public string GetTokenID()
	{
		return string.Empty;
	}
}

public class SwfcNotificationsPlugin : NotificationsPlugin
{
}

public class JalvabexNotificationsPlugin : NotificationsPlugin
{
}
