/*
 * Singleton that keeps the user's notification consent in PlayerPrefs and forwards scheduling,
 * cancelling and badge clearing to an Android Java plugin class through AndroidJavaClass. On Init
 * it restores the consent flag and cancels every pending local notification. Scheduling looks up a
 * message by name in the LocalNotifications list.
 */
using UnityEngine;

namespace JalraTra.Core.Notifications
{
public class NotificationManager : JalraTra.Core.Common.Singleton<NotificationManager>
{
	[System.Serializable]
	public class Notification
	{
		public string Name;
		public string Message;
        public int Preference;
	}

	private const string NotificationPreferenceKey = "NotificationManager.Authorized";

	private const string NotificationPluginClass = "com.jalratra.notifications.NotificationManager";

	public string GCMSenderID;
	public int NotificationsPerPeriod;
	public int PeriodLength = 86400;
	public System.Collections.Generic.List<Notification> LocalNotifications = new System.Collections.Generic.List<Notification>();

	private bool _Authorized = false;
	public bool Authorized
	{
		get { return _Authorized; }
		set
		{
			// Writing only on a real change avoids a PlayerPrefs save when the value is set to
			// what it already is.
			if ( _Authorized == value )
			{
				return;
			}
			
			_Authorized = value;
			
			if ( _Authorized )
			{
				PlayerPrefs.SetInt( NotificationPreferenceKey, 1 );
			}
			else
			{
				PlayerPrefs.SetInt( NotificationPreferenceKey, 0 );
			}
			
			PlayerPrefs.Save();
		}
	}
	
	protected override void Init()
	{
		base.Init();

		// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install starts unauthorized.
		// Since _Authorized starts false, only the true branch writes.
		if ( PlayerPrefs.GetInt( NotificationPreferenceKey ) == 0 )
		{
			Authorized = false;
		}
		else
		{
			Authorized = true;	
		}

		// Runs on every singleton initialization, so notifications scheduled in an earlier session
		// are cleared at startup.
		CancelAllLocalNotifications();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// A false pause status means the app has resumed, which is when the badge is cleared.
		if ( pauseStatus == false )
		{
			ResetBadgeCount();
		}
	}

	public void RegisterForNotifications()
	{
	}

	public int ScheduleNotification(string notificationName, long scheduleInSeconds)
	{
		// Without consent, nothing reaches the plugin and 0 is returned instead of a plugin ID.
		if (!Authorized)
		{
			return 0;
		}

		// List.Find returns null when no entry has this name.
		Notification notification = FindNotification(notificationName);
		// The int returned by the plugin can be passed back to CancelNotification.
		return new AndroidJavaClass(NotificationPluginClass).CallStatic<int>("scheduleNotification", notification.Name, notification.Message, scheduleInSeconds);
	}

	public void CancelNotification(int notificationID)
	{
		new AndroidJavaClass(NotificationPluginClass).CallStatic("cancelNotification", notificationID);
	}

	public void CancelAllLocalNotifications()
	{
		new AndroidJavaClass(NotificationPluginClass).CallStatic("cancelAllNotifications");
	}

	private void ResetBadgeCount()
	{
		new AndroidJavaClass(NotificationPluginClass).CallStatic("clearBadge");
	}
	
	private Notification FindNotification(string notificationName)
	{
		return LocalNotifications.Find (x => x.Name.Equals (notificationName) );
	}	
}
}
