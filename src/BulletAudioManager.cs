/*
 * Gives each bullet outcome its own one-shot clip, played through the Rennetro.AudioPlayer
 * singleton. Bullet calls one of these methods per check result or collision. PlaySuccess receives
 * the streak count, but its clip name does not depend on it.
 */
using UnityEngine;

public class BulletAudioManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	// AUDIO ---------------

	public void PlayCut() {
		Rennetro.AudioPlayer.Instance.Play ("cutpip2.wav");
	}

	public void PlayExplosion() {
		Rennetro.AudioPlayer.Instance.Play ("explode.wav");
	}

	public void PlayBulletOut() {
		Rennetro.AudioPlayer.Instance.Play ("failure.wav");
	}

	public void PlayBulletIn() {
		Rennetro.AudioPlayer.Instance.Play ("failuresnarf.wav");
	}

	public void PlaySuccess(int successCounter) {
		Rennetro.AudioPlayer.Instance.Play ("successglassding.wav");
	}

	public void PlayExpandShield() {
		Rennetro.AudioPlayer.Instance.Play ("explodeup3.wav");
	}
}
