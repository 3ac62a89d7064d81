using UnityEngine;

/// <summary>
/// AMM settings.
/// </summary>
public class AMMSettings
{
	
	/// <summary>
	/// The current version number of AMM
	/// </summary>
	public const string VERSION_NUMBER = "1.6";

}
