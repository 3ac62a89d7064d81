using UnityEngine;

public enum EVENT_TYPE
{
	BULLET_ON_CHARACTER
}

/// <summary>
/// Posts game events. Nothing in the game listens yet, so a posted event reaches no one.
/// </summary>
public class EventManager
{
	public delegate void OnEvent (EVENT_TYPE eventType, Component sender, object param);

	private static EventManager _instance;

	public static EventManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new EventManager ();
			}
			return _instance;
		}
	}

	public void PostNotification (EVENT_TYPE eventType, Component sender, object param)
	{
	}
}
