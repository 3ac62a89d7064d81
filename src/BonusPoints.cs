using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "+N" label that appears by the ball after a success.
/// </summary>
public class BonusPoints : MonoBehaviour
{
	private Text _text;
	private Animator _animator;

	private void Awake ()
	{
		_text = GetComponentInChildren<Text> ();
		_animator = GetComponent<Animator> ();
	}

	public void SetText (string text)
	{
		_text.text = text;
	}

	public void StartAnimation ()
	{
		_animator.SetTrigger ("start");
	}
}
