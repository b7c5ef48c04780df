/*
 * Holds one named sound effect's clip, volume, pitch spread and source settings to copy.
 */
using UnityEngine;

namespace AudioMaster
{
	[System.Serializable]
	public class AudioTrack
	{
		public string name;
		public AudioClip clip;
		[Range(0f, 1f)]
		public float volume;
		[Range(0f, 3f)]
		public float pitchVariation;
		public AudioSource audioSettings;
	}
}
