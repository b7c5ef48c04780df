/*
 * Reopens a closed paint stream a set delay after it closes. The close callback schedules a target
 * time, and Update calls Open once that time has passed while the stream is still in the Closed
 * state.
 */
using UnityEngine;

[RequireComponent(typeof(PaintStream))]
public class AutoRestartPaintStreamAction : MonoBehaviour
{
    [SerializeField]
    private float restartDelay;

    private PaintStream paintStream;

    private float timeWhenToRestartStream;

    private void Awake()
    {
        paintStream = GetComponent<PaintStream>();

        // A negative time means no restart is scheduled; the > 0 check in Update keeps the stream
        // closed until the first close callback arrives.
        timeWhenToRestartStream = -1.0f;
    }

    private void Update()
    {
        if (paintStream.CurrentState == PaintStream.State.Closed && Time.time >= timeWhenToRestartStream && timeWhenToRestartStream > 0.0f)
        {
            paintStream.Open();
        }
    }

    /// <summary>
    /// Called by the stream's closing animation event.
    /// </summary>
    private void OnPaintStreamClosed()
    {
        timeWhenToRestartStream = Time.time + restartDelay;
    }
}
