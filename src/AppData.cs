using UnityEngine;

/// <summary>
/// Holds the round's score, the high score and the stored extra lives. The high score and the extra
/// lives are read from PlayerPrefs when Instance is first used and written back by Save.
/// </summary>
public class AppData
{
	private const string HIGH_SCORE_KEY = "HighScore";
	private const string EXTRA_LIVES_KEY = "ExtraLives";

	private static AppData _instance;

	private int _score;
	private int _highScore;
	private int _extraLives;

	public static AppData Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AppData ();
				_instance._highScore = PlayerPrefs.GetInt (HIGH_SCORE_KEY, 0);
				_instance._extraLives = PlayerPrefs.GetInt (EXTRA_LIVES_KEY, 0);
			}
			return _instance;
		}
	}

	public void DebugLog (string message)
	{
		Debug.Log (message);
	}

	public int GetScore ()
	{
		return _score;
	}

	/// <summary>
	/// A score above the high score raises it.
	/// </summary>
	public void SetScore (int score)
	{
		_score = score;
		if (_score > _highScore)
		{
			_highScore = _score;
		}
	}

	public int GetHighScore ()
	{
		return _highScore;
	}

	public int GetExtraLivesAndClear ()
	{
		int extraLives = _extraLives;
		_extraLives = 0;
		return extraLives;
	}

	public void Save ()
	{
		PlayerPrefs.SetInt (HIGH_SCORE_KEY, _highScore);
		PlayerPrefs.SetInt (EXTRA_LIVES_KEY, _extraLives);
		PlayerPrefs.Save ();
	}
}
