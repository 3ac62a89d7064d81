/*
 * Tracks the character's explode animation. Explode clears a finished flag and fires the
 * animator's explode trigger, and OnFinishedExplode sets the flag again so that
 * HasFinishedAnimation_Explode can be polled. The flag starts true.
 */
using UnityEngine;

public class CharacterAnimation : MonoBehaviour {

	GameObject _shieldOuter;
	GameObject _shieldInner;

	Animator _animator;
	bool _hasFinishedAnimationExplode=true;

	// Use this for initialization
	void Start () {
		_animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OpenShield()
	{
	}

	public void CloseShield()
	{
	}

	public void Reset()
	{
	}

	public void PrepareForShoot()
	{
	}

	public void Explode()
	{
		_hasFinishedAnimationExplode = false;
		_animator.SetTrigger ("explode");

	}

	public void OnFinishedExplode()
	{
		_hasFinishedAnimationExplode = true;
	}

	public bool HasFinishedAnimation_Explode()
	{
		return _hasFinishedAnimationExplode;
	}
}
