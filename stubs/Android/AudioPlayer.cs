// Stand-in for the audio player plug-in: there is no sound device here, so it prints the clip's name.
using UnityEngine;

namespace Rennetro
{
	public class AudioPlayer
	{
		public static readonly AudioPlayer Instance = new AudioPlayer ();

		public void Play (string clip)
		{
			Debug.Log ("Sound: " + clip);
		}
	}
}
