using UnityEngine;

public class BulletFire : MonoBehaviour {

	Animator _animator;

	// Use this for initialization
	void Start () {
		_animator = GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void StartFire()
	{

	}

	public void AnimateTurnOffFire()
	{
		_animator.SetTrigger ("TurnOff");
	}

	public void TurnOffFire()
	{
		// Deactivates the whole object, so its animator stops until reactivated.
		this.gameObject.SetActive (false);
	}
}
