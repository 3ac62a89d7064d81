using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoEater : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
    {
        // Moves on to scIntro at once, without waiting for input or time.
        SceneManager.LoadScene ("scIntro");
	}
	
	// Update is called once per frame
	private void Update ()
    {
	
	}
}
