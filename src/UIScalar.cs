/*
 * Scales its Canvas by a user setting stored as a value from 0 to 1. It runs only on platforms
 * listed in the inspector, or in the editor when that is allowed. Start applies the stored value
 * and subscribes to its Changed event, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScalar : MonoBehaviour {

    [SerializeField, Range(0.5f, 2.0f)] float minScale = 0.5f;
    [SerializeField, Range(0.6f, 2.0f)] float maxScale = 2.0f;

    [Header("Platforms")] [SerializeField] bool isSupportedInEditor = false;
    [SerializeField] RuntimePlatform[] supportedPlatforms;

    SaveKey<float> uiScale;
    Canvas canvas;
    float initialCanvasScale;
    bool isSupportedOnCurrentPlatform;

    void Start() {
        isSupportedOnCurrentPlatform = (Application.isEditor && isSupportedInEditor) || IsSupportedOnPlatform(Application.platform);

        if (isSupportedOnCurrentPlatform) {
            uiScale = SaveKeyCollection.GlobalKeys.uiScale;
            canvas = this.GetComponent<Canvas>();
            initialCanvasScale = canvas.scaleFactor;

            if (!uiScale.IsSet) {
                // The default stores scale 1.0 in normalized form: with min 0.5 and max 2.0, (1.0
                // - 0.5) / 1.5 = 0.333, which Lerp maps back to 1.0.
                uiScale.Value = (Mathf.Clamp(1.0f, minScale, maxScale) - minScale) / (maxScale - minScale);
            }
            UpdateCanvasScale(uiScale.Value);

            uiScale.Changed += UpdateCanvasScale;
        }
    }

    void UpdateCanvasScale(float value) {
        // Scales relative to the factor captured at Start, so repeated changes do not compound.
        canvas.scaleFactor = initialCanvasScale * Mathf.Lerp(minScale, maxScale, value);
        Debug.Log("Canvas scale factor set to " + canvas.scaleFactor, canvas);
    }

    void OnDestroy() {
        if (isSupportedOnCurrentPlatform && uiScale != null) {
            uiScale.Changed -= UpdateCanvasScale;
        }
    }

    bool IsSupportedOnPlatform(RuntimePlatform platform)
    {
        for (int i = 0; i < supportedPlatforms.Length; i++)
        {
            if (supportedPlatforms[i] == platform)
            {
                return true;
            }
        }

        return false;
    }

    void OnValidate() {
        // Keeps at least 0.1 between the bounds, so the normalizing division in Start never
        // divides by zero.
        if (minScale > maxScale - 0.1f) {
            minScale = maxScale - 0.1f;
        }
    }
}
