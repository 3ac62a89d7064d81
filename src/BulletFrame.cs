using UnityEngine;

public class BulletFrame : MonoBehaviour {

	Bullet _bullet;

	// Use this for initialization
	void Start () {
		_bullet = GameObject.FindGameObjectWithTag("Bullet").GetComponent<Bullet>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void FinishedShowingFrame()
	{
		// Clears the frame flag so FinishedCheckingAnimation can report true after a success.
		_bullet.OnFinishedFrameAnimation ();
	}
}
