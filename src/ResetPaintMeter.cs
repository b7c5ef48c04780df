using UnityEngine;

/// <summary>
/// Set the paint meter value to 0 at the start of the scene.
/// </summary>
public class ResetPaintMeter : MonoBehaviour
{
	private void Start()
	{
		// This writes to temporary state when the scene starts.
		SaveSystem.TempState.Set(SaveKeyCollection.PLAYER_PAINT_METER, 0);
	}
}
