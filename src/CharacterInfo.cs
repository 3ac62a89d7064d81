/*
 * Tracks the player's score and lives and shows them on screen. The score is mirrored into AppData
 * and written to two score labels, alongside the stored high score; lives are shown through the
 * LivesInfo component. Awake caches the Text, Animator and LivesInfo components, and Start then
 * calls Reset, which zeroes the score and sets the starting lives. IncrementScore and LooseLife
 * change the state and refresh the display straight away.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfo : MonoBehaviour
{
	private int _score;
	private int _lives;
	private int _extraLives;
	public GameObject TxtScore;
	public GameObject TxtScore2;
	public GameObject TxtHighScore2;
	private Text _txtScoreText;
	private Text _txtScore2Text;
	private Text _txtHighScore2Text;
	private Animator _scoreHudAnimator;
	public GameObject LivesInfo;
	public GameObject LivesInfo2;
	private LivesInfo _livesInfo;

	private void Awake ()
	{
		_score = AppData.Instance.GetScore ();
		this._txtScoreText = TxtScore.GetComponent<Text>();
		this._txtScore2Text = TxtScore2.GetComponent<Text>();
		this._txtHighScore2Text = TxtHighScore2.GetComponent<Text>();
		this._scoreHudAnimator = TxtScore.GetComponent<Animator>();

		this._livesInfo = this.LivesInfo.GetComponent<LivesInfo>();
	}
	
	void Start ()
	{
		Reset ();
	}

	void Update()
	{
	}

	public void Reset()
	{
		_score = 0;
		AppData.Instance.SetScore (0);

		this._extraLives = AppData.Instance.GetExtraLivesAndClear ();
		// Lives start at three plus the extra lives held in AppData; for example, 2 stored extras
		// give 5 lives.
		this._lives = 3 + this._extraLives;

		UpdateScoreHud (false);
		this._livesInfo.DisplayLives (this._lives);
	}

	public void IncrementScore(int increment = 1)
	{
		_score += increment; // Add one by default;
		AppData.Instance.SetScore (_score);
		UpdateScoreHud ();
	}

	public void LooseLife()
	{
		this._lives--;
		this._livesInfo.DisplayLives (this._lives);
	}

	public bool IsDead()
	{
		// Dead once lives drop to zero or below; with 3 lives, three LooseLife calls make this
		// true.
		return this._lives < 1;
	}

	public void UpdateExtraLives(int newExtraLives)
	{
		this._extraLives = newExtraLives;
	}

	private void UpdateScoreHud (bool animate = true)
	{
		_txtScoreText.text = _score.ToString ();
		_txtScore2Text.text = _score.ToString ();
		_txtHighScore2Text.text = AppData.Instance.GetHighScore ().ToString();

		// The "start" trigger fires only while layer 0 is in Idle, so a running pulse isn't
		// restarted; Reset passes false to skip it.
		if (animate && _scoreHudAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
			_scoreHudAnimator.SetTrigger ("start");
		}
	}
}
