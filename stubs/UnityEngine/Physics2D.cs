// Stand-in for the Unity engine's 2D physics: bodies that move by their velocity, box and circle
// colliders scaled and turned with their transform, and the enter messages of two overlapping
// colliders. There is no gravity and no collision response.
using System;
using N = System.Numerics;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;
	}

	public class Collision2D
	{
		public Collider2D collider;

		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public abstract class Collider2D : Component
	{
		public bool isTrigger;

		internal N.Vector2 Center { get { return new N.Vector2 (transform.position.x, transform.position.y); } }

		/// <summary>
		/// How far a point lies outside the collider, 0 inside.
		/// </summary>
		internal abstract float DistanceTo (N.Vector2 point);

		internal static bool Overlap (Collider2D a, Collider2D b)
		{
			CircleCollider2D circle = a as CircleCollider2D ?? b as CircleCollider2D;
			if (circle != null)
			{
				Collider2D other = circle == a ? b : a;
				return other.DistanceTo (circle.Center) <= circle.WorldRadius;
			}
			BoxCollider2D boxA = (BoxCollider2D)a;
			BoxCollider2D boxB = (BoxCollider2D)b;
			// Two boxes overlap unless one of their four edge directions separates them.
			foreach (N.Vector2 axis in new N.Vector2[] { boxA.Axis (0), boxA.Axis (1), boxB.Axis (0), boxB.Axis (1) })
			{
				float gap = Math.Abs (N.Vector2.Dot (boxB.Center - boxA.Center, axis));
				if (gap > boxA.Reach (axis) + boxB.Reach (axis))
				{
					return false;
				}
			}
			return true;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2 (1, 1);

		internal N.Vector2 Axis (int index)
		{
			Vector3 axis = transform.rotation * (index == 0 ? Vector3.right : Vector3.up);
			return N.Vector2.Normalize (new N.Vector2 (axis.x, axis.y));
		}

		internal N.Vector2 HalfSize
		{
			get { return new N.Vector2 (size.x * Math.Abs (transform.localScale.x), size.y * Math.Abs (transform.localScale.y)) / 2; }
		}

		/// <summary>
		/// Half the box's extent along a direction.
		/// </summary>
		internal float Reach (N.Vector2 axis)
		{
			return HalfSize.X * Math.Abs (N.Vector2.Dot (Axis (0), axis)) + HalfSize.Y * Math.Abs (N.Vector2.Dot (Axis (1), axis));
		}

		internal override float DistanceTo (N.Vector2 point)
		{
			N.Vector2 offset = point - Center;
			N.Vector2 outside = N.Vector2.Max (N.Vector2.Zero, new N.Vector2 (Math.Abs (N.Vector2.Dot (offset, Axis (0))), Math.Abs (N.Vector2.Dot (offset, Axis (1)))) - HalfSize);
			return outside.Length ();
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get { return radius * Math.Max (Math.Abs (transform.localScale.x), Math.Abs (transform.localScale.y)); }
		}

		internal override float DistanceTo (N.Vector2 point)
		{
			return Math.Max (N.Vector2.Distance (point, Center) - WorldRadius, 0);
		}
	}
}
