/*
 * Each test starts the game in a process of its own through Game and types commands such as tap,
 * wait, show, call, esc and offline. It then checks the printed "STATE:", "Sound:" and "Toast:"
 * lines and the parsed show listing. The using block around each Game kills its process and
 * deletes its preferences file, so no saved score carries into another test. The numbers rest on a
 * character at the origin, an inner shield of radius 2, an outer one of 3.2, and a bullet that
 * starts at height 6 and moves 5 units a second.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// One test a job of shared/JOBS.md, each through the game as README starts it, with the rules that
/// the job rests on.
/// </summary>
public class JobTests
{
	/// <summary>
	/// Folds a difference of headings into the shortest turn between them, from 0 to 180 degrees:
	/// for 350, the sum 890 wraps to 170, minus 180 gives -10, so 10. The added 540 keeps a
	/// negative remainder such as -10 from staying negative.
	/// </summary>
	private static float Angle (float degrees)
	{
		return Math.Abs ((degrees % 360 + 540) % 360 - 180);
	}

	[Fact]
	public void Job1_BootGoesThroughLogoAndIntroToTheNewGamePanel ()
	{
		using (Game game = new Game ())
		{
			// A new Game returns only after the first prompt, so the intro is already on screen
			// before any command.
			Assert.Contains ("Intro", game.Screen ().Keys);
			game.Do ("tap");
			Assert.Contains ("STATE: NewGame", game.Do ("wait 0.1"));
			Assert.Contains ("NewGameCanvasGroup", game.Screen ().Keys);
		}
	}

	[Fact]
	public void Job2_NewGameResetsTheRoundAndFiresTheFirstBullet ()
	{
		using (Game game = new Game ().Play ())
		{
			// After takes only the log past the last NewGame line, and Singleline lets each ".*"
			// span lines, so the three states must appear in this order.
			Assert.Matches (new Regex ("STATE: PreparingGame.*STATE: PreparingToShoot.*STATE: BulletRunning", RegexOptions.Singleline), game.After ("STATE: NewGame"));
			Assert.Equal ("0", game.Text ("TxtScore"));
			Assert.Equal ("3", game.Text ("TxtLives"));
			Assert.DoesNotContain ("NewGameCanvasGroup", game.Screen ().Keys);
		}
	}

	[Fact]
	public void Job3_TheBulletFliesAtTheCharacterWhichTurnsTowardIt ()
	{
		using (Game game = new Game ().Play ())
		{
			Match bullet = game.Screen ()["Bullet"];
			float x = Game.Number (bullet, 2);
			// The bullet starts at height 6 with a free x, and its x scale, 1.2, is its length,
			// which TapAtTip halves to find the tip.
			Assert.Equal (6, Game.Number (bullet, 3));
			Assert.InRange (x, -10, 10);
			Assert.Equal (1.2f, Game.Number (bullet, 4), 3);
			// The heading that turns the character's +y axis toward the bullet: for x = 0, Atan2
			// gives 90 degrees and the target is 0.
			float target = MathF.Atan2 (6, x) * 180 / MathF.PI - 90;
			float before = Angle (Game.Number (game.Screen ()["Character"], 6) - target);

			game.Do ("wait 0.5");
			// bullet still holds the position from before the wait, so over those 30 frames the
			// distance must drop by 0.5 × 5 = 2.5.
			Assert.Equal (0.5 * Game.Speed, Game.Distance (bullet) - Game.Distance (game.Screen ()["Bullet"]), tolerance: 0.01);
			// The turn must at least halve the error, or end within half a degree when the error
			// started that small.
			Assert.True (Angle (Game.Number (game.Screen ()["Character"], 6) - target) <= Math.Max (before / 2, 0.5f));
		}
	}

	/// <summary>
	/// Tips are distances from the origin: 2.0 sits on the inner shield and is a success, 1.5 is
	/// inside it and is a cut, 0.6 fails with an explosion, and 3.5, outside the outer shield of
	/// 3.2, fails and costs a life.
	/// </summary>
	[Theory]
	[InlineData (2.0f, "successglassding.wav", "5", "3", "text \"+5\"")]
	[InlineData (1.5f, "cutpip2.wav", "1", "3", "Sound: nutcrack.wav")]
	[InlineData (0.6f, "failuresnarf.wav", "0", "2", "Sound: explode.wav")]
	[InlineData (3.5f, "failure.wav", "0", "2", "STATE: ContinueLife")]
	public void Job4_ATapJudgesTheBulletAgainstTheRing (float tip, string sound, string score, string lives, string shown)
	{
		using (Game game = new Game ().Play ())
		{
			// For example, a bullet at distance 6 with length 1.2 has its tip at 5.4, so reaching
			// 2.0 takes 3.4 / (5/60), rounded to 41 frames.
			Assert.Contains ("Sound: " + sound, game.TapAtTip (tip));
			game.Do ("wait 1.2");
			string screen = game.Do ("show");
			Assert.Equal (score, game.Text ("TxtScore"));
			Assert.Equal (lives, game.Text ("TxtLives"));
			// The expected text may be printed after the check or only appear in the listing, so
			// both are searched.
			Assert.Contains (shown, game.After ("STATE: CheckingBullet") + screen);
			if (score != "0")
			{
				// The next bullet comes; after a cut, the outer shield has closed to the bullet's new length.
				Assert.Contains ("STATE: BulletRunning", game.After ("STATE: CheckingBullet"));
				// A shield's x scale is its diameter, so half of it is the outer radius: a cut
				// closes it to 2 plus the next bullet's length, and a success leaves it at 3.2.
				float outer = 0.5f * Game.Number (game.Screen ()["ShieldOuterTrace"], 4);
				Assert.Equal (tip < 2 ? 2 + Game.Number (game.Screen ()["Bullet"], 4) : 3.2, outer, tolerance: 0.01);
				Assert.Contains (tip < 2 ? "CheckSuccess ---> new bullet length" : "OnFinishedFrameAnimation", game.Log);
			}
		}
	}

	[Fact]
	public void Job4_AShortBulletWhoseTipIsFarFromTheInnerShieldIsCutNotASuccess ()
	{
		using (Game game = new Game ())
		{
			game.Do ("tap");
			game.Do ("wait 0.1");
			// A ring of 0.15 from 3.05 to 3.2, a bullet of 0.15 whose tip is 0.125 inside the inner shield.
			game.Do ("call SetDefaultShieldWidth 0.15");
			game.Do ("call SetDefaultBulletSpeed 1");
			game.Do ("tap");
			game.Do ("wait 0.2");
			// The speed 1 is passed on so that TapAtTip counts 1/60 unit a frame, matching the
			// slowed bullet.
			Assert.Contains ("Sound: cutpip2.wav", game.TapAtTip (2.925f, 1));
			game.Do ("wait 1.2");
			Assert.Equal ("1", game.Text ("TxtScore"));
		}
	}

	[Fact]
	public void Job5_WithoutATapTheBulletHitsTheCharacter ()
	{
		using (Game game = new Game ().Play ())
		{
			game.LoseLife ();
			Assert.Matches (new Regex ("Sound: explode.wav.*STATE: LoosingLife.*STATE: LostLife", RegexOptions.Singleline), game.After ("STATE: BulletRunning"));
			Assert.Equal ("2", game.Text ("TxtLives"));
		}
	}

	[Fact]
	public void Job6_ALostLifeContinuesUntilNoneAreLeft ()
	{
		using (Game game = new Game ().Play ())
		{
			game.LoseLife ();
			Assert.Contains ("ContinueLifeCanvasGroup", game.Screen ().Keys);
			// A tap on the ContinueLife panel sends the next bullet, which must be running within
			// 0.3 s.
			game.Do ("tap");
			Assert.Contains ("STATE: BulletRunning", game.Do ("wait 0.3"));
			Assert.DoesNotContain ("ContinueLifeCanvasGroup", game.Screen ().Keys);
			game.LoseLife ();
			game.Do ("tap");
			game.LoseLife ();
			Assert.Equal ("0", game.Text ("TxtLives"));
			// \s+ allows only whitespace between LostLife and BeforeGameOver, so the last lost
			// life goes straight on to game over.
			Assert.Matches (new Regex ("STATE: LostLife\\s+STATE: BeforeGameOver.*STATE: GameOver", RegexOptions.Singleline), game.Log);
			Assert.DoesNotContain ("ContinueLifeCanvasGroup", game.Screen ().Keys);
		}
	}

	[Fact]
	public void Job7_AnExpandShieldsBulletWidensANarrowRingWithinItsInitialRadii ()
	{
		using (Game game = new Game ().Play ())
		{
			// A cut with the tip 0.5 inside the inner shield narrows the ring to 0.7, under 2/3 of 1.2.
			game.TapAtTip (1.5f);
			// Shots 2 to 5 are four successes at the inner shield, and the expand-shields bullet
			// must not appear before the sixth.
			for (int shot = 2; shot <= 5; shot++)
			{
				game.Do ("wait 1");
				Assert.DoesNotContain ("BulletSpriteExpandShield", game.Screen ().Keys);
				Assert.Contains ("successglassding.wav", game.TapAtTip (2.0f));
			}
			game.Do ("wait 1");
			Assert.Contains ("BulletSpriteExpandShield", game.Screen ().Keys);
			Assert.Contains ("Sound: explodeup3.wav", game.TapAtTip (2.0f));
			game.Do ("wait 3");
			// Outer 2.7 + 0.3 and inner 2 - 0.3 are clamped back to the initial radii 3.2 and 2.
			Assert.Contains ("ShieldInnerTrace at (0, 0) scale (4, 4)", game.Do ("show"));
			Assert.Contains ("ShieldOuterTrace at (0, 0) scale (6.4, 6.4)", game.Do ("show"));
		}
	}

	[Fact]
	public void Job8_GameOverSavesTheHighScoreAndATapOutsideTheButtonsStartsANewGame ()
	{
		string prefs;
		using (Game game = new Game ().Play ())
		{
			prefs = game.Prefs;
			// This one success scores 5, which becomes the high score saved at game over.
			game.TapAtTip (2.0f);
			game.Do ("wait 1.5");
			game.ToGameOver ();
			Assert.Contains ("*** GAME OVER! ***", game.Log);
			Assert.Contains ("GameOverCanvasGroup", game.Screen ().Keys);
			Assert.Contains ("BtnRate", game.Screen ().Keys);
			// The point 210, 260 lies on the rate button, so this tap must not start a new game,
			// while the plain tap below lands outside the buttons.
			game.Do ("tap 210 260");
			Assert.DoesNotContain ("STATE: PreparingGame", game.Do ("wait 0.3"));
			game.Do ("tap");
			Assert.Contains ("STATE: PreparingGame", game.Do ("wait 0.3"));
			Assert.DoesNotContain ("GameOverCanvasGroup", game.Screen ().Keys);
			// Dispose deletes the preferences file, so it is copied first; the second Game starts
			// from the copy and deletes it in turn.
			File.Copy (prefs, prefs + ".kept");
		}
		using (Game restarted = new Game (prefs + ".kept"))
		{
			restarted.Do ("tap");
			restarted.Do ("wait 0.1");
			Assert.Equal ("5", restarted.Text ("TxtHighScore2"));
		}
	}

	[Fact]
	public void Job8_EveryThirdFinishedGameShowsTheAdThatTheFirstLoaded ()
	{
		using (Game game = new Game ().Play ())
		{
			// The first game over loads the interstitial without showing it. Rounds two and three
			// start through OnBtnRestart and RestartGame, and the third game over shows the ad
			// between BeforeGameOver and a single GameOver.
			game.ToGameOver ();
			Assert.Contains ("AdMob: interstitial loaded", game.After ("STATE: BeforeGameOver"));
			game.Do ("call OnBtnRestart");
			game.ToGameOver ();
			Assert.DoesNotContain ("AdMob", game.After ("STATE: BeforeGameOver"));
			game.Do ("call RestartGame");
			Assert.Contains ("STATE: BulletRunning", game.After ("STATE: GameOver"));
			game.ToGameOver ();
			Assert.Matches (new Regex ("STATE: Interstitial.*AdMob: interstitial shown.*STATE: GameOver", RegexOptions.Singleline), game.After ("STATE: BeforeGameOver"));
			Assert.Single (Regex.Matches (game.After ("STATE: BeforeGameOver"), "STATE: GameOver"));
		}
	}

	[Fact]
	public void Job9_TheRateButtonOpensTheStorePageOrAsksForTheInternet ()
	{
		using (Game game = new Game ().Play ().ToGameOver ())
		{
			Assert.Contains ("OpenURL: market://details?id=", game.Do ("tap 210 260"));
			// offline makes the reported network unreachable; online switches it back.
			game.Do ("offline");
			string offline = game.Do ("tap 210 260");
			Assert.Contains ("Toast: Please connect to the internet", offline);
			Assert.DoesNotContain ("OpenURL", offline);
		}
	}

	[Fact]
	public void Job10_TheLeaderboardButtonSubmitsTheHighScoreAndShowsTheBoard ()
	{
		using (Game game = new Game ().Play ())
		{
			game.TapAtTip (2.0f);
			game.Do ("wait 1.5");
			game.ToGameOver ();
			game.Do ("offline");
			// The point 510, 260 lies on the leaderboard button.
			Assert.Contains ("Toast: Please connect to the internet", game.Do ("tap 510 260"));
			game.Do ("online");
			string shown = game.Do ("tap 510 260");
			Assert.Matches (new Regex ("Connecting.*signed in.*Score Submited successfully!.*your best score 5.*STATE: GameOver", RegexOptions.Singleline), shown);
			// A second press finds the sign-in already made, and the game over panel stays.
			Assert.Contains ("Is already connected", game.Do ("tap 510 260"));
			Assert.Contains ("GameOverCanvasGroup", game.Screen ().Keys);
		}
	}

	[Fact]
	public void Job11_TheBackKeyQuitsOnASecondPressAfterTheToast ()
	{
		using (Game game = new Game ().Play ())
		{
			Assert.Contains ("Toast: Press \"exit\" again to quit the game...", game.Do ("esc"));
			game.Do ("wait 0.2");
			// A second press 0.2 s after the toast does not quit yet.
			Assert.DoesNotContain ("Quit", game.Do ("esc"));
			game.Do ("wait 2");
			// After 2 s the count starts again.
			Assert.Contains ("Toast: Press", game.Do ("esc"));
			game.Do ("wait 0.5");
			// A press 0.5 s after the new toast quits, and Quit waits up to five seconds for the
			// process to exit.
			Assert.Contains ("Application.Quit", game.Do ("esc"));
			Assert.True (game.Quit);
		}
		using (Game game = new Game ().Play ())
		{
			Assert.Contains ("Application.Quit", game.Do ("call QuitGame"));
			Assert.True (game.Quit);
		}
	}

	[Fact]
	public void Job12_TheShieldWidthAndBulletSpeedCanBeTuned ()
	{
		using (Game game = new Game ().Play ())
		{
			// The inner radius becomes 3.2 - 0.6 = 2.6: scale 5.2 of a collider radius of 0.5.
			Assert.Contains ("New Shield width = 0.6", game.Do ("call SetDefaultShieldWidth 0.6"));
			Assert.Equal (5.2f, Game.Number (game.Screen ()["ShieldInnerTrace"], 4), 3);
			// Neither 0.05 nor 3.2 changes the inner shield, which stays at scale 5.2; only the
			// 3.2 call is checked for a refusal message.
			game.Do ("call SetDefaultShieldWidth 0.05");
			Assert.Contains ("Cannot proceed", game.Do ("call SetDefaultShieldWidth 3.2"));
			Assert.Equal (5.2f, Game.Number (game.Screen ()["ShieldInnerTrace"], 4), 3);

			game.Do ("call SetDefaultBulletSpeed 2");
			Match before = game.Screen ()["Bullet"];
			game.Do ("wait 0.5");
			// At speed 2, half a second brings the bullet 1 unit closer.
			Assert.Equal (1, Game.Distance (before) - Game.Distance (game.Screen ()["Bullet"]), tolerance: 0.01);
		}
	}

	[Fact]
	public void StoredExtraLivesAreUsedOnce ()
	{
		string prefs = Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".prefs");
		// Lines in the key=value form that PlayerPrefs reads; Game deletes this file when it is
		// disposed.
		File.WriteAllText (prefs, "HighScore=7\nExtraLives=2\n");
		using (Game game = new Game (prefs))
		{
			game.Do ("tap");
			game.Do ("wait 0.1");
			// The NewGame panel shows the 3 lives of a round plus the 2 stored extra ones, 5 in
			// all.
			Assert.Equal ("5", game.Text ("TxtLives"));
			Assert.Equal ("7", game.Text ("TxtHighScore2"));
			game.Do ("tap");
			game.Do ("wait 0.3");
			// After the tap that starts the round, the count reads 3.
			Assert.Equal ("3", game.Text ("TxtLives"));
		}
	}
}
