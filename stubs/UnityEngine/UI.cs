// Stand-in for the Unity engine's UI: labels, buttons with a screen rectangle, and the event system's
// ray cast, which finds the active buttons under a point.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	/// <summary>
	/// A touch that begins inside the rectangle of an active button calls onClick.
	/// </summary>
	public class Button : Component
	{
		public Rect rect;
		public Action onClick;

		internal static List<Button> At (Vector2 point)
		{
			List<Button> found = new List<Button> ();
			foreach (GameObject o in Engine.Objects)
			{
				Button button = o.GetComponent<Button> ();
				if (button != null && o.activeInHierarchy && button.rect.Contains (point))
				{
					found.Add (button);
				}
			}
			return found;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;

		private void Awake ()
		{
			current = this;
		}

		public void RaycastAll (PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			foreach (Button button in Button.At (eventData.position))
			{
				raycastResults.Add (new RaycastResult { gameObject = button.gameObject });
			}
		}
	}

	public class PointerEventData
	{
		public Vector2 position;

		public PointerEventData (EventSystem eventSystem)
		{
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}
}
