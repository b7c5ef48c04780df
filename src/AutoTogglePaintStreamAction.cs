/*
 * Alternates a paint stream between open and closed on timers. The open and close callbacks each
 * schedule the next toggle, using onDuration or offDuration, and Update calls Close or Open once
 * that time arrives; in any state other than Opened or Closed, Update does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(PaintStream))]
public class AutoTogglePaintStreamAction : MonoBehaviour
{
    [SerializeField]
    private float onDuration;
    [SerializeField]
    private float offDuration;

    private PaintStream paintStream;

    private float timeWhenToToggleStream;

    private void Awake()
    {
        paintStream = GetComponent<PaintStream>();

        // Negative means no toggle is scheduled, so nothing happens until the stream first reports
        // opening or closing.
        timeWhenToToggleStream = -1.0f;
    }

    private void Update()
    {
        if (Time.time >= timeWhenToToggleStream && timeWhenToToggleStream > 0.0f)
        {
            if (paintStream.CurrentState == PaintStream.State.Opened)
            {
                paintStream.Close();
            }
            else if (paintStream.CurrentState == PaintStream.State.Closed)
            {
                paintStream.Open();
            }
        }
    }

    private void OnPaintStreamOpened()
    {
        timeWhenToToggleStream = Time.time + onDuration;
    }

    private void OnPaintStreamClosed()
    {
        timeWhenToToggleStream = Time.time + offDuration;
    }
}
