/*
 * Runs the game as a chain of coroutine states. Each State_ method writes its own value into
 * _currentState, does its entry work, and then does one of two things: it starts the next state
 * coroutine at once, or it polls every frame with yield return null until the bullet, the
 * character controller, a touch or a callback lets it start its successor and end. A round goes
 * PreparingToShoot, BulletRunning, then CheckingBullet on a tap or LoosingLife on a hit. A lost
 * life leads through LostLife to ContinueLife, or to BeforeGameOver and then GameOver.
 * RestartGame, OnBtnRestart and OnBtnGGS call StopAllCoroutines before starting a new chain, so
 * the old chain cannot keep running beside it. Ad and Google Play callbacks only set flags that
 * the Interstitial and GoogleGameServices states poll, and FixedUpdate handles the double-press
 * Escape exit on its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Values of _currentState. Each state loop runs only while the field still holds its own
    /// value.
    /// </summary>
    public enum FsmState
    {
        Idle,
        NewGame,
        PreparingGame,
        PreparingToShoot,
        BulletRunning,
        CheckingBullet,
        BulletSuccess,
        BulletOk,
        BulletPassedShield,
        BulletOnCharacter,
        BulletBeforeOuterShield,
        BulletOnShield,
        LoosingLife,
        LostLife,
        ContinueLife,
        BeforeGameOver,
        GameOver,
        Interstitial,
        GoogleGameServices
    }

    private Animator _animBulletFrame = null;
    private Bullet _bullet = null;
    private bool _intensionFire = false;

    private CanvasGroup _gameOverCanvasGroup = null;
    private CanvasGroup _continueLifeCanvasGroup = null;
    private CanvasGroup _newGameCanvasGroup = null;
    private CanvasGroup _uiButtonsCanvasGroup = null;
    private GameCharacterController _gameCharacterController = null;

    /// <summary>
    /// Instantiated by State_CheckingBullet beside the bullet to show a bonus; _bonysPoints holds
    /// the latest instance and _tmpBonus the points it shows.
    /// </summary>
    public GameObject PrefabBonusPoints = null;
    private GameObject _bonysPoints = null;
    private int _tmpBonus = 0;

    /// <summary>
    /// Shared by all state coroutines and by FireBullet. Writing another value, either directly or
    /// by starting another state, ends a running state loop at its next check.
    /// </summary>
    private FsmState _currentState = FsmState.Idle;

    /// <summary>
    /// Scene object whose GoogleAdsInterstitial component Start resolves into
    /// _googleAdsInterstitial; it must be assigned in the inspector before Start runs.
    /// </summary>
    public GameObject GoogleAdsInterstitial = null;
    private GoogleAdsInterstitial _googleAdsInterstitial = null;

    /// <summary>
    /// Counts new Escape presses in the current window. A count of 1 shows the toast, and reaching
    /// 2 before ResetExitKeyCounter clears it quits.
    /// </summary>
    private short _exitKeyCounter = 0;
    private float _exitKeyToastDuration;
    /// <summary>
    /// Stays true for 0.4 s after the first Escape, so a second press counts only after that.
    /// </summary>
    private bool _exitDelayFlag = false;
    /// <summary>
    /// Escape at the last fixed step. Input.GetKey reports true on every fixed step while the key is
    /// held, so a press counts only where the key was up before, and one long press counts once.
    /// </summary>
    private bool _exitKeyWasDown = false;
    private float _GeneralToastDuration;

    /// <summary>
    /// The name is what ShowLeaderBoard opens, while the id is what OnLeaderBoardsLoaded looks up
    /// and submits the high score to.
    /// </summary>
    private const string LEADERBOARD_NAME = "leaderboard_best_scores";
    private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
    private bool _WaitingForGGS = false;

    private bool _bulletOnOuterShield;
    private bool _finishedAnimation_characterKill;
    private EventManager.OnEvent OnEvent;

    /// <summary>
    /// Resolves the bullet, the character controller and four canvas groups by tag. Awake runs
    /// before any Start, so Start and the states can use them. A missing tag makes FindWithTag
    /// return null, and the chained GetComponent then throws.
    /// </summary>
    private void Awake()
    {
        // Touches also report as mouse input; IsPointerOverUIObject reads Input.mousePosition for
        // the raycast.
        Input.simulateMouseWithTouches = true;

        _bullet = GameObject.FindWithTag ("Bullet").GetComponent<Bullet> ();
        _gameCharacterController = GameObject.FindWithTag ("Character").GetComponent<GameCharacterController> ();

        _gameOverCanvasGroup = GameObject.FindWithTag ("GameOverCanvasGroup").GetComponent<CanvasGroup>();
        _continueLifeCanvasGroup = GameObject.FindWithTag ("ContinueLifeCanvasGroup").GetComponent<CanvasGroup>();
        _newGameCanvasGroup = GameObject.FindWithTag ("NewGameCanvasGroup").GetComponent<CanvasGroup>();
        _uiButtonsCanvasGroup = GameObject.FindWithTag ("UIButtonsCanvasGroup").GetComponent<CanvasGroup>();
    }

	// Use this for initialization
	private void Start ()
    {
        _currentState = FsmState.Idle;

        _googleAdsInterstitial = GoogleAdsInterstitial.GetComponent<GoogleAdsInterstitial> ();

        // All three ad outcomes (closed, failed to load, left the application) go to the same
        // handler, so State_Interstitial stops waiting whichever one happens.
        AndroidAdMob.Client.OnInterstitialClosed += OnInterstitialClosed;
        AndroidAdMob.Client.OnInterstitialFailedLoading += OnInterstitialClosed;
        AndroidAdMob.Client.OnInterstitialLeftApplication += OnInterstitialClosed;

        //Google Game Services
        GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;

        _exitKeyCounter = 0;
        // Seconds, cast to int when passed to the toast. _exitKeyToastDuration is also the window
        // in which a second Escape quits.
        _exitKeyToastDuration = 2;
        _GeneralToastDuration = 2;

        // Each panel starts both deactivated and fully transparent; the states show a panel by
        // setting both again.
        _newGameCanvasGroup.gameObject.SetActive (false);
        _newGameCanvasGroup.alpha = 0;

        _uiButtonsCanvasGroup.gameObject.SetActive (false);
        _uiButtonsCanvasGroup.alpha = 0;

        _continueLifeCanvasGroup.gameObject.SetActive (false);
        _continueLifeCanvasGroup.alpha = 0;

        _gameOverCanvasGroup.gameObject.SetActive (false);
        _gameOverCanvasGroup.alpha = 0;

        // State_Idle passes straight on to State_NewGame, so the game opens on the new-game panel.
        StartCoroutine (State_Idle ());
	}

    /// <summary>
    /// Example of the double-press exit: presses at 0 s and 1 s quit; a press at 0.2 s is ignored
    /// by the 0.4 s lockout; presses at 0 s and 2.5 s each count as a first press, because the
    /// counter was cleared at 2 s.
    /// </summary>
    void FixedUpdate ()
    {
        bool exitKeyDown = Input.GetKey (KeyCode.Escape);
        if (exitKeyDown && !_exitKeyWasDown && !_exitDelayFlag)
        {
            _exitKeyCounter++;
            if (_exitKeyCounter == 1)
            {
                SA_Singleton<AndroidNotificationManager>.Instance.ShowToastNotification("Press \"exit\" again to quit the game...", (int)_exitKeyToastDuration);
                StartCoroutine (ResetExitKeyCounter (_exitKeyToastDuration));
                StartCoroutine (ResetExitDelayFlag ());
                

                // Setting the flag after StartCoroutine is fine: ResetExitDelayFlag runs only as
                // far as its WaitForSeconds before returning, so it cannot clear the flag before
                // this line.
                _exitDelayFlag = true;
                //quit? NO. Just show a notification for 2 seconds
            }
            else if (_exitKeyCounter > 1)
            {
                Application.Quit();
            }
        }
        // Stored for edge detection, so that holding the key across many fixed steps counts as one
        // press.
        _exitKeyWasDown = exitKeyDown;
    }

    public IEnumerator ResetExitDelayFlag()
    {
        yield return new WaitForSeconds (0.4f);
        _exitDelayFlag = false;

    }

    /// <summary>
    /// Once waitTime seconds have passed, the next Escape counts as a first press again.
    /// </summary>
    public IEnumerator ResetExitKeyCounter(float waitTime)
    {
        yield return new WaitForSeconds (waitTime);
        _exitKeyCounter = 0;
    }

	// Update is called once per frame
	private void Update ()
    {
	
	}

    /// <summary>
    /// Called by State_PreparingGame. It resets the controller and then its character info, which
    /// together make up a fresh game.
    /// </summary>
    public void ResetGame()
    {
        _gameCharacterController.Reset ();
        _gameCharacterController.ResetCharacterInfo ();
    }
    /// <summary>
    /// StartCoroutine runs State_PreparingGame up to its first yield before returning. The reset
    /// and the hand-off through PreparingToShoot to BulletRunning therefore happen before the lines
    /// below.
    /// </summary>
    public void RestartGame()
    {
        StopAllCoroutines();
        // The exit-key resets were stopped too: the Back key starts again from a first press.
        _exitKeyCounter = 0;
        _exitDelayFlag = false;
        StartCoroutine(State_PreparingGame());
        _gameOverCanvasGroup.alpha = 0;
        FireBullet();
    }

    /// <summary>
    /// Sets _currentState without starting a state coroutine; a State_BulletRunning loop that is
    /// already running keeps polling because the value still matches.
    /// </summary>
    public void FireBullet()
    {
        _bullet.PrepareForShoot ();
        _gameCharacterController.PrepareForShoot ();
        _bullet.Fire ();
        _currentState = FsmState.BulletRunning;
    }

    public void SetDefaultShieldWidth(float newWidth)
    {
        // InitShield follows so that the new default takes effect now; the log reads the resulting
        // width back from the controller.
        _gameCharacterController.SetDefaultShieldWidth (newWidth);
        _gameCharacterController.InitShield ();
        AppData.Instance.DebugLog ("New Shield width = " + _gameCharacterController.GetShieldWidth ());
    }

    public void SetDefaultBulletSpeed(float newSpeed)
    {
        _bullet.SetDefaultBulletSpeed (newSpeed);
    }

    public void QuitGame()
    {
        Application.Quit ();
    }

    /// Returns 'true' if we touched or hovering on Unity UI element.
    bool IsPointerOverUIObject()
    {
        // The ray cast appears to require only eventData.position.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        // Despite its name, the method returns true only when an object hit by the raycast is
        // tagged BtnRate or BtnGGS. Any other UI under the pointer gives false, so State_GameOver
        // treats a tap there as a restart tap.
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        if (results.Count > 0)
        {
            foreach (RaycastResult r in results)
            {
                if (r.gameObject.tag == "BtnRate" || r.gameObject.tag == "BtnGGS")
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the state and hands over to PreparingToShoot in the same frame; the while body runs
    /// once and ends with yield break.
    /// </summary>
    public IEnumerator State_BulletOk()
    {
        _currentState = FsmState.BulletOk;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        while (_currentState == FsmState.BulletOk)
        {
            StartCoroutine(State_PreparingToShoot());
            yield break;
        }
    }

    /// <summary>
    /// Same immediate hand-off to PreparingToShoot as State_BulletOk.
    /// </summary>
    public IEnumerator State_BulletSuccess()
    {
        _currentState = FsmState.BulletSuccess;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        while (_currentState == FsmState.BulletSuccess)
        {
            StartCoroutine(State_PreparingToShoot());
            yield break;
        }
    }

    /// <summary>
    /// CheckSuccess evaluates the bullet at the moment of the tap. The loop then waits each frame
    /// until both the bullet's check animation and the shield animation have finished before
    /// reading the result. Results are tested in the order success, ok, in, out, and the first true
    /// one decides.
    /// </summary>
    public IEnumerator State_CheckingBullet()
    {
        _currentState = FsmState.CheckingBullet;
        AppData.Instance.DebugLog ("STATE: " + _currentState);
        _bullet.CheckSuccess ();

        while (_currentState == FsmState.CheckingBullet)
        {
            if (_bullet.FinishedCheckingAnimation () && !_gameCharacterController.IsAnimatingShields ())
            {
                AppData.Instance.DebugLog ("FINISHED ANIMATIONS, SWITCHING TO A STATE");
                
                if (_bullet.IsBulletSuccess ())
                {
                    // The bonus is five points per success counted by the bullet; for example, a
                    // counter of 3 adds 15 to the score and spawns a "+15" label 0.3 units to the
                    // right of the bullet.
                    _tmpBonus = (_bullet.GetSuccessCounter () * 5);
                    _gameCharacterController.GetComponent<CharacterInfo> ().IncrementScore (_tmpBonus);

                    _bonysPoints = Instantiate (PrefabBonusPoints, _bullet.transform.position + Vector3.right * 0.3f, Quaternion.identity) as GameObject;
                    // The as-cast yields null if Instantiate returns something other than a
                    // GameObject, and this check guards the component calls.
                    if (_bonysPoints != null)
                    {
                        _bonysPoints.GetComponent<BonusPoints> ().SetText ("+" + _tmpBonus);
                        _bonysPoints.GetComponent<BonusPoints> ().StartAnimation();
                    }

                    StartCoroutine (State_PreparingToShoot());
                    yield break;
                }
                else if (_bullet.IsBulletOk ())
                {
                    AppData.Instance.DebugLog ("BULLET OK!");
                    AppData.Instance.DebugLog ("New Shield Width: " + _gameCharacterController.GetShieldWidth());
                    // A plain ok hit is worth one point, against five per success for a success.
                    _gameCharacterController.GetComponent<CharacterInfo>().IncrementScore(1);

                    StartCoroutine (State_PreparingToShoot());
                    yield break;
                }
                else if (_bullet.IsBulletIn ())
                {
                    AppData.Instance.DebugLog ("BULLET IN!");

                    // The bullet got inside the shield; State_BulletPassedShield fires it again
                    // and waits for it to reach the character.
                    StartCoroutine (State_BulletPassedShield());
                    yield break;
                }
                else if (_bullet.IsBulletOut ())
                {
                    AppData.Instance.DebugLog ("BULLET OUT!");

                    // A miss outside the shield costs a life at once.
                    StartCoroutine (State_LoosingLife());
                    yield break;
                }
                else
                {
                    AppData.Instance.DebugLog ("No Bullet Result. Don't know what to do");
                    yield break;
                }
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Shows the game-over and button panels and saves AppData. It then waits for a single-finger
    /// tap that begins this frame and is not on a BtnRate or BtnGGS object. That tap hides the
    /// panels, resets the character, waits 0.2 s and starts PreparingGame. State_PreparingGame
    /// hides the game-over panel itself.
    /// </summary>
    public IEnumerator State_GameOver()
    {
        _currentState = FsmState.GameOver;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        _gameOverCanvasGroup.gameObject.SetActive (true);
        _gameOverCanvasGroup.alpha = 1;

        _uiButtonsCanvasGroup.gameObject.SetActive (true);
        _uiButtonsCanvasGroup.alpha = 1;

        AppData.Instance.DebugLog ("*** GAME OVER! ***");

        AppData.Instance.Save ();

        while (_currentState == FsmState.GameOver)
        {
            // Exactly one touch is required, so multi-finger touches never restart.
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (IsPointerOverUIObject() != true)
                    {
                        _newGameCanvasGroup.alpha = 0;
                        _newGameCanvasGroup.gameObject.SetActive(false);

                        _uiButtonsCanvasGroup.alpha = 0;
                        _uiButtonsCanvasGroup.gameObject.SetActive (false);

                        _gameCharacterController.Reset();  
                        
                        yield return new WaitForSeconds(0.2f);
                        StartCoroutine(State_PreparingGame());
                        yield break;
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Counts the finished game, then asks the ad wrapper what to do. CanLoad is tested first, so
    /// when both CanLoad and CanShow hold, the ad is only loaded and GameOver starts in the same
    /// frame. Only a CanShow without CanLoad routes through State_Interstitial.
    /// </summary>
    public IEnumerator State_BeforeGameOver()
    {
        //preload Google Ads Interstitial
        //show Interstitial if check gameCounter

        _currentState = FsmState.BeforeGameOver;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        _googleAdsInterstitial.IncreaseGameCounter ();

        if (_googleAdsInterstitial.CanLoad())
        {
            AppData.Instance.DebugLog ("Calling LoadInterstitial! ");
            _googleAdsInterstitial.LoadInterstitial ();
            StartCoroutine (State_GameOver());
            yield break;
        }
        else if(_googleAdsInterstitial.CanShow())
        {
            // State_Interstitial goes on to GameOver once the ad has closed.
            StartCoroutine (State_Interstitial());
            yield break;
        }

        StartCoroutine (State_GameOver());
        yield break;        
    }

    /// <summary>
    /// Shows the continue panel and, on a single new touch, resumes at PreparingToShoot rather than
    /// PreparingGame. ResetGame, and with it ResetCharacterInfo, is skipped, so the game carries
    /// on. Unlike GameOver, this state does not check for UI buttons under the tap.
    /// </summary>
    public IEnumerator State_ContinueLife()
    {
        _currentState = FsmState.ContinueLife;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        _continueLifeCanvasGroup.gameObject.SetActive (true);
        _continueLifeCanvasGroup.alpha = 1;
        
        
        while (_currentState == FsmState.ContinueLife)
        {

            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    _continueLifeCanvasGroup.alpha = 0;
                    _continueLifeCanvasGroup.gameObject.SetActive(false);

                    _gameCharacterController.Reset();
                    
                    
                    yield return new WaitForSeconds(0.2f);
                    StartCoroutine(State_PreparingToShoot());
                    yield break;
                }
            }           
            yield return null;
        }       
    }

    /// <summary>
    /// The entry screen: a single new touch hides the panel, resets the character and, after 0.2 s,
    /// starts PreparingGame.
    /// </summary>
    public IEnumerator State_NewGame()
    {
        _currentState = FsmState.NewGame;
        AppData.Instance.DebugLog ("STATE: " + _currentState);
        
        _newGameCanvasGroup.gameObject.SetActive (true);
        _newGameCanvasGroup.alpha = 1;

        while (_currentState == FsmState.NewGame)
        {
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    _newGameCanvasGroup.alpha = 0;
                    _newGameCanvasGroup.gameObject.SetActive (false);

                    _gameCharacterController.Reset ();
                    
                    
                    yield return new WaitForSeconds(0.2f);
                    StartCoroutine (State_PreparingGame());
                    yield break;
                }
            }
            yield return null;
        }
    }
    
    public IEnumerator State_LostLife()
    {
        _currentState = FsmState.LostLife;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        // The character's IsDead decides whether the game ends, through the ad step, or continues.
        if (_gameCharacterController.GetComponent<CharacterInfo> ().IsDead ())
        {
            StartCoroutine(State_BeforeGameOver());
        }
        else
        {
            StartCoroutine(State_ContinueLife());
        }
        yield break;
    }

    /// <summary>
    /// Takes a life, starts the explosion, then polls each frame until the controller reports the
    /// explosion finished before letting LostLife decide what follows.
    /// </summary>
    public IEnumerator State_LoosingLife()
    {
        _currentState = FsmState.LoosingLife;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        _gameCharacterController.GetComponent<CharacterInfo> ().LooseLife ();
        _gameCharacterController.GetComponent<CharacterAnimation> ().Explode();

        while (_currentState == FsmState.LoosingLife)
        {
            if (_gameCharacterController.HasFinishedAnimation_Explode() == true)
            {
                StartCoroutine(State_LostLife());
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Fires the bullet again from inside the shield. This loop has no tap check, so the only state
    /// it starts is LoosingLife.
    /// </summary>
    public IEnumerator State_BulletPassedShield()
    {
        _currentState = FsmState.BulletPassedShield;
        AppData.Instance.DebugLog ("STATE: " + _currentState);
        _bullet.Fire ();

        while (_currentState == FsmState.BulletPassedShield)
        {
            if (_bullet.IsBulletOnCharacter ())
            {
                StartCoroutine(State_LoosingLife());
                yield break;
            }
            
            yield return null;
        }
    }


    /// <summary>
    /// Each frame, a new single-finger tap opens the shield and goes to CheckingBullet; otherwise a
    /// bullet reaching the character goes to LoosingLife. The tap is tested first, so it wins when
    /// both happen in the same frame.
    /// </summary>
    public IEnumerator State_BulletRunning()
    {
        _currentState = FsmState.BulletRunning;
        AppData.Instance.DebugLog ("STATE: " + _currentState);
        _bullet.Fire ();

        while (_currentState == FsmState.BulletRunning)
        {
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    _gameCharacterController.OpenShield();
                    StartCoroutine(State_CheckingBullet());
                    yield break;
                }
            }

            if (_bullet.IsBulletOnCharacter ())
            {
                StartCoroutine(State_LoosingLife());
                yield break;
            }
            
            yield return null;
        }
    }

    public IEnumerator State_PreparingToShoot()
    {
        _currentState = FsmState.PreparingToShoot;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        _bullet.PrepareForShoot ();

        // Picks an expandShields bullet when LastBulletTypeHistoryCount holds more than 4 for that
        // type and the shield is narrower than two thirds of its initial width. For example, an
        // initial width of 3 gives a threshold of 2, so width 1.8 with a count of 5 qualifies and
        // width 2.1 does not.
        if ((_bullet.LastBulletTypeHistoryCount [Bullet.BulletType.expandShields] > 4) && (_gameCharacterController.GetShieldWidth() < (_gameCharacterController.GetInitialWidth() * 2 / 3)))
        {
            _bullet.SetBulletType (Bullet.BulletType.expandShields);
        }
        else
        {
            _bullet.SetBulletType (Bullet.BulletType.normal);
        }

        // The controller is prepared after the bullet type is set; the hand-off to BulletRunning
        // follows in the same frame.
        _gameCharacterController.PrepareForShoot ();

        while (_currentState == FsmState.PreparingToShoot)
        {
            StartCoroutine(State_BulletRunning());
            yield break;
        }
    }

    /// <summary>
    /// Hides the game-over, continue and new-game panels, resets the game through ResetGame, and
    /// starts the first shot in the same frame.
    /// </summary>
    public IEnumerator State_PreparingGame()
    {
        _currentState = FsmState.PreparingGame;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        _gameOverCanvasGroup.alpha = 0;
        _gameOverCanvasGroup.gameObject.SetActive (false);

        _continueLifeCanvasGroup.gameObject.SetActive (false);
        _newGameCanvasGroup.gameObject.SetActive (false);

        ResetGame ();
        
        
        while (_currentState == FsmState.PreparingGame)
        {
            StartCoroutine(State_PreparingToShoot());
            yield break;
        }
    }

    public IEnumerator State_Idle()
    {
        _currentState = FsmState.Idle;
        AppData.Instance.DebugLog ("STATE: " + _currentState);
        StartCoroutine (State_NewGame());
        yield break;
    }

    /// <summary>
    /// Starts true. State_Interstitial clears it before showing the ad, and OnInterstitialClosed
    /// sets it again on any of the three registered ad events.
    /// </summary>
    private bool _finishedInterstition = true;
    public IEnumerator State_Interstitial()
    {
        _currentState = FsmState.Interstitial;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        // Cleared before ShowInterstitial, so a callback raised during that call still ends the
        // wait.
        _finishedInterstition = false;
        _googleAdsInterstitial.ShowInterstitial ();

        while (_currentState == FsmState.Interstitial)
        {
            AppData.Instance.DebugLog ("waiting for finishing interstition! ");
            if (_finishedInterstition)
            {
                StartCoroutine(State_GameOver());
                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// When already connected, this goes straight to LoadLeaderBoards. Otherwise it subscribes to
    /// the connection result and then connects. Once the callbacks clear _WaitingForGGS, the state
    /// returns to GameOver.
    /// </summary>
    public IEnumerator State_GoogleGameServices()
    {
        _currentState = FsmState.GoogleGameServices;
        AppData.Instance.DebugLog ("STATE: " + _currentState);

        // Chain: connect, load leaderboards, submit, then show. OnScoreSubmited, a failed
        // connection, a failed load or a missing leaderboard clears this flag.
        _WaitingForGGS = true;

        if (SA_Singleton<GooglePlayConnection>.Instance.IsConnected)
        {
            AppData.Instance.DebugLog ("Is already connected, loading the leaderboards");
            SA_Singleton<AndroidNotificationManager>.Instance.ShowToastNotification("Please wait... Opening Google Game Services", (int)_GeneralToastDuration);
            SA_Singleton<GooglePlayManager>.Instance.LoadLeaderBoards();
        }
        else
        {
            
            SA_Singleton<AndroidNotificationManager>.Instance.ShowToastNotification("Please wait... Connecting to Google Game Services", (int)_GeneralToastDuration);
            // Subscribed before Connect, so a result delivered during the call is still received.
            GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
            SA_Singleton<GooglePlayConnection>.Instance.Connect();
        }

        while (_currentState == FsmState.GoogleGameServices)
        {
            if (!_WaitingForGGS)
            {
                StartCoroutine(State_GameOver());
                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Restarts through PreparingGame only; unlike RestartGame, it does not call FireBullet itself.
    /// </summary>
    public void OnBtnRestart()
    {
        StopAllCoroutines ();
        // The exit-key resets were stopped too: the Back key starts again from a first press.
        _exitKeyCounter = 0;
        _exitDelayFlag = false;
        StartCoroutine (State_PreparingGame ());
    }

    public void OnInterstitialClosed()
    {
        _finishedInterstition = true;
    }

    /// <summary>
    /// Opens the store page through a market: URI when the network is reachable; otherwise it shows
    /// a toast and returns.
    /// </summary>
    public void OnBtnRate()
    {
        if (!HasNetworkAccess())
        {
            SA_Singleton<AndroidNotificationManager>.Instance.ShowToastNotification("Please connect to the internet", (int)_GeneralToastDuration);
            return;
        }
        
        
        Application.OpenURL("market://details?id=com.elvero.shootme");
    }
    public void OnBtnGGS()
    {
        // The network check comes before StopAllCoroutines, so with no network the current state
        // keeps running.
        if (!HasNetworkAccess())
        {
            SA_Singleton<AndroidNotificationManager>.Instance.ShowToastNotification("Please connect to the internet", (int)_GeneralToastDuration);
            return;
        }

        
        StopAllCoroutines ();
        // The exit-key resets were stopped too: the Back key starts again from a first press.
        _exitKeyCounter = 0;
        _exitDelayFlag = false;
        StartCoroutine (State_GoogleGameServices ());        
        
    }

    /// <summary>
    /// Any reachability other than NotReachable counts as access; this reports a network type, not
    /// a working connection.
    /// </summary>
    private bool HasNetworkAccess()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        return true;
    }

    private void ActionConnectionResultReceived(GooglePlayConnectionResult result) 
    {
        // Unsubscribes before acting, so each Connect started by State_GoogleGameServices is
        // handled once and repeated visits do not stack the handler.
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        
        if(result.IsSuccess) 
        {
            AppData.Instance.DebugLog ("Connected! Trying to load the leaderboards");
            // On success the chain continues in OnLeaderBoardsLoaded, which Start subscribed for
            // the object's lifetime.
            SA_Singleton<GooglePlayManager>.Instance.LoadLeaderBoards();
        } 
        else 
        {
            AppData.Instance.DebugLog ("Connection failed with code: " + result.code.ToString());
            _WaitingForGGS = false;            
        }
    }

    /// <summary>
    /// Unsubscribes itself and clears _WaitingForGGS, which sends State_GoogleGameServices back to
    /// GameOver. The leaderboard is shown whether or not the submit succeeded; only the status text
    /// differs.
    /// </summary>
    private void OnScoreSubmited(GP_LeaderboardResult result) 
    {
        GooglePlayManager.ActionScoreSubmited -= OnScoreSubmited;
        _WaitingForGGS = false;

        if(result.isSuccess) 
        {
            AppData.Instance.DebugLog ("Score Submited successfully!");
            SA_StatusBar.text = "Score Submited:  " + result.Message +     " LeaderboardId: " + result.Leaderboard.Id +  " LongScore: " + result.Leaderboard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore;
            AppData.Instance.DebugLog ("Trying to show the leaderboard");
            SA_Singleton<GooglePlayManager>.Instance.ShowLeaderBoard(LEADERBOARD_NAME);
        } 
        else 
        {
            AppData.Instance.DebugLog ("Score Submit Fail: " +  " (" + result.Leaderboard.Id + ") : " + result.Message);
            SA_StatusBar.text = "Score Submit Fail:  " + result.Message;
            SA_Singleton<GooglePlayManager>.Instance.ShowLeaderBoard(LEADERBOARD_NAME);
        }

        AppData.Instance.DebugLog ("_WaitingForGGS = " + _WaitingForGGS);
    }

    /// <summary>
    /// Runs on every leaderboard load, since Start subscribes it once. If the leaderboard id is
    /// found, it subscribes OnScoreSubmited before submitting the saved high score; any failure
    /// clears _WaitingForGGS instead.
    /// </summary>
    private void OnLeaderBoardsLoaded(GooglePlayResult result) 
    {
        if(result.IsSucceeded) 
        {
            if(SA_Singleton<GooglePlayManager>.Instance.GetLeaderBoard(LEADERBOARD_ID) != null)
            {
                AppData.Instance.DebugLog ("LeaderBoard Found!, trying to submit score");
                GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;


                SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById(LEADERBOARD_ID, AppData.Instance.GetHighScore());
            } 
            else
            {
                AppData.Instance.DebugLog ("Leader boards loaded, " + LEADERBOARD_ID + " not found in leader boards list");
                _WaitingForGGS = false;
            }
        }
        else 
        {
            AndroidMessage.Create("Leader-Boards Loaded error: ", result.Message);
            AppData.Instance.DebugLog ("Leader-Boards Loaded error: " + result.Message);
            _WaitingForGGS = false;
        }
    }
}
