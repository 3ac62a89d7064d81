using UnityEngine;
using UnityEngine.SceneManagement;

public class Intro : MonoBehaviour
{

	// Use this for initialization
	private void Start ()
    {
	
	}
	
	// Update is called once per frame
	private void Update ()
    {
	
	}

    public void NextScene()
    {
        // Loads by name; scGame must be listed in the build settings.
        SceneManager.LoadScene ("scGame");
    }
}
