using UnityEngine;

/// <summary>
/// Has no behavior. Attaching it only adds the component.
/// </summary>
public class BulletAnimation : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
