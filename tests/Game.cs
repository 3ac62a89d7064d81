using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// The game started as README starts it, example's program in a process of its own, driven one typed
/// command at a time; the saved data goes to a file of the test's own.
/// </summary>
sealed class Game : IDisposable
{
	public const float Speed = 5;

	private readonly Process _process;
	public readonly string Prefs;
	public string Log = "";

	public Game (string prefs = null)
	{
		Prefs = prefs ?? Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".prefs");
		ProcessStartInfo start = new ProcessStartInfo ("dotnet", Path.Combine (AppContext.BaseDirectory, "Example.dll"));
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		start.Environment["PLAYERPREFS_FILE"] = Prefs;
		_process = Process.Start (start);
		Read ();
	}

	public bool Quit { get { return _process.WaitForExit (5000); } }

	/// <summary>
	/// Runs one command and returns what it printed.
	/// </summary>
	public string Do (string command)
	{
		_process.StandardInput.WriteLine (command);
		return Read ();
	}

	/// <summary>
	/// What follows the last time the line was printed.
	/// </summary>
	public string After (string line)
	{
		int at = Log.LastIndexOf (line);
		return at < 0 ? "" : Log.Substring (at + line.Length);
	}

	/// <summary>
	/// Through the logo and the intro to a bullet that has just been fired.
	/// </summary>
	public Game Play ()
	{
		Do ("tap");
		Do ("wait 0.1");
		Do ("tap");
		Do ("wait 0.2");
		return this;
	}

	/// <summary>
	/// The active objects by name, with their position, scale and label text.
	/// </summary>
	public Dictionary<string, Match> Screen ()
	{
		Dictionary<string, Match> shown = new Dictionary<string, Match> ();
		foreach (Match m in Regex.Matches (Do ("show"), "^(\\w+) at \\((\\S+), (\\S+)\\) scale \\((\\S+), (\\S+)\\) angle (\\S+)(?: text \"(.*)\")?$", RegexOptions.Multiline))
		{
			shown[m.Groups[1].Value] = m;
		}
		return shown;
	}

	public static float Number (Match m, int group)
	{
		return float.Parse (m.Groups[group].Value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// How far a shown object is from the character at the origin.
	/// </summary>
	public static float Distance (Match m)
	{
		return MathF.Sqrt (MathF.Pow (Number (m, 2), 2) + MathF.Pow (Number (m, 3), 2));
	}

	public string Text (string name)
	{
		return Screen ()[name].Groups[7].Value;
	}

	/// <summary>
	/// Taps when the bullet's tip is that far from the character, which stands at the origin.
	/// </summary>
	public string TapAtTip (float tip, float speed = Speed)
	{
		Match bullet = Screen ()["Bullet"];
		int frames = (int)MathF.Round ((Distance (bullet) - Number (bullet, 4) / 2 - tip) / (speed / 60));
		Do (string.Format (CultureInfo.InvariantCulture, "wait {0}", (frames - 1) / 60f));
		return Do ("tap");
	}

	/// <summary>
	/// Lets the bullet reach the character and the explosion end.
	/// </summary>
	public void LoseLife ()
	{
		Do ("wait 3.5");
	}

	/// <summary>
	/// Loses the three lives of a new round.
	/// </summary>
	public Game ToGameOver ()
	{
		for (int life = 0; life < 3; life++)
		{
			if (life > 0)
			{
				Do ("tap");
			}
			LoseLife ();
		}
		return this;
	}

	private string Read ()
	{
		StringBuilder text = new StringBuilder ();
		int c;
		while (!(text.Length >= 2 && text.ToString (text.Length - 2, 2) == "> " && (text.Length == 2 || text[text.Length - 3] == '\n')) && (c = _process.StandardOutput.Read ()) >= 0)
		{
			text.Append ((char)c);
		}
		Log += text;
		return text.ToString ();
	}

	public void Dispose ()
	{
		if (!_process.HasExited)
		{
			_process.Kill ();
		}
		File.Delete (Prefs);
	}
}
