/*
 * Shows the lives count in the Text components found by tag under TxtLives and TxtLives2. Start
 * must run before DisplayLives, which writes the same number to both.
 */
using UnityEngine;
using UnityEngine.UI;

public class LivesInfo : MonoBehaviour {

    private Text _txtLives;
    private Text _txtLives2;
    private Text _txtLives3;

	// Use this for initialization
	private void Start () {
        _txtLives = GameObject.FindWithTag ("TxtLives").GetComponentInChildren<Text>();
        _txtLives2 = GameObject.FindWithTag ("TxtLives2").GetComponentInChildren<Text>();
	}
	
	// Update is called once per frame
	private void Update () {
	
	}

    public void DisplayLives(int newLives)
    {
        _txtLives.text = newLives.ToString ();
        _txtLives2.text = newLives.ToString ();
    }
}
