/*
 * Keeps its GameObject alive across scene loads once it wakes.
 */
using UnityEngine;

namespace AudioMaster
{
	public class DontDestroyOnLoad : MonoBehaviour
	{
		#region Unity functions

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		#endregion
	}
}
