/*
 * Names a music clip with its volume and whether and how it repeats.
 */
using UnityEngine;

namespace AudioMaster
{
	[System.Serializable]
	public class MusicTrack
	{
		public string name;
		public AudioClip clip;
		[Range(0.0f, 1.0f)]
		public float volume;
		public bool loop;
		public bool seamlessLoop;
	}
}
