using UnityEngine;

/// <summary>
/// Start and Update are empty; this class has no behaviour of its own.
/// </summary>
public class ShieldController : MonoBehaviour
{

	// Use this for initialization
	private void Start ()
    {
	
	}
	
	// Update is called once per frame
	private void Update ()
    {
	
	}
}
