/*
 * Holds text, colour, size and a screen-scaling flag for a label. It runs in edit mode, and Reset
 * fills in defaults when the component is added.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Label : MonoBehaviour
{

    [SerializeField]
    private string label;
    [SerializeField]
    private Color color;
    [SerializeField]
    private float size;
    [SerializeField]
    private bool isScreenScaled;

    private bool clicked;

    // set to defauts when brought into scene
    void Reset()
    {
        label = string.Empty;
        color = Color.white;
        size = 30;
        isScreenScaled = false;
    }
}
