/*
 * Runs the game flow as a finite state machine built from three nested states. Start builds the
 * machine and finds the Bullet and Character objects. Each FixedUpdate calls the current state's
 * Reason and then its Act, passing Player and this object. The states reach back into GameFSM
 * through that object to request transitions and to trigger PrepareGame or PrepareForShoot.
 */
using UnityEngine;

public class GameFSM : MonoBehaviour
{
	private FSMSystem fsm;

	public GameObject Player;

	private GameCharacterController _gameCharacter;
	private Bullet _bullet;
	private CanvasGroup _gameOverCanvasGroup;

	public void SetTransition(Transition t)
	{
		this.fsm.PerformTransition(t);
	}

	void Start ()
	{
		this.MakeFSM ();

		this._bullet = GameObject.FindWithTag ("Bullet").GetComponent<Bullet>();
		this._gameCharacter = GameObject.FindWithTag ("Character").GetComponent<GameCharacterController>();
	}

	private void MakeFSM ()
	{
		// The chain is PreparingGame, then PreparingToShoot, then BulletRunning.
		var s1 = new PreparingGame();
		s1.AddTransition(Transition.ToPrepareToShoot, StateID.PreparingToShoot);

		var s2 = new PreparingToShoot();
		s2.AddTransition(Transition.ToShoot, StateID.BulletRunning);

		this.fsm = new FSMSystem ();
		this.fsm.AddState (s1);
		this.fsm.AddState (s2);
		this.fsm.AddState (new BulletRunning ());
	}

	public void FixedUpdate()
	{
		// CurrentState is read again for Act, so a transition made in Reason decides which state's
		// Act runs.
		this.fsm.CurrentState.Reason (this.Player, this.gameObject);
		this.fsm.CurrentState.Act (this.Player, this.gameObject);
	}

	public void PrepareGame()
	{
		this._gameCharacter.Reset ();
	}

	public void PrepareForShoot()
	{
		this._bullet.PrepareForShoot ();
	}

	public class PreparingGame : FSMState
	{
		private int currentWayPoint;
		private Transform[] waypoints;

		public PreparingGame()
		{
			stateID = StateID.PreparingGame;
		}

		public override void Reason(GameObject player, GameObject gameController)
		{
			// Requests the move to PreparingToShoot on every tick it is current.
			gameController.GetComponent<GameFSM> ().SetTransition(Transition.ToPrepareToShoot);
		}

		public override void Act(GameObject player, GameObject gameController)
		{
			// Resets the character, its rotation and its shields through
			// GameCharacterController.Reset.
			gameController.GetComponent<GameFSM> ().PrepareGame ();
		}
	}

	public class PreparingToShoot : FSMState
	{
		private int currentWayPoint;
		private Transform[] waypoints;

		public PreparingToShoot()
		{
			stateID = StateID.PreparingToShoot;
		}

		public override void Reason(GameObject player, GameObject gameController)
		{
			gameController.GetComponent<GameFSM> ().SetTransition(Transition.ToShoot);
		}

		public override void Act(GameObject player, GameObject gameController)
		{
			// Readies the bullet for the next shot.
			gameController.GetComponent<GameFSM> ().PrepareForShoot ();
		}
	}

	public class BulletRunning : FSMState
	{
		private int currentWayPoint;
		private Transform[] waypoints;

		public BulletRunning()
		{
			stateID = StateID.BulletRunning;
		}

		public override void Reason(GameObject player, GameObject gameController)
		{
			gameController.GetComponent<GameFSM> ().SetTransition(Transition.ToShoot);
		}

		public override void Act(GameObject player, GameObject gameController)
		{
			gameController.GetComponent<GameFSM> ().PrepareForShoot ();
		}
	}
}
