// Stand-in for the Unity engine: time, input, the application, the log, saved preferences, animators
// and scene loading, as far as the game calls them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// The physics step inside FixedUpdate and the physics messages, else the frame's time.
		/// </summary>
		public static float deltaTime { get; internal set; }
	}

	public enum TouchPhase
	{
		Began
	}

	public enum KeyCode
	{
		Escape
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>
	/// The host feeds one touch at a time, which lasts one frame in its Began phase, and the Back
	/// key, which Android reports as Escape.
	/// </summary>
	public static class Input
	{
		public static bool simulateMouseWithTouches = true;
		public static Vector3 mousePosition;
		private static Touch _touch;
		internal static int escapeSteps;

		public static int touchCount { get; private set; }

		public static Touch GetTouch (int index)
		{
			return _touch;
		}

		public static bool GetKey (KeyCode key)
		{
			return key == KeyCode.Escape && escapeSteps > 0;
		}

		internal static void BeginFrame (Vector2? touch)
		{
			touchCount = touch.HasValue ? 1 : 0;
			if (touch.HasValue)
			{
				_touch = new Touch { phase = TouchPhase.Began, position = touch.Value };
				if (simulateMouseWithTouches)
				{
					mousePosition = touch.Value;
				}
			}
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		/// <summary>
		/// The host switches it to play the phone's network going away and coming back.
		/// </summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void Quit ()
		{
			Debug.Log ("Application.Quit");
			Engine.quitting = true;
		}

		/// <summary>
		/// There is no browser here: the address is printed.
		/// </summary>
		public static void OpenURL (string url)
		{
			Debug.Log ("OpenURL: " + url);
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}
	}

	/// <summary>
	/// Kept in a plain file of "key=value" lines: the one that the PLAYERPREFS_FILE environment
	/// variable names, else PlayerPrefs.txt in the working folder.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> _values;

		private static string FilePath
		{
			get { return Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt"; }
		}

		private static Dictionary<string, int> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, int> ();
					if (File.Exists (FilePath))
					{
						foreach (string line in File.ReadAllLines (FilePath))
						{
							string[] pair = line.Split ('=');
							_values[pair[0]] = int.Parse (pair[1]);
						}
					}
				}
				return _values;
			}
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			int value;
			return Values.TryGetValue (key, out value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			Values[key] = value;
		}

		public static void Save ()
		{
			List<string> lines = new List<string> ();
			foreach (KeyValuePair<string, int> pair in Values)
			{
				lines.Add (pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines (FilePath, lines);
		}
	}

	public struct AnimatorStateInfo
	{
		private string _name;

		internal AnimatorStateInfo (string name)
		{
			_name = name;
		}

		public bool IsName (string name)
		{
			return _name == name;
		}
	}

	/// <summary>
	/// What a clip holds is the scene's, so the host gives it with AddClip: the state that a trigger
	/// plays, its length and the method that its end sends to the object's behaviours. Then the
	/// animator is back in Idle.
	/// </summary>
	public class Animator : Component
	{
		private class Clip
		{
			public string state;
			public float length;
			public string endEvent;
		}

		private Dictionary<string, Clip> _clips = new Dictionary<string, Clip> ();
		private string _state = "Idle";
		private float _timeLeft;
		private string _endEvent;

		public void AddClip (string trigger, string state, float length, string endEvent)
		{
			_clips[trigger] = new Clip { state = state, length = length, endEvent = endEvent };
		}

		public void SetTrigger (string name)
		{
			Clip clip;
			if (_clips.TryGetValue (name, out clip))
			{
				_state = clip.state;
				_timeLeft = clip.length;
				_endEvent = clip.endEvent;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex)
		{
			return new AnimatorStateInfo (_state);
		}

		internal void Advance (float deltaTime)
		{
			if (_state == "Idle")
			{
				return;
			}
			_timeLeft -= deltaTime;
			if (_timeLeft <= 1e-6f)
			{
				_state = "Idle";
				if (_endEvent != null)
				{
					Engine.SendMessage (gameObject, _endEvent, null);
				}
			}
		}
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>
		/// The scene changes at the end of the frame.
		/// </summary>
		public static void LoadScene (string sceneName)
		{
			Engine.pendingScene = sceneName;
		}
	}
}
