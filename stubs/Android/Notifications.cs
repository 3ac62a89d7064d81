// Stand-in for the Android plug-in's singletons, toasts, dialogs and status bar: there is no phone
// screen here, so each prints its text on one line.
using UnityEngine;

public class SA_Singleton<T> where T : new ()
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new T ();
			}
			return _instance;
		}
	}
}

public class AndroidNotificationManager
{
	public void ShowToastNotification (string text, int duration)
	{
		Debug.Log ("Toast: " + text);
	}
}

public class AndroidMessage
{
	public static void Create (string title, string message)
	{
		Debug.Log ("Dialog: " + title + " " + message);
	}
}

public static class SA_StatusBar
{
	private static string _text;

	public static string text
	{
		get { return _text; }
		set
		{
			_text = value;
			Debug.Log ("Status bar: " + value);
		}
	}
}
