using UnityEngine;

/// <summary>
/// Self destructs after a specified time.
/// </summary>
public class SelfDestructWithDelay : MonoBehaviour
{
	[SerializeField]
	float delay;
	
	// Use this for initialization
	void Start () 
	{	
		// The delay is seconds from Start; 0 destroys the object at the end of the frame.
		Destroy(gameObject, delay);
	}
}
