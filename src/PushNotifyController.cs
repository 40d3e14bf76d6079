	/*
	 * Registers for native local and remote notifications, sends the device token with an "ios"
	 * platform field to a subscribe endpoint at most once per instance, and schedules local
	 * reminders when the app is paused. Pausing queues one reminder per daysForNotify entry plus
	 * one for 21:00, and resuming clears and cancels them. Every push goes through SendPush, which
	 * does nothing unless pushes are enabled and moves fire times after 23:00 or before 09:00 to
	 * 09:00.
	 */
	using UnityEngine;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using SmartLocalization;
	using VoxelBusters.NativePlugins;

public class PushNotifyController : MonoBehaviour
	{
		public static PushNotifyController instance;
		

		#region Variables
		#region Private
		private string api_key_ = "YOUR_API_KEY";
		public string url_; // the push service's address, a setting the scene sets

		#endregion

		#region Public

		public int[] daysForNotify;

		#endregion
		#endregion

		#region Test variable
		private bool PushesEnabled = false;
		private bool PushesREmoteEnabled = false;
		private string push_token = "";
		#endregion

		private bool wasRegistr = false;
	/// <summary>
	/// Runs registration and then cancels pending local notifications at launch, so reminders
	/// scheduled on an earlier pause are dropped.
	/// </summary>
	void Awake()
		{
			instance = this;
			PushesEnabled = PlayerPrefs.HasKey("PushEnabled");
			PushesEnabled = PlayerPrefs.GetInt("PushRemoteEnabled") == 1;
			RegisterAll ();
			NPBinding.NotificationService.CancelAllLocalNotification();
		}

		/// <summary>
		/// Does nothing once PushesEnabled is true; otherwise it subscribes the five service
		/// events, asks for alert permission (a failure there is only logged), stores PushEnabled=1
		/// and requests remote registration.
		/// </summary>
		public void RegisterAll()
		{
			if (PushesEnabled)
			{
				return;
			}

			NotificationService.DidLaunchWithRemoteNotificationEvent += NotificationServiceOnDidLaunchWithRemoteNotificationEvent;	
			NotificationService.DidLaunchWithLocalNotificationEvent += NotificationServiceOnDidLaunchWithLocalNotificationEvent;			
			NotificationService.DidFinishRegisterForRemoteNotificationEvent += DidFinishRegisterForRemoteNotificationEvent ;
			NotificationService.DidReceiveRemoteNotificationEvent += NotificationServiceOnDidReceiveRemoteNotificationEvent;
			NotificationService.DidReceiveLocalNotificationEvent += NotificationServiceOnDidReceiveLocalNotificationEvent;

			try
			{
				try
				{
					NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert);
				}
				catch (Exception exp)
				{
					Debug.LogException(exp);
				}

				// The flag is stored and set before remote registration, so a failure there still
				// leaves local scheduling enabled.
				PlayerPrefs.SetInt("PushEnabled", 1);
				PlayerPrefs.Save();
				PushesEnabled = true;

				NPBinding.NotificationService.RegisterForRemoteNotifications();
			}
			catch(Exception exc)
			{
				Debug.LogError("Try registre fail" + exc );
			}
		}

		private void NotificationServiceOnDidLaunchWithLocalNotificationEvent(CrossPlatformNotification notification)
		{
			LogOutputHandler.HandleLog("NotificationServiceOnDidLaunchWithLocalNotificationEvent",LogType.Exception);
		}

		private void NotificationServiceOnDidLaunchWithRemoteNotificationEvent(CrossPlatformNotification notification)
		{
			LogOutputHandler.HandleLog("NotificationServiceOnDidLaunchWithRemoteNotificationEvent",LogType.Exception);		
		}

		private void NotificationServiceOnDidReceiveLocalNotificationEvent(CrossPlatformNotification _notification)
		{
			LogOutputHandler.HandleLog("Was receive local notify " + _notification,LogType.Exception);		
		}


		private void NotificationServiceOnDidReceiveRemoteNotificationEvent(CrossPlatformNotification notification)
		{
			LogOutputHandler.HandleLog("Was receive remote notify " + notification,LogType.Exception);
			AppMetrica.Instance.ReportEvent("Push");
		}

		/// <summary>
		/// A null or empty token means registration failed, and only the error is logged; otherwise
		/// the token is kept and sent to the server.
		/// </summary>
		public void DidFinishRegisterForRemoteNotificationEvent(string _deviceToken, string _error)
		{
				if (string.IsNullOrEmpty(_deviceToken))

				{
						Debug.Log("Error Push Registr: " + _error);
						return;
				}
		push_token = _deviceToken;
		StartCoroutine(RegistrPushIOS());
		}

	public void Registr()
	{
		StartCoroutine (RegistrPushIOS ());
	}

		IEnumerator RegistrPushIOS()
		{
		Debug.LogError("Registr push ios " + wasRegistr);
			// wasRegistr is set before the request, so later calls send nothing; PushRemoteEnabled
			// is stored once the request returns, whatever its outcome.
			if (!wasRegistr) {
		wasRegistr = true;
						WWWForm form = new WWWForm ();
						form.AddField ("token", push_token);
						form.AddField ("platform", "ios");
                        form.AddField("api_key", api_key_);
						WWW w = new WWW (url_ + "/v1.1/push?action=subscribe", form);
						  yield return w;
						PlayerPrefs.SetInt ("PushRemoteEnabled", 1);
						PlayerPrefs.Save ();
				}
		}

		void OnDisable()
		{
            NotificationService.DidFinishRegisterForRemoteNotificationEvent -= DidFinishRegisterForRemoteNotificationEvent;
			NotificationService.DidReceiveRemoteNotificationEvent -= NotificationServiceOnDidReceiveRemoteNotificationEvent;
			NotificationService.DidReceiveLocalNotificationEvent -= NotificationServiceOnDidReceiveLocalNotificationEvent;
		}

	#region Text

	public string[] textForComebackNotifies;
	public string[] textForSleepNotifies;
	public string[] textForDeathNotifies;

	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so the index stays within the array;
	/// an empty array makes the lookup throw.
	/// </summary>
	string GetRandomTextForComebackNotifies()
	{
		return LanguageManager.Instance.GetTextValue(textForComebackNotifies[UnityEngine.Random.Range(0,textForComebackNotifies.Length)]);
	}

	#endregion

		/// <summary>
		/// Resuming (val false) clears shown and pending notifications; pausing schedules the
		/// reminders. Neither happens while pushes are disabled.
		/// </summary>
		void OnApplicationPause(bool val)
		{
			if (!PushesEnabled)
			{
				return;
			}
		    if (!val)
		    {
                NPBinding.NotificationService.ClearNotifications();
                NPBinding.NotificationService.CancelAllLocalNotification();
		      return;  
		    }

				for (int j = 0; j < daysForNotify.Length; j++)
				{
					// Days become seconds: 3 days gives 259200.
					long delay = daysForNotify[j] * 24 * 60 * 60;
					SendPush(GetRandomTextForComebackNotifies(), delay);
				}

            // Targets the next 21:00, rolling to tomorrow after 21:00 today: at 22:10 the delay is
            // 22 h 50 min, and at 10:00 it is 11 h.
            DateTime time = DateTime.Now;
	        if (time.TimeOfDay.TotalHours > 21)
	        {
                time = time.AddDays(1);
	        }
            time = time.Date.AddHours(21);
            SendPush(SmartLocalization.LanguageManager.Instance.GetTextValue("Push.14"), (long)(time -DateTime.Now).TotalSeconds);
		if(OnStartWaitPushes != null)
			{
						OnStartWaitPushes();
			}
		}
	
		public void SendSleepPush(long time)
		{
			SendPush(GetSleepText (), time);
		}

	string GetSleepText()
	{
		return LanguageManager.Instance.GetTextValue("Push.11");
	}

	public void SendDeathPush(long time)
		{
			SendPush(GetDeathText (), time);
		}

	string GetDeathText()
	{
		return LanguageManager.Instance.GetTextValue("Push.12");
	}

		public  void SendPush(string text, long time)
		{
		if (!PushesEnabled)
		{
			return;
		}

		// Night fire times move to 09:00: 23:20 gets 60*(540+40) s, or 9 h 40 min, more, and 06:30
		// gets 3600*2.5 s; both checks use the unshifted fire time.
		DateTime fireDate = DateTime.Now.AddSeconds(time);
		if (fireDate.TimeOfDay.TotalHours > 23)
		{
			time += 60 * (540 + (60 - fireDate.TimeOfDay.Minutes));
		}
		if (fireDate.TimeOfDay.TotalHours < 9)
		{
			time += (int)(3600 * (9 - fireDate.TimeOfDay.TotalHours));
		}

		CrossPlatformNotification _notification = CreateNotification(time, eNotificationRepeatInterval.NONE, string.Empty, text);
		NPBinding.NotificationService.ScheduleLocalNotification(_notification);
		}

		/// <summary>
		/// Raised at the end of every pause that schedules reminders.
		/// </summary>
		public static  System.Action OnStartWaitPushes;

		/// <summary>
		/// Builds a one-shot notification that fires _fireAfterSec from now; the text serves as
		/// both alert body and Android ticker, and the title is used only as the Android content
		/// title.
		/// </summary>
		private CrossPlatformNotification CreateNotification(long _fireAfterSec,eNotificationRepeatInterval _repeatInterval,
                                                             string title, string text)
		{
			IDictionary _userInfo = new System.Collections.Generic.Dictionary<string, string>();
			_userInfo["data"] = "custom data";	
			
			CrossPlatformNotification.iOSSpecificProperties _iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();
			_iOSProperties.HasAction = true;
			_iOSProperties.AlertAction = "alert action";
			
			CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
			_androidProperties.ContentTitle = title;
			_androidProperties.TickerText = text;
			_androidProperties.LargeIcon = "NativePlugins.png";
			
			return new CrossPlatformNotification()
			{
				AlertBody = text,
				FireDate = DateTime.Now.AddSeconds(_fireAfterSec),
				RepeatInterval = _repeatInterval,
            SoundName = "Notification.mp3",
				UserInfo = _userInfo,
				iOSProperties = _iOSProperties,
				AndroidProperties = _androidProperties,
			};
		}	

	/// <summary>
	/// Reruns RegisterAll, which does nothing once pushes are enabled.
	/// </summary>
	public void SetPushEnabled(bool b)
	{
		RegisterAll ();
	}
	public void SendActionPush(long time)
	{
		SendPush(SmartLocalization.LanguageManager.Instance.GetTextValue("Push.13"), time);
	}
}
