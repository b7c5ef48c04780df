/*
 * Shows a running frame rate and average frame time in a UI text, refreshed once at least
 * updateInterval seconds of real time have built up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DebugDisplay : MonoBehaviour
{
    [SerializeField]
    private Text label;

    [SerializeField]
    private float updateInterval = 0.05f;

    /// <summary>
    /// Unity runs this as a coroutine for the component's lifetime. It sums unscaled time per
    /// frame, so changes to the time scale do not affect the reading.
    /// </summary>
    private IEnumerator Start()
    {
        var startTime = Time.realtimeSinceStartup;
        var frames = 0;
        var delta = 0f;

        while (true)
        {
            yield return null;

            delta += Time.realtimeSinceStartup - startTime;
            ++frames;
            startTime = Time.realtimeSinceStartup;

            if (delta >= updateInterval)
            {
                // Averages over the window. For example, 0.06 s over 3 frames gives 0.02 s, shown
                // as 20.00 ms and 50.00 fps.
                var deltaTime = delta / frames;
                var fps = 1f / deltaTime;

                deltaTime *= 1000f;

                label.text = string.Format("{1} fps ({0} ms)", deltaTime.ToString("#0.00"), fps.ToString("#0.00"));
                delta = 0f;
                frames = 0;
            }
        }
    }
}
