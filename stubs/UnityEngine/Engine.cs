// Stand-in for the Unity engine: the small driver through which a host builds and loads scenes, feeds
// touches and keys, and runs frames. A frame reads input, runs Start where it is due, then the physics
// steps due, Update, the coroutines, the animators, and last a scene change if one was asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FixedStep = 0.02f;

		/// <summary>
		/// The objects of the scene; a prefab is taken out of this list by the host that makes it.
		/// </summary>
		public static readonly List<GameObject> Objects = new List<GameObject> ();

		/// <summary>
		/// Set by Application.Quit: the host stops.
		/// </summary>
		public static bool quitting;

		internal static string pendingScene;

		private class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public double resumeAt;
			public int resumeFrame;
		}

		private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action> ();
		private static readonly List<Routine> _routines = new List<Routine> ();
		private static HashSet<Tuple<Collider2D, Collider2D>> _touching = new HashSet<Tuple<Collider2D, Collider2D>> ();
		private static double _time;
		private static double _physicsTime;
		private static int _frame;
		private static Vector2? _touch;

		public static void AddScene (string name, Action build)
		{
			_scenes[name] = build;
		}

		/// <summary>
		/// Removes the scene's objects, builds the scene registered under the name and sends Awake to
		/// each active behaviour.
		/// </summary>
		public static void LoadScene (string name)
		{
			Objects.Clear ();
			_routines.Clear ();
			_touching.Clear ();
			_scenes[name] ();
			foreach (GameObject o in Objects.ToArray ())
			{
				Awake (o);
			}
		}

		/// <summary>
		/// One touch that begins in the next frame, at a screen point.
		/// </summary>
		public static void Touch (Vector2 position)
		{
			_touch = position;
		}

		/// <summary>
		/// Holds the Back key down for the next physics step.
		/// </summary>
		public static void PressEscape ()
		{
			Input.escapeSteps = 1;
		}

		public static bool EscapeHeld { get { return Input.escapeSteps > 0; } }

		public static void Frame (float deltaTime)
		{
			_frame++;
			_time += deltaTime;
			Input.BeginFrame (_touch);
			if (_touch.HasValue)
			{
				foreach (Button button in Button.At (_touch.Value))
				{
					button.onClick ();
				}
			}
			_touch = null;

			foreach (MonoBehaviour behaviour in Behaviours ())
			{
				if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
				{
					Awake (behaviour);
					behaviour.started = true;
					Invoke (behaviour, "Start", null);
				}
			}

			while (_physicsTime + FixedStep <= _time + 1e-9)
			{
				_physicsTime += FixedStep;
				PhysicsStep ();
			}

			Time.deltaTime = deltaTime;
			Send ("Update");

			foreach (Routine routine in _routines.ToArray ())
			{
				if (_routines.Contains (routine) && routine.resumeFrame <= _frame && _time >= routine.resumeAt - 1e-9)
				{
					Advance (routine);
				}
			}

			foreach (GameObject o in Objects.ToArray ())
			{
				Animator animator = o.GetComponent<Animator> ();
				if (animator != null && o.activeInHierarchy)
				{
					animator.Advance (deltaTime);
				}
			}

			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				LoadScene (scene);
			}
		}

		private static void PhysicsStep ()
		{
			Time.deltaTime = FixedStep;
			Send ("FixedUpdate");
			if (Input.escapeSteps > 0)
			{
				Input.escapeSteps--;
			}

			List<Collider2D> colliders = new List<Collider2D> ();
			foreach (GameObject o in Objects.ToArray ())
			{
				Rigidbody2D body = o.GetComponent<Rigidbody2D> ();
				if (!o.activeInHierarchy)
				{
					continue;
				}
				if (body != null && !body.isKinematic)
				{
					o.transform.position += (Vector3)body.velocity * FixedStep;
				}
				colliders.AddRange (o.components.FindAll (c => c is Collider2D).ConvertAll (c => (Collider2D)c));
			}

			// The enter messages go out on the first step in which two colliders overlap.
			HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>> ();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i];
					Collider2D b = colliders[j];
					Tuple<Collider2D, Collider2D> pair = Tuple.Create (a, b);
					if (a.gameObject == b.gameObject || !Collider2D.Overlap (a, b))
					{
						continue;
					}
					touching.Add (pair);
					if (_touching.Contains (pair))
					{
						continue;
					}
					if (a.isTrigger || b.isTrigger)
					{
						SendMessage (a.gameObject, "OnTriggerEnter2D", b);
						SendMessage (b.gameObject, "OnTriggerEnter2D", a);
					}
					else
					{
						SendMessage (a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
						SendMessage (b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
					}
				}
			}
			_touching = touching;
		}

		internal static void Awake (GameObject o)
		{
			foreach (Component component in o.components.ToArray ())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && o.activeInHierarchy)
				{
					Awake (behaviour);
				}
			}
		}

		private static void Awake (MonoBehaviour behaviour)
		{
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				Invoke (behaviour, "Awake", null);
			}
		}

		private static List<MonoBehaviour> Behaviours ()
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
			foreach (GameObject o in Objects.ToArray ())
			{
				foreach (Component component in o.components)
				{
					if (component is MonoBehaviour)
					{
						behaviours.Add ((MonoBehaviour)component);
					}
				}
			}
			return behaviours;
		}

		/// <summary>
		/// Sends a message to every started behaviour of the active objects.
		/// </summary>
		private static void Send (string method)
		{
			foreach (MonoBehaviour behaviour in Behaviours ())
			{
				if (behaviour.started && behaviour.gameObject.activeInHierarchy)
				{
					Invoke (behaviour, method, null);
				}
			}
		}

		/// <summary>
		/// Calls the method of that name on each behaviour of an active object; the argument goes to a
		/// method that takes one.
		/// </summary>
		internal static void SendMessage (GameObject target, string method, object argument)
		{
			if (!target.activeInHierarchy)
			{
				return;
			}
			foreach (Component component in target.components.ToArray ())
			{
				if (component is MonoBehaviour)
				{
					Invoke ((MonoBehaviour)component, method, argument);
				}
			}
		}

		private static void Invoke (MonoBehaviour behaviour, string method, object argument)
		{
			MethodInfo found = behaviour.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (found != null)
			{
				found.Invoke (behaviour, found.GetParameters ().Length == 0 ? null : new object[] { argument });
			}
		}

		/// <summary>
		/// Runs the routine at once up to its first yield.
		/// </summary>
		internal static void StartCoroutine (MonoBehaviour owner, IEnumerator body)
		{
			Routine routine = new Routine { owner = owner, body = body };
			_routines.Add (routine);
			Advance (routine);
		}

		/// <summary>
		/// Stops the owner's routines; one that is running now ends at its next yield.
		/// </summary>
		internal static void StopCoroutines (MonoBehaviour owner)
		{
			_routines.RemoveAll (r => r.owner == owner);
		}

		/// <summary>
		/// null resumes the routine in the next frame, a WaitForSeconds once that much game time has
		/// passed.
		/// </summary>
		private static void Advance (Routine routine)
		{
			if (!routine.body.MoveNext () || !_routines.Contains (routine))
			{
				_routines.Remove (routine);
				return;
			}
			WaitForSeconds wait = routine.body.Current as WaitForSeconds;
			routine.resumeAt = _time + (wait == null ? 0 : wait.seconds);
			routine.resumeFrame = _frame + 1;
		}
	}
}
