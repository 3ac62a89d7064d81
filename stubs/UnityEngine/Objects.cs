// Stand-in for the Unity engine: game objects, components and behaviours. A child's transform does not
// follow its parent's: a parent only passes on its active state and its place in the hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Clones the game object with its components and children into the scene, then sends Awake
		/// to the clone.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject clone = ((GameObject)original).Clone ();
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			Engine.Awake (clone);
			return clone;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		private bool _active = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.Objects.Add (this);
		}

		public bool activeSelf { get { return _active; } }

		public bool activeInHierarchy
		{
			get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			_active = value;
		}

		public T AddComponent<T> () where T : Component, new ()
		{
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> ()
		{
			foreach (Component component in components)
			{
				if (component is T)
				{
					return (T)(object)component;
				}
			}
			return default (T);
		}

		/// <summary>
		/// Searches this object, then its children depth first; inactive objects are passed over.
		/// </summary>
		public T GetComponentInChildren<T> ()
		{
			if (!activeInHierarchy)
			{
				return default (T);
			}
			T found = GetComponent<T> ();
			for (int i = 0; found == null && i < transform.children.Count; i++)
			{
				found = transform.children[i].gameObject.GetComponentInChildren<T> ();
			}
			return found;
		}

		/// <summary>
		/// The first active object with the tag, or null.
		/// </summary>
		public static GameObject FindWithTag (string tag)
		{
			return Engine.Objects.Find (o => o.tag == tag && o.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag (string tag)
		{
			return FindWithTag (tag);
		}

		internal GameObject Clone ()
		{
			GameObject copy = new GameObject (name);
			copy.tag = tag;
			copy._active = _active;
			copy.components.Clear ();
			foreach (Component component in components)
			{
				Component clone = component.Copy ();
				clone.gameObject = copy;
				copy.components.Add (clone);
			}
			copy.transform = copy.GetComponent<Transform> ();
			copy.transform.children = new List<Transform> ();
			foreach (Transform child in transform.children)
			{
				child.gameObject.Clone ().transform.parent = copy.transform;
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}

		public T GetComponentInChildren<T> ()
		{
			return gameObject.GetComponentInChildren<T> ();
		}

		internal Component Copy ()
		{
			return (Component)MemberwiseClone ();
		}
	}

	public class Behaviour : Component
	{
	}

	/// <summary>
	/// The engine sends its messages (Awake, Start, Update, FixedUpdate, OnTriggerEnter2D,
	/// OnCollisionEnter2D) to the methods of these names, whatever their access.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public void StartCoroutine (IEnumerator routine)
		{
			Engine.StartCoroutine (this, routine);
		}

		public void StopAllCoroutines ()
		{
			Engine.StopCoroutines (this);
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = Vector3.one;
		internal List<Transform> children = new List<Transform> ();
		private Quaternion _rotation = Quaternion.identity;
		private Transform _parent;

		public Quaternion rotation
		{
			get { return _rotation; }
			set { _rotation = System.Numerics.Quaternion.Normalize (value); }
		}

		public Vector3 eulerAngles
		{
			get { return _rotation.eulerAngles; }
			set { rotation = Quaternion.Euler (value); }
		}

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (_parent != null)
				{
					_parent.children.Remove (this);
				}
				_parent = value;
				if (value != null)
				{
					value.children.Add (this);
				}
			}
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}
}
