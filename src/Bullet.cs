/*
 * Runs one projectile that starts above the character, moves toward it, and is then measured
 * against the character's two shield rings. Reset or PrepareForShoot places it at a random x on a
 * fixed height, sets its length and aims it. Fire switches the state so that Update moves it each
 * frame. CheckSuccess stops it and sets one of four outcome flags, which callers poll through the
 * getters and FinishedCheckingAnimation. A success also starts the frame animation, and
 * BulletFrame reports its end through OnFinishedFrameAnimation. Lengths are stored as collider
 * width times local x scale, so SetBulletLength and GetBulletLength undo each other.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bullet : MonoBehaviour {

	public GameObject Character;
	public GameObject GameController;

	/// <summary>
	/// Sets which sprite SetBulletType shows. For expandShields it also picks the shield-widening
	/// branch in CheckSuccess; the other types get the default success sound.
	/// </summary>
	public enum BulletType { 
		normal,
		expandShields,
		doubleBonus
	};

	/// <summary>
	/// Update moves the bullet only in Running. Fire enters Running, CheckSuccess switches to
	/// Checking, and a trigger hit on the character returns to Idle.
	/// </summary>
	enum States{ 	Idle,
					Running,
					Checking,
					FinishedCheckingAnimation,
		EndingGame, GameOver
	};


	Animator _animBulletFrame;

	GameObject _spriteBulletNormal;
	GameObject _spriteBulletExpandShield;

	GameManager _gameController;
	FragmentController _fragmentController;

	/// <summary>
	/// Speed in units per second for Update's MoveTowards, also given to the cut-off fragment;
	/// SetDefaultBulletSpeed changes it.
	/// </summary>
	float _bulletFireSpeed = 5;

	float _startingX;
	/// <summary>
	/// Every shot starts at this height, with x drawn between -10 and 10.
	/// </summary>
	float _startingY = 6;

	float _lengthToRemove;

	/// <summary>
	/// Tolerance for a success: the tip must be within 0.1 of the inner shield radius.
	/// </summary>
	float _minimumLengthToRemove = 0.1f;

	float _newBulletlength;

	/// <summary>
	/// Shortest length a cut can leave. A cut that would go below this keeps 0.1 and removes only
	/// the rest.
	/// </summary>
	float _minimumBulletLength = 0.1f;

	/// <summary>
	/// Velocity saved just before CheckSuccess zeroes it, then passed to the fragment's break
	/// position.
	/// </summary>
	Vector2 _oldVelocity;

	Transform _tipTransform;
	Transform _backTransform;

	bool _isBulletOnCharacter = false;

	bool _isAnimatingFrame = false;
	bool _isAnimatingResize;
	bool _isAnimatingExplosion;

	/// <summary>
	/// Checks since the last success: CheckSuccess increments it on every call and a success zeroes
	/// it.
	/// </summary>
	int _lastSuccessHistory = 0;

	/// <summary>
	/// For each type, how many SetBulletType calls have passed since that type was last chosen.
	/// Start adds the keys, so SetBulletType and RecordBulletTypeHistory must run after Start.
	/// </summary>
	public Dictionary<BulletType, int> LastBulletTypeHistoryCount;

	BulletType _bulletType = BulletType.normal;

	/// <summary>
	/// Each CheckSuccess call sets exactly one of these four; Reset and PrepareForShoot clear all
	/// of them.
	/// </summary>
	bool _CheckResultOk = false;
	bool _CheckResultSuccess = false;
	bool _CheckResultIn = false;
	bool _CheckResultOut = false;

	States _currentState;

	BulletAudioManager _bulletAudioManager;

	/// <summary>
	/// Consecutive successes. Any cut, in or out result sets it back to zero, and PlaySuccess
	/// receives it.
	/// </summary>
	int _successCounter = 0;

	/// <summary>
	/// Finds the tagged fragment, frame and sprite objects and starts the type history at zero.
	/// GameController and Character must already be assigned.
	/// </summary>
	void Start () {
		_fragmentController = GameObject.FindGameObjectWithTag ("BulletFragment").GetComponent<FragmentController> ();
		_gameController = GameController.GetComponent<GameManager> ();

		_animBulletFrame = GameObject.FindWithTag ("BulletFrame").GetComponent<Animator> ();

		_bulletAudioManager = GetComponent<BulletAudioManager> ();

		_spriteBulletNormal = GameObject.FindWithTag ("BulletSprite");
		_spriteBulletExpandShield = GameObject.FindWithTag ("BulletSpriteExpandShield");

		LastBulletTypeHistoryCount = new Dictionary<BulletType, int>();
		LastBulletTypeHistoryCount.Add (BulletType.normal, 0);
		LastBulletTypeHistoryCount.Add (BulletType.doubleBonus, 0);
		LastBulletTypeHistoryCount.Add (BulletType.expandShields, 0);

		_currentState = States.Idle;

		_successCounter = 0;
		_lastSuccessHistory = 0;
	}

	/// <summary>
	/// Turns a world length into local x scale by dividing by the collider's unscaled width: width
	/// 2 and length 3 give scale 1.5. The y scale is always 0.3.
	/// </summary>
	public void SetBulletLength(float newLength)
	{
		float localScaleX = newLength / (GetComponent<BoxCollider2D> ().size.x);

		AppData.Instance.DebugLog ("New lenth to set: " + newLength + ", new localScaleX computed: " + localScaleX);

		this.transform.localScale = new Vector3 (localScaleX, 0.3f, 1);
	}

	/// <summary>
	/// Unscaled collider width times local x scale, the reverse of SetBulletLength.
	/// </summary>
	public float GetBulletLength()
	{
		return GetComponent<BoxCollider2D> ().size.x * this.transform.localScale.x;
	}

	/// <summary>
	/// Full restart. The length comes from the character's initial width, not its current shield
	/// width, and velocity and the success streak are cleared.
	/// </summary>
	public void Reset()
	{
		_startingX = Random.Range (-10f, 10f);
		this.transform.position = new Vector3 (_startingX, _startingY, 0);
		_isBulletOnCharacter = false;


		_fragmentController.ResetPosition ();

		//bullet length
		float initialWidth = Character.GetComponent<GameCharacterController> ().GetInitialWidth ();

		AppData.Instance.DebugLog ("Reset ---> Setting bullet length to: "  + initialWidth);
		SetBulletLength (initialWidth);

		AppData.Instance.DebugLog ("Reset ---> new bullet length: "  + GetBulletLength());

		// Aims at the character by taking LookRotation of the offset and keeping only its z and w
		// parts, so the turn stays about the screen axis.
		Quaternion toRotation =  Quaternion.LookRotation (Character.transform.position - this.transform.position);
		transform.rotation = new Quaternion (0, 0, toRotation.z, toRotation.w);

		GetComponent<Rigidbody2D> ().velocity = Vector2.zero;

		_CheckResultOk = false;
		_CheckResultSuccess = false;
		_CheckResultIn = false;
		_CheckResultOut = false;

		_isAnimatingFrame = false;
		_isAnimatingResize = false;
		_isAnimatingExplosion = false;

		_successCounter = 0;
	}

	/// <summary>
	/// Sets up the next shot but keeps the success streak. The length matches the current shield
	/// width.
	/// </summary>
	public void PrepareForShoot()
	{
		AppData.Instance.DebugLog ("Bullet: PrepareForShoot...");

		_startingX = Random.Range (-10f, 10f);
		this.transform.position = new Vector3 (_startingX, _startingY, 0);
		_isBulletOnCharacter = false;

		AppData.Instance.DebugLog ("PrepareForShoot ---> Setting bullet length to: "  + Character.GetComponent<GameCharacterController>().GetShieldWidth());
		SetBulletLength (Character.GetComponent<GameCharacterController>().GetShieldWidth());

		AppData.Instance.DebugLog ("PrepareForShoot ---> new bullet length: "  + GetBulletLength());

		Quaternion toRotation =  Quaternion.LookRotation (Character.transform.position - this.transform.position);
		transform.rotation = new Quaternion (0, 0, toRotation.z, toRotation.w);

		// Angles above 180 are folded back by 180, so 250 becomes 70.
		if (transform.rotation.eulerAngles.z > 180) {
			transform.eulerAngles = new Vector3 (0, 0, transform.rotation.eulerAngles.z - 180);
		}

		_CheckResultOk = false;
		_CheckResultSuccess = false;
		_CheckResultIn = false;
		_CheckResultOut = false;

		_isAnimatingFrame = false;
		_isAnimatingResize = false;
		_isAnimatingExplosion = false;
		_isBulletOnCharacter = false;
	}

	/// <summary>
	/// Only changes the state; Update does the moving.
	/// </summary>
	public void Fire()
	{
		_currentState = States.Running;
	}

	/// <summary>
	/// Stops the bullet and compares its near end (tip) and far end (back), measured from the
	/// character's centre, with the inner and outer shield radii.
	/// </summary>
	public void CheckSuccess()
	{
		_lastSuccessHistory++;

		_currentState = States.Checking;

		AppData.Instance.DebugLog ("Bullet: Checking...");

		_oldVelocity = GetComponent<Rigidbody2D> ().velocity;

		GetComponent<Rigidbody2D> ().velocity = Vector2.zero;

		// The transform is the bullet's centre, so the tip is half a length closer. With the
		// centre 5 away and length 2, tip is 4 and back is 6.
		float tipDistance = Vector3.Distance (Character.transform.position, this.transform.position) - (GetBulletLength()/2);

		float backDistance = tipDistance + GetBulletLength();

		float innerShieldRadius = Character.GetComponent<GameCharacterController> ().GetInnerShieldRadius();
		float outerShieldRadius = Character.GetComponent<GameCharacterController> ().GetOuterShieldRadious();

		// With inner radius 3.5 and tip 4, the cut would remove 0.5.
		_lengthToRemove = Mathf.Abs (tipDistance - innerShieldRadius);

		//bullet out from top
		if (outerShieldRadius < tipDistance) {
			// The tip is beyond the outer ring, so the whole bullet stopped short of the band.
			_bulletAudioManager.PlayBulletOut ();

			_successCounter = 0;

			_CheckResultOut = true;
		}
		//bullet in from bottom
		else if (innerShieldRadius > backDistance) {
			// The back is inside the inner ring, so the whole bullet passed through the band.
			_bulletAudioManager.PlayBulletIn ();

			_successCounter = 0;

			_CheckResultIn = true;
		}
		else {

			// Here the bullet overlaps the band between the rings.
			_newBulletlength = GetBulletLength () - _lengthToRemove;

			if (_newBulletlength <= _minimumBulletLength) {
				AppData.Instance.DebugLog ("********** minimumBulletLength REACHED! ");

				_newBulletlength = _minimumBulletLength;
				_lengthToRemove = GetBulletLength () - _newBulletlength;
			}



			// Success means the tip was within 0.1 of the inner shield, read from the tip itself: the
			// clamp above may have shrunk _lengthToRemove.
			if (Mathf.Abs (tipDistance - innerShieldRadius) <= _minimumLengthToRemove) {

				// The streak grows and the checks-since-success count restarts.
				_successCounter++;
				_lastSuccessHistory = 0;

				_CheckResultSuccess = true;

				AppData.Instance.DebugLog ("********** minimumLength REACHED! ");

				// Moves the bullet along the centre line so that its tip sits exactly on the inner
				// radius.
				GoInsideTheShields ();

				//bullet frame
				AppData.Instance.DebugLog ("**********Starting Frame Animation");
				_animBulletFrame.SetTrigger ("show");
				_isAnimatingFrame = true;

				//update shield radius acording bullet type
				switch (_bulletType) {
				// Widens the band by a quarter of the initial width on each side. With an initial
				// width of 2, outer moves out 0.5 and inner moves in 0.5.
				case BulletType.expandShields:
					_bulletAudioManager.PlayExpandShield ();

					float newOuterShieldRadius = outerShieldRadius + Character.GetComponent<GameCharacterController> ().GetInitialWidth () / 4;
					float newInnerShieldRadius = innerShieldRadius - Character.GetComponent<GameCharacterController> ().GetInitialWidth () / 4;

					// If outer would pass its initial radius, outer is capped there and the excess
					// is taken from inner instead. Inner is still kept no lower than its initial
					// radius.
					if (newOuterShieldRadius > Character.GetComponent<GameCharacterController> ().GetInitialOuterShieldRadius ()) {


						newInnerShieldRadius = Mathf.Clamp (newInnerShieldRadius - (newOuterShieldRadius - Character.GetComponent<GameCharacterController> ().GetInitialOuterShieldRadius ()), Character.GetComponent<GameCharacterController> ().GetInitialInnerShieldRadius (), newInnerShieldRadius);
						newOuterShieldRadius = Character.GetComponent<GameCharacterController> ().GetInitialOuterShieldRadius ();
					}

					// The mirror case: inner is raised to its initial radius, and its shortfall is
					// added to outer, capped at outer's initial radius.
					if (newInnerShieldRadius < Character.GetComponent<GameCharacterController> ().GetInitialInnerShieldRadius ()) {
						newOuterShieldRadius = Mathf.Clamp (newOuterShieldRadius + (Character.GetComponent<GameCharacterController> ().GetInitialInnerShieldRadius () - newInnerShieldRadius), newOuterShieldRadius, Character.GetComponent<GameCharacterController> ().GetInitialOuterShieldRadius ());
						newInnerShieldRadius = Character.GetComponent<GameCharacterController> ().GetInitialInnerShieldRadius ();
					}

					Character.GetComponent<GameCharacterController> ().AnimateInnerShieldToRadius (newInnerShieldRadius);
					Character.GetComponent<GameCharacterController> ().AnimateOuterShieldToRadius (newOuterShieldRadius);

					break;
				default:
					// normal and doubleBonus play the success sound with the streak count.
					_bulletAudioManager.PlaySuccess (_successCounter);

					break;
				}
			}
			else {
				
				// A cut: the bullet is trimmed to its new length and the removed piece becomes the
				// fragment.
				_bulletAudioManager.PlayCut ();

				_successCounter = 0;
				SetBulletLength (_newBulletlength);

				AppData.Instance.DebugLog ("CheckSuccess ---> new bullet length: "  + GetBulletLength());



				_fragmentController.SetFragmentLength (_lengthToRemove);

				// Tip at or inside the inner ring. The bullet's tip goes to the inner radius, the
				// fragment sits inside it, and outer shrinks to the bullet's back. Example: inner
				// 3.5, tip 3.2, length 2 gives a cut of 0.3, new length 1.7, centre at 4.35,
				// fragment at 3.35 and outer at 5.2.
				if (tipDistance <= innerShieldRadius) {
					//inner
					AppData.Instance.DebugLog ("CheckSuccess ---> Setting bullet length to: "  + _newBulletlength);

					AppData.Instance.DebugLog ("The tip of the bullet is inside the inner shield.");

					this.transform.position = Character.transform.position + ((this.transform.position - Character.transform.position).normalized * (innerShieldRadius + GetBulletLength () / 2));

					Vector3 fragmentPosition = Character.transform.position + ((this.transform.position - Character.transform.position).normalized * (innerShieldRadius - _lengthToRemove/2));
					_fragmentController.SetBreakPosition (fragmentPosition, _oldVelocity);

					AppData.Instance.DebugLog ("CheckSuccess ---> Shrinking Outer Shield radius to backDistance = " + backDistance + ", (tipDistance = " + tipDistance + ")");
					Character.GetComponent<GameCharacterController> ().AnimateOuterShieldToRadius (innerShieldRadius + GetBulletLength ());

				} else {
					//outer
					AppData.Instance.DebugLog ("CheckSuccess ---> Setting bullet length to: "  + _newBulletlength);

					// Tip between the rings. The bullet's far end goes to the outer radius, the
					// fragment sits beyond it, and inner grows to the tip. Example: inner 3, outer
					// 5, tip 4, length 2 gives a cut of 1, centre at 4.5, fragment at 5.5 and
					// inner at 4.
					this.transform.position = Character.transform.position + ((this.transform.position - Character.transform.position).normalized * (outerShieldRadius - GetBulletLength () / 2));

					Vector3 fragmentPosition = Character.transform.position + ((this.transform.position - Character.transform.position).normalized * (outerShieldRadius + _lengthToRemove/2));
					_fragmentController.SetBreakPosition (fragmentPosition, _oldVelocity);

					AppData.Instance.DebugLog ("CheckSuccess ---> Expanding Inner Shield radius to tipDistance = " + tipDistance + ", (backDistance = " + backDistance + ")");
					Character.GetComponent<GameCharacterController> ().AnimateInnerShieldToRadius (outerShieldRadius - GetBulletLength ());
				}

				// Sends the fragment toward the character at bullet speed, aimed from the bullet's
				// new position.
				_fragmentController.gameObject.GetComponent<Rigidbody2D> ().velocity = (Character.transform.position - this.transform.position).normalized * _bulletFireSpeed;

				_CheckResultOk = true;
			}
		
		}



	}

	void RequestGameOver()
	{
		// Posts BULLET_ON_CHARACTER with this bullet as sender and no data.
		EventManager.Instance.PostNotification (EVENT_TYPE.BULLET_ON_CHARACTER, this, null);
	}

	/// <summary>
	/// BulletFrame calls this when the frame animation ends; after a success,
	/// FinishedCheckingAnimation cannot return true until then.
	/// </summary>
	public void OnFinishedFrameAnimation()
	{
		AppData.Instance.DebugLog ("OnFinishedFrameAnimation");
		_isAnimatingFrame = false;
	}

	/// <summary>
	/// True once a result flag is set and no frame animation is running. Only a success starts that
	/// animation, so the other results are finished at once.
	/// </summary>
	public bool FinishedCheckingAnimation()
	{
		return ((_CheckResultOk || _CheckResultSuccess || _CheckResultIn || _CheckResultOut) && !_isAnimatingFrame);
	}

	void Update () {
		if (_currentState == States.Running) {

			// MoveTowards never overshoots, so the bullet stops on the character's position if
			// nothing halts it first.
			transform.position = Vector3.MoveTowards (transform.position, Character.transform.position, Time.deltaTime * _bulletFireSpeed);
		}
	}

	/// <summary>
	/// Contact with a Character-tagged object stops the movement and sets the flag that
	/// IsBulletOnCharacter returns.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.gameObject.tag == "Character") {
			_bulletAudioManager.PlayExplosion ();

			_currentState = States.Idle;
			_isBulletOnCharacter = true;
		}
	}

	/// <summary>
	/// The tip is measured as in CheckSuccess. A tip at 3.45 with inner radius 3.5 moves 0.05
	/// outward; a tip at 3.55 moves 0.05 inward.
	/// </summary>
	void GoInsideTheShields()
	{
		float tipDistance = Vector3.Distance (Character.transform.position, this.transform.position) - (GetBulletLength()/2);

		this.transform.position = this.transform.position + (this.transform.position - Character.transform.position).normalized * (Character.GetComponent<GameCharacterController> ().GetInnerShieldRadius () - tipDistance);
	}

	public void SetDefaultBulletSpeed(float newSpeed)
	{
		_bulletFireSpeed = newSpeed;
	}

	public float GetDefaultBulletSpeed()
	{
		return _bulletFireSpeed;
	}

	public bool IsBulletOnCharacter()
	{
		return _isBulletOnCharacter;
	}

	public bool IsBulletSuccess()
	{
		return _CheckResultSuccess;
	}

	public bool IsBulletOk()
	{
		return _CheckResultOk;
	}

	public bool IsBulletIn()
	{
		return _CheckResultIn;
	}

	public bool IsBulletOut()
	{
		return _CheckResultOut;
	}

	public int GetSuccessCounter()
	{
		return _successCounter;
	}

	public BulletType GetBulletType()
	{
		return _bulletType;
	}

	/// <summary>
	/// Adds one to every type's count, then zeroes the chosen one. Starting at zero and choosing
	/// expandShields, expandShields, then normal leaves normal 0, expandShields 1 and doubleBonus
	/// 3.
	/// </summary>
	public void SetBulletType(BulletType newBulletType)
	{

		RecordBulletTypeHistory ();
		LastBulletTypeHistoryCount[newBulletType] = 0;

		_bulletType = newBulletType;

		switch (newBulletType) {
		case BulletType.normal:
			_spriteBulletNormal.SetActive (true);
			_spriteBulletExpandShield.SetActive (false);

			break;

		case BulletType.expandShields:
			_spriteBulletNormal.SetActive (false);
			_spriteBulletExpandShield.SetActive (true);
			break;

		// doubleBonus leaves the sprites as they are.
		case BulletType.doubleBonus:
		
			break;
		}

		LastBulletTypeHistoryCount[newBulletType] = 0;
	}

	/// <summary>
	/// Adds one to each type's count; the keys must already exist from Start.
	/// </summary>
	public void RecordBulletTypeHistory()
	{
		LastBulletTypeHistoryCount [BulletType.normal]++;
		LastBulletTypeHistoryCount [BulletType.expandShields]++;
		LastBulletTypeHistoryCount [BulletType.doubleBonus]++;
	}
}
