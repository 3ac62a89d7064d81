// Stand-in for the Play Games sign-in and leaderboard service of the Android plug-in: the player signs
// in at once, and the boards and the player's best score on each are kept in memory, so every answer
// comes from the calls made before it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
	public int code;
}

public class GooglePlayConnection
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public bool IsConnected { get; private set; }

	public void Connect ()
	{
		IsConnected = true;
		Debug.Log ("Play Games: signed in");
		ActionConnectionResultReceived (new GooglePlayConnectionResult { IsSuccess = true });
	}
}

public enum GPBoardTimeSpan
{
	ALL_TIME
}

public enum GPCollectionType
{
	GLOBAL
}

public class GPScore
{
	public long LongScore;
}

public class GPLeaderBoard
{
	public string Id;
	private GPScore _playerScore = new GPScore ();

	public GPScore GetCurrentPlayerScore (GPBoardTimeSpan timeSpan, GPCollectionType collection)
	{
		return _playerScore;
	}
}

public class GooglePlayResult
{
	public bool IsSucceeded;
	public string Message;
}

public class GP_LeaderboardResult : GooglePlayResult
{
	public GPLeaderBoard Leaderboard;

	public bool isSuccess { get { return IsSucceeded; } }
}

public class GooglePlayManager
{
	public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited;

	private Dictionary<string, GPLeaderBoard> _boards = new Dictionary<string, GPLeaderBoard> ();

	/// <summary>
	/// Succeeds once the player has signed in.
	/// </summary>
	public void LoadLeaderBoards ()
	{
		bool connected = SA_Singleton<GooglePlayConnection>.Instance.IsConnected;
		ActionLeaderboardsLoaded (new GooglePlayResult { IsSucceeded = connected, Message = connected ? "Loaded" : "Not signed in" });
	}

	public GPLeaderBoard GetLeaderBoard (string id)
	{
		if (!_boards.ContainsKey (id))
		{
			_boards[id] = new GPLeaderBoard { Id = id };
		}
		return _boards[id];
	}

	/// <summary>
	/// Keeps the better of the player's scores on the board.
	/// </summary>
	public void SubmitScoreById (string id, long score)
	{
		GPLeaderBoard board = GetLeaderBoard (id);
		GPScore best = board.GetCurrentPlayerScore (GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
		best.LongScore = Math.Max (best.LongScore, score);
		ActionScoreSubmited (new GP_LeaderboardResult { IsSucceeded = true, Message = "Submitted " + score, Leaderboard = board });
	}

	public void ShowLeaderBoard (string name)
	{
		foreach (GPLeaderBoard board in _boards.Values)
		{
			Debug.Log ("Play Games: leaderboard " + name + ", board " + board.Id + ", your best score " + board.GetCurrentPlayerScore (GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore);
		}
	}
}
