/*
 * Copies the target's position onto this object each frame; with a null target the object stays
 * put.
 */
using UnityEngine;

namespace AudioMaster
{
	public class FollowTransform : MonoBehaviour
	{
		#region Unity functions

		private void Update()
		{
			if (Target != null)
			{
				transform.position = Target.position;
			}
		}

		#endregion

		public Transform Target { get; set; }
	}
}
