/*
 * Downloads a plain-text list of notices, parses it lazily into the notices meant for this app,
 * and tracks in PlayerPrefs how many more times each one may be shown. Call Init with the app name
 * first, then Load or LoadCoroutine to start the download. The first read of Notifications after
 * the download finishes parses the text once and caches the list. SetShown lowers a notice's
 * stored count, SetCompleted zeroes it, and notices at zero are dropped at the next parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that allows you to use messages from the developer in your application.
/// </summary>
public static class VGNotificate
{
	/// <summary>
	/// Message structure
	/// </summary>
	public class VGNotification
	{
		/// <summary>
		/// Message data
		/// </summary>
		private readonly Dictionary<string, string> _data;
		/// <summary>
		/// Message key for PlayerPrefs
		/// </summary>
		private readonly string _key;

		/// <summary>
		/// Creating new message
		/// </summary>
		/// <param name="data">Data for message</param>
		public VGNotification(Dictionary<string, string> data)
		{
			// A notice without a "name" field gets no PlayerPrefs key. It then never counts as
			// completed, and SetShown and SetCompleted do nothing for it.
			_data = data;
			if (string.IsNullOrEmpty(this["name"])) return;
			
			_key = typeof(VGNotification).Name + " " + this["name"];
			// An existing counter is kept, so a downloaded "shows" value only seeds the first
			// count. Later changes to it do not reset progress.
			if (PlayerPrefs.HasKey(_key)) return;

			int numOfShows = 0;
			int.TryParse(this["shows"], out numOfShows);
			// A missing or unparsable "shows" (TryParse yields 0) or an explicit 0 means one show.
			// A negative value is stored as is, which makes IsCompleted true at once.
			if (numOfShows == 0) numOfShows = 1;
			PlayerPrefs.SetInt(_key, numOfShows);
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// Getting data from message
		/// </summary>
		/// <param name="key">The key for extracting data</param>
		/// <returns>Data stored in message</returns>
		public string this[string key]
		{
			get { return _data.ContainsKey(key) ? _data[key] : null; }
		}

		/// <summary>
		/// Determines whether the message was completed
		/// </summary>
		public bool IsCompleted
		{
			get
			{
				if (string.IsNullOrEmpty(_key)) return false;
				// For example, "shows":"3" stores 3. After three SetShown calls the stored value
				// is 0 and the notice counts as completed.
				return PlayerPrefs.GetInt(_key) <= 0;
			}
		}
		
		/// <summary>
		/// Disables repeated shows
		/// </summary>
		public void SetCompleted()
		{
			if (string.IsNullOrEmpty(_key)) return;
			
			PlayerPrefs.SetInt(_key, 0);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Set message shown
		/// </summary>
		public void SetShown()
		{
			if (string.IsNullOrEmpty(_key)) return;
			
			// Decrements with no lower bound; values below zero still count as completed.
			PlayerPrefs.SetInt(_key, PlayerPrefs.GetInt(_key) - 1);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Links
	/// </summary>
	private const string PUBLIC_LINK = "http://notifications.example/RalsaNor%20Notifications/Notifications.txt";
	/// <summary>
	/// Used instead of the public address when Init was called with test set to true.
	/// </summary>
	private const string TEST_LINK = "http://notifications.example/RalsaNor%20Notifications/Notifications%20test.txt";
	/// <summary>
	/// Test data flag
	/// </summary>
	private static bool _test;
	/// <summary>
	/// Application name
	/// </summary>
	private static string _appName;
	/// <summary>
	/// Notifications data
	/// </summary>
	private static WWW _www;
	/// <summary>
	/// Loaded notifications
	/// </summary>
	private static List<VGNotification> _notifications = new List<VGNotification>();
	/// <summary>
	/// Determines whether the notifications have been parsed
	/// </summary>
	private static bool _wasParsed;

	/// <summary>
	/// Notifications list
	/// </summary>
	public static List<VGNotification> Notifications
	{
		get
		{
			// Until a download finishes, this returns the list from the last parse, which is empty
			// at start. Each download is parsed only once, on the first read after it is done.
			if (_www == null || !_www.isDone) return _notifications;
			if (_wasParsed) return _notifications;

			_wasParsed = true;
			// A parse error is logged and leaves the previous list in place. Because _wasParsed is
			// already set, parsing is not retried until the next Load.
			try { _notifications = Parse(_www.text); }
			catch (Exception e) { Debug.LogException(e); }
			return _notifications;
		}
	}

	/// <summary>
	/// Determines whether VGNotificate is loading
	/// </summary>
	public static bool IsLoading { get { return _www != null && !_www.isDone; } }

	/// <summary>
	/// Initializing class with data for loads
	/// </summary>
	/// <param name="appName">Application name</param>
	/// <param name="test">Test values flag</param>
	public static void Init(string appName, bool test = false)
	{
		_appName = appName;
		_test = test;
	}

	/// <summary>
	/// Load notifications
	/// </summary>
	public static void Load()
	{
		if (string.IsNullOrEmpty(_appName))
		{
			Debug.LogWarning(typeof(VGNotificate).Name + " is not inited!");
			return;
		}
		if (IsLoading) return;

		_www = new WWW(_test ? TEST_LINK : PUBLIC_LINK);
		// Clearing the flag makes the next Notifications read parse the new download.
		_wasParsed = false;
	}

	/// <summary>
	/// Load notifications in coroutine
	/// </summary>
	/// <param name="onLoadAction">Action when message is loaded</param>
	public static IEnumerator LoadCoroutine(Action onLoadAction = null)
	{
		if (string.IsNullOrEmpty(_appName))
		{
			Debug.LogWarning(typeof(VGNotificate).Name + " is not inited!");
			yield break;
		}
		if (IsLoading) yield break;

		_www = new WWW(_test ? TEST_LINK : PUBLIC_LINK);
		_wasParsed = false;
		yield return _www;

		// Runs only after a download that this call started; the early exits above return without
		// calling it. It does not parse; parsing waits for the next Notifications read.
		if (onLoadAction != null) onLoadAction();
	}

	/// <summary>
	/// Parsing data to list of notifications
	/// </summary>
	/// <param name="text">Data from website</param>
	private static List<VGNotification> Parse(string text)
	{
		// Each {...} block becomes one dictionary. Inside a block, quoted strings alternate as key
		// then value, and the characters between them are skipped. For example,
		// {"name":"sale","shows":"2"} yields name=sale and shows=2. A block ends at the first "}"
		// after its "{".
		List<Dictionary<string, string>> notificationData = new List<Dictionary<string, string>>();
		
		int notificationIndex = -1;
		for (int notificationStartIndex = 0; notificationStartIndex < text.Length; notificationStartIndex++)
		{
			int notificationEndIndex = 0;
			
			notificationStartIndex = text.IndexOf("{", notificationStartIndex, StringComparison.Ordinal);
			if (notificationStartIndex < 0) break;

			notificationEndIndex = text.IndexOf("}", notificationStartIndex + 1, StringComparison.Ordinal);
			if (notificationEndIndex < 0) break;

			notificationData.Add(new Dictionary<string, string>());
			notificationIndex++;

			string mainKey = string.Empty;
			for (int notificationAppDataStartIndex = notificationStartIndex; notificationAppDataStartIndex < notificationEndIndex; notificationAppDataStartIndex++)
			{
				int notificationAppDataEndIndex = 0;

				notificationAppDataStartIndex = text.IndexOf("\"", notificationAppDataStartIndex, StringComparison.Ordinal);
				if (notificationAppDataStartIndex < 0 || notificationAppDataStartIndex >= notificationEndIndex) break;

				notificationAppDataEndIndex = text.IndexOf("\"", notificationAppDataStartIndex + 1, StringComparison.Ordinal);
				if (notificationAppDataEndIndex < 0) break;
				
				if (string.IsNullOrEmpty(mainKey))
				{
					mainKey = text.Substring(notificationAppDataStartIndex + 1, notificationAppDataEndIndex - notificationAppDataStartIndex - 1);
					// A key repeated within one block makes Add throw. The exception leaves Parse
					// and is logged by Notifications. A key whose value never arrives keeps the
					// empty string.
					notificationData[notificationIndex].Add(mainKey, string.Empty);
					notificationAppDataStartIndex = notificationAppDataEndIndex + 1;
					continue;
				}

				notificationData[notificationIndex][mainKey] = text.Substring(notificationAppDataStartIndex + 1, notificationAppDataEndIndex - notificationAppDataStartIndex - 1);
				mainKey = string.Empty;
				notificationAppDataStartIndex = notificationAppDataEndIndex + 1;
			}
		}

		List<VGNotification> notifications = new List<VGNotification>();
		
		foreach (Dictionary<string, string> data in notificationData)
		{
			// Filter with _appName "Game": "Game" or an absent appName keeps the notice, "Other"
			// drops it, "-Game" drops it and "-Other" keeps it. A leading '-' therefore means
			// every app except the one named.
			if (data.ContainsKey("appName") && !string.IsNullOrEmpty(data["appName"]))
			{
				if (data["appName"][0] == '-' && data["appName"].Substring(1) == _appName) continue;
				if (data["appName"][0] != '-' && data["appName"] != _appName) continue;
			}

			VGNotification notification = new VGNotification(data);
			
			// The notice must be built first, because its constructor seeds the PlayerPrefs
			// counter that IsCompleted reads.
			if (notification.IsCompleted) continue;

			notifications.Add(notification);
		}

		return notifications;
	}
}
