/*
 * Turns the character toward the object tagged Bullet. LookAtBoolet computes a target rotation and
 * sets a flag, and FixedUpdate then eases the current rotation toward that target each step until
 * Reset clears the flag.
 */
using UnityEngine;

public class CharacterMovement : MonoBehaviour
{
	bool _rotatingToBullet;
	Quaternion _targetRotation;
	private GameObject _bullet;
	private Vector3 _currentAngle;

	float _rotationSpeed = 4f;

	void Start()
	{
		this._bullet = GameObject.FindWithTag ("Bullet");
		this._targetRotation = this._bullet.transform.rotation;
		this._currentAngle = transform.eulerAngles;

		LookAtBoolet ();
	}

	public void LookAtBoolet()
	{
		var q = Quaternion.LookRotation(this._bullet.transform.position - transform.position, Vector3.right);
		// Keeping only z and w restricts the turn to the 2D plane, and the extra 90° about forward
		// offsets the facing.
		this._targetRotation = new Quaternion(0, 0, q.z, q.w) * Quaternion.AngleAxis(90, Vector3.forward);
		_rotatingToBullet = true;
	}

	void FixedUpdate()
	{
		if (_rotatingToBullet) {
			// Each step covers only part of the remaining gap, so the turn slows as it nears the
			// target.
			transform.rotation = Quaternion.Lerp (transform.rotation, this._targetRotation, Time.deltaTime * this._rotationSpeed);
		}
	}

	public void Reset()
	{
		transform.rotation = Quaternion.Euler(Vector3.forward);
		_rotatingToBullet = false;
	}

	public void PrepareForShoot()
	{
		LookAtBoolet ();
	}
}
