using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 13 and 14: components that the game scene does not hold, run on the engine stand-in in this
/// process. Their scenes are built here, so these tests run one at a time.
/// </summary>
public class ComponentTests
{
	private static string Run (Action build, Action<int> everyFrame, int frames)
	{
		StringWriter log = new StringWriter ();
		TextWriter console = Console.Out;
		Console.SetOut (log);
		try
		{
			Engine.AddScene ("test", build);
			Engine.LoadScene ("test");
			for (int frame = 0; frame < frames; frame++)
			{
				Engine.Frame (1f / 60);
				everyFrame (frame);
			}
		}
		finally
		{
			Console.SetOut (console);
		}
		return log.ToString ();
	}

	[Fact]
	public void Job13_GameFSMMovesThroughItsStatesAndRefusesAMissingTransition ()
	{
		// The objects that GameFSM and its states look up are those of the game's own board.
		Program.RegisterScenes ();
		string log = Run (() =>
		{
			Engine.LoadScene ("scGame");
			new GameObject ("FSM").AddComponent<GameFSM> ().Player = GameObject.FindWithTag ("Character");
		}, frame => { }, 6);

		string[] steps = log.Split ("Bullet: PrepareForShoot...");
		// PreparingToShoot, then BulletRunning, prepare the shot, one physics step each; then BulletRunning
		// asks for a transition that it lacks.
		Assert.True (steps.Length >= 4);
		Assert.DoesNotContain ("FSM:", steps[0] + steps[1]);
		Assert.Contains ("FSM: state BulletRunning has no transition ToShoot", steps[2]);
	}

	[Fact]
	public void Job13_FSMSystemRefusesATransitionToAStateThatIsNotRegistered ()
	{
		FSMSystem fsm = new FSMSystem ();
		FSMState preparingGame = new GameFSM.PreparingGame ();
		preparingGame.AddTransition (Transition.ToPrepareToShoot, StateID.PreparingToShoot);
		fsm.AddState (preparingGame);
		string log = Run (() => { }, frame => fsm.PerformTransition (Transition.ToPrepareToShoot), 1);
		Assert.Same (preparingGame, fsm.CurrentState);
		Assert.Contains ("PreparingToShoot, which is not registered", log);
	}

	[Fact]
	public void Job14_BulletFireTurnsOffAtTheEndOfItsAnimation ()
	{
		GameObject fire = null;
		bool shownDuringClip = false;
		Run (() =>
		{
			fire = new GameObject ("Fire");
			fire.AddComponent<Animator> ().AddClip ("TurnOff", "TurnOff", 0.25f, "TurnOffFire");
			fire.AddComponent<BulletFire> ();
		}, frame =>
		{
			if (frame == 0)
			{
				fire.GetComponent<BulletFire> ().AnimateTurnOffFire ();
			}
			else if (frame == 10)
			{
				shownDuringClip = fire.activeSelf && fire.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("TurnOff");
			}
		}, 20);
		Assert.True (shownDuringClip);
		Assert.False (fire.activeSelf);
	}
}
