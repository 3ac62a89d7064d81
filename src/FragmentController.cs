/*
 * Drives a 2D physics fragment tied to the Bullet object. ResetPosition parks it, kinematic, at an
 * offset from the bullet; SetBreakPosition releases it at a given point with a third of the given
 * velocity; it plays a crack sound when it hits the Character.
 */
using UnityEngine;

public class FragmentController : MonoBehaviour
{
	private GameObject _bullet;

	void Start ()
	{
		this._bullet = GameObject.FindGameObjectWithTag ("Bullet");
	}
	
	void Update ()
	{
	}

	public void SetBreakPosition(Vector3 newPosition, Vector3 newVelocity)
	{
		transform.rotation = this._bullet.transform.rotation;
		transform.position = newPosition;
		GetComponent<Rigidbody2D> ().velocity = newVelocity / 3;

		GetComponent<Rigidbody2D> ().isKinematic = false;
	}

	public void ResetPosition()
	{
		transform.position = this._bullet.transform.position + (Vector3.right * 2) + (Vector3.up * 3);
		GetComponent<Rigidbody2D> ().isKinematic = true;
	}

	public void SetFragmentLength( float newLength)
	{
		// Scale x is the wanted length over the collider's unscaled width; for example, length 3
		// with width 1.5 gives 1.5.
		float scaleFactor = newLength / this.GetComponent<BoxCollider2D> ().size.x;

        transform.localScale = new Vector3( scaleFactor, 0.3f, 1f);
	}

	void OnCollisionEnter2D (Collision2D col)
	{
		if (col.gameObject.tag == "Character") {
            Rennetro.AudioPlayer.Instance.Play("nutcrack.wav");
		}
	}
}
