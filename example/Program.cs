// Plays the host's part that Unity plays for the game: builds its three scenes in code (scLogo, scIntro
// and scGame), as the scene files would hold them, and turns typed commands into touches and keys.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Screen size in points: a plain "tap" lands at the centre (360, 640), and the intro's button
	/// rect spans the whole screen.
	/// </summary>
	public const float ScreenWidth = 720;
	public const float ScreenHeight = 1280;
	/// <summary>
	/// Engine.FixedStep is 0.02 s, so each frame of 1/60 s runs zero or one physics step; three
	/// frames (0.05 s) run two steps, at 0.0333 and 0.05.
	/// </summary>
	public const float FrameTime = 1f / 60;

	public static void Main ()
	{
		// Every scene must be registered before the first LoadScene, which looks its builder up by
		// name.
		RegisterScenes ();
		Engine.LoadScene ("scLogo");
		// This one frame runs the logo scene's Start methods before the first prompt appears.
		Engine.Frame (FrameTime);
		string line;
		// The loop checks quitting before each prompt, so a command that quits ends the program
		// without asking again; end of input (ReadLine returning null) ends it too.
		while (!Engine.quitting && (line = Prompt ()) != null)
		{
			Run (line);
		}
	}

	private static string Prompt ()
	{
		Console.Write ("> ");
		return Console.ReadLine ();
	}

	public static void RegisterScenes ()
	{
		Engine.AddScene ("scLogo", () => Make ("Logo").AddComponent<LogoEater> ());
		Engine.AddScene ("scIntro", () =>
		{
			GameObject intro = Make ("Intro");
			// The rect covers the full 720 by 1280 screen, so a tap at any screen point falls
			// inside it.
			Button screen = intro.AddComponent<Button> ();
			screen.rect = new Rect (0, 0, ScreenWidth, ScreenHeight);
			screen.onClick = intro.AddComponent<Intro> ().NextScene;
		});
		Engine.AddScene ("scGame", BuildGame);
	}

	/// <summary>
	/// An object named after its tag.
	/// </summary>
	private static GameObject Make (string tag, GameObject parent = null)
	{
		GameObject made = new GameObject (tag);
		// The tag equals the name, so lookups by tag find objects by the name given here; Call
		// finds the GameController this way.
		made.tag = tag;
		if (parent != null)
		{
			// A parent only passes on its active state, so children such as the two buttons go
			// inactive with their panel.
			made.transform.parent = parent.transform;
		}
		return made;
	}

	private static GameObject Label (string tag, GameObject parent = null)
	{
		GameObject label = Make (tag, parent);
		label.AddComponent<Text> ();
		return label;
	}

	private static Animator Clip (GameObject owner, string trigger, string state, float length, string endEvent)
	{
		// An existing Animator is reused, so every Clip on one object adds its trigger to the same
		// animator.
		Animator animator = owner.GetComponent<Animator> () ?? owner.AddComponent<Animator> ();
		animator.AddClip (trigger, state, length, endEvent);
		return animator;
	}

	private static GameObject Ring (string tag, float scale)
	{
		GameObject ring = Make (tag);
		ring.transform.localScale = new Vector3 (scale, scale, 1);
		// As a trigger, an overlap with the ring sends OnTriggerEnter2D rather than
		// OnCollisionEnter2D.
		ring.AddComponent<CircleCollider2D> ().isTrigger = true;
		return ring;
	}

	private static GameObject Panel (string tag)
	{
		GameObject panel = Make (tag);
		panel.AddComponent<CanvasGroup> ();
		return panel;
	}

	private static void BuildGame ()
	{
		// The labels and the lives display come before the character: CharacterInfo's Start shows the
		// lives through LivesInfo, whose own Start looks its labels up.
		GameObject txtScore = Label ("TxtScore");
		Clip (txtScore, "start", "Pulse", 0.3f, null);
		GameObject txtScore2 = Label ("TxtScore2");
		GameObject txtHighScore2 = Label ("TxtHighScore2");
		Label ("TxtLives");
		Label ("TxtLives2");
		GameObject livesInfo = Make ("LivesInfo");
		livesInfo.AddComponent<LivesInfo> ();

		// The board: the character at the origin inside two rings of radius 2 and 3.2 (collider radius
		// 0.5 times the scale), each with its trace.
		GameObject character = Make ("Character");
		character.AddComponent<CircleCollider2D> ().radius = 0.4f;
		Clip (character, "explode", "Explode", 0.5f, "OnFinishedExplode");
		character.AddComponent<CharacterAnimation> ();
		character.AddComponent<CharacterMovement> ();
		CharacterInfo info = character.AddComponent<CharacterInfo> ();
		info.TxtScore = txtScore;
		info.TxtScore2 = txtScore2;
		info.TxtHighScore2 = txtHighScore2;
		info.LivesInfo = livesInfo;
		info.LivesInfo2 = livesInfo;
		character.AddComponent<GameCharacterController> ();
		Ring ("ShieldInner", 4).AddComponent<ShieldInner> ();
		Ring ("ShieldInnerTrace", 4);
		Ring ("ShieldOuter", 6.4f).AddComponent<ShieldOuter> ();
		Ring ("ShieldOuterTrace", 6.4f);

		GameObject bullet = Make ("Bullet");
		// With half-size 0.6 by 0.15, the bullet's nearest edge is 5.85 from the origin, outside
		// the outer ring's 3.2, so nothing overlaps it at load.
		bullet.transform.position = new Vector3 (0, 6, 0);
		bullet.transform.localScale = new Vector3 (1.2f, 0.3f, 1);
		bullet.AddComponent<BoxCollider2D> ().isTrigger = true;
		// Kinematic, so the physics step never moves it by velocity.
		bullet.AddComponent<Rigidbody2D> ().isKinematic = true;
		bullet.AddComponent<BulletAudioManager> ();
		Bullet bulletScript = bullet.AddComponent<Bullet> ();
		bulletScript.Character = character;
		Make ("BulletSprite", bullet);
		Make ("BulletSpriteExpandShield", bullet);

		GameObject fragment = Make ("BulletFragment");
		// Placed at (20, 20), far from every other collider, so it overlaps nothing when the scene
		// loads.
		fragment.transform.position = new Vector3 (20, 20, 0);
		fragment.transform.localScale = new Vector3 (0.1f, 0.3f, 1);
		fragment.AddComponent<BoxCollider2D> ();
		fragment.AddComponent<Rigidbody2D> ().isKinematic = true;
		fragment.AddComponent<FragmentController> ();

		GameObject frame = Make ("BulletFrame");
		Clip (frame, "show", "Show", 0.5f, "FinishedShowingFrame");
		frame.AddComponent<BulletFrame> ();

		Panel ("GameOverCanvasGroup");
		Panel ("ContinueLifeCanvasGroup");
		Panel ("NewGameCanvasGroup");
		GameObject buttons = Panel ("UIButtonsCanvasGroup");

		// The "+N" label is a prefab: it is not in the scene until GameManager clones it.
		GameObject bonusPoints = Label ("BonusPoints");
		Clip (bonusPoints, "start", "Rise", 1, null);
		bonusPoints.AddComponent<BonusPoints> ();
		// Leaving Objects before LoadScene's Awake pass keeps the prefab from Awake, Start, Update
		// and FindWithTag; Instantiate puts each clone back into Objects and wakes it.
		Engine.Objects.Remove (bonusPoints);

		GameObject controller = Make ("GameController");
		GameManager manager = controller.AddComponent<GameManager> ();
		manager.PrefabBonusPoints = bonusPoints;
		controller.AddComponent<GoogleAdsInterstitial> ();
		manager.GoogleAdsInterstitial = controller;
		bulletScript.GameController = controller;

		// Taking Rect as x, y, width, height, the two buttons are centred at (210, 260) and (510,
		// 260), so "tap 210 260" hits BtnRate.
		Button rate = Make ("BtnRate", buttons).AddComponent<Button> ();
		rate.rect = new Rect (110, 200, 200, 120);
		rate.onClick = manager.OnBtnRate;
		Button leaderboard = Make ("BtnGGS", buttons).AddComponent<Button> ();
		leaderboard.rect = new Rect (410, 200, 200, 120);
		leaderboard.onClick = manager.OnBtnGGS;

		Make ("EventSystem").AddComponent<EventSystem> ();
	}

	private static float Number (string word)
	{
		// InvariantCulture makes "0.5" read the same under any system locale.
		return float.Parse (word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Runs one typed command.
	/// </summary>
	public static void Run (string line)
	{
		// A null separator array splits on any whitespace, and RemoveEmptyEntries drops the empty
		// pieces, so a blank line gives no words and falls to the empty case.
		string[] words = line.Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
		switch (words.Length == 0 ? "" : words[0])
		{
		case "":
			break;
		case "tap":
			// Both coordinates are needed; with fewer, the tap goes to the centre. The frame that
			// follows is the one that reads the touch and fires the buttons under it.
			Engine.Touch (words.Length > 2 ? new Vector2 (Number (words[1]), Number (words[2])) : new Vector2 (ScreenWidth / 2, ScreenHeight / 2));
			Engine.Frame (FrameTime);
			break;
		case "wait":
			// Seconds are rounded to whole frames: "wait 0.5" runs 30 frames, and "wait 0.01" runs
			// one, since 0.6 rounds to 1.
			for (int frames = (int)Math.Round (Number (words[1]) / FrameTime); frames > 0 && !Engine.quitting; frames--)
			{
				Engine.Frame (FrameTime);
			}
			break;
		case "esc":
			Engine.PressEscape ();
			// The key stays held until a physics step consumes it, which takes one or two frames
			// at this frame time.
			while (Engine.EscapeHeld && !Engine.quitting)
			{
				Engine.Frame (FrameTime);
			}
			break;
		case "call":
			Call (words);
			break;
		case "offline":
			// These only set Application.internetReachability; game code reads it when it next
			// checks.
			Application.internetReachability = NetworkReachability.NotReachable;
			break;
		case "online":
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			break;
		case "show":
			Show ();
			break;
		default:
			Console.WriteLine ("Unknown command: " + line);
			break;
		}
	}

	/// <summary>
	/// What a UI control does: calls one of GameManager's public methods, with a number where it
	/// takes one.
	/// </summary>
	private static void Call (string[] words)
	{
		GameObject controller = GameObject.FindWithTag ("GameController");
		MethodInfo method = words.Length > 1 ? typeof (GameManager).GetMethod (words[1]) : null;
		// FindWithTag only returns active objects, so outside scGame, or with an unknown method
		// name, nothing is called.
		if (controller == null || method == null)
		{
			Console.WriteLine ("Nothing to call: " + string.Join (" ", words));
			return;
		}
		// The third word is parsed as a float and passed as the only argument. No frame runs here,
		// so the effects show only after the next tap or wait.
		method.Invoke (controller.GetComponent<GameManager> (), words.Length > 2 ? new object[] { Number (words[2]) } : null);
	}

	/// <summary>
	/// Prints the screen: each active object with its position, scale and turn, and a label's text.
	/// </summary>
	private static void Show ()
	{
		// Objects are listed in creation order, with clones at the end.
		foreach (GameObject shown in Engine.Objects)
		{
			if (shown.activeInHierarchy)
			{
				Transform t = shown.transform;
				Text text = shown.GetComponent<Text> ();
				Console.WriteLine (string.Format (CultureInfo.InvariantCulture, "{0} at ({1:0.###}, {2:0.###}) scale ({3:0.###}, {4:0.###}) angle {5:0.#}{6}",
					shown.name, t.position.x, t.position.y, t.localScale.x, t.localScale.y, t.eulerAngles.z, text == null ? "" : " text \"" + text.text + "\""));
			}
		}
	}
}
