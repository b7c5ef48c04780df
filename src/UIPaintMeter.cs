/*
 * Mirrors a PaintMeter in a fill image. It stays hidden until the meter's Initialized event shows
 * it if unlocked, then eases toward the meter's fill each frame and pulses while the paint is
 * full.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class UIPaintMeter : MonoBehaviour {
    [FormerlySerializedAs("comboMeter")]
    [SerializeField] PaintMeter paintMeter = null;
    [SerializeField] Image fill = null;
    [SerializeField] float fillSpeed;
    [SerializeField] float blinkSpeed;

    float blink;

    void Awake() {
        gameObject.SetActive(false);

        fill.fillAmount = 0;
        blink = 0;
        paintMeter.Initialized += obj => {
            gameObject.SetActive(paintMeter.IsUnlocked);
            fill.fillAmount = paintMeter.FillAmount;
            blink = 0;
        };
    }

    void Update() {
        // Moves a fillSpeed * deltaTime fraction of the remaining gap each frame.
        fill.fillAmount = Mathf.Lerp(fill.fillAmount, paintMeter.FillAmount, fillSpeed * Time.deltaTime);

        if (paintMeter.CurrentPaint == paintMeter.MaxPaint) {
            Color color = fill.color;
            blink += blinkSpeed * Time.deltaTime;
            if (blink > 360)
                blink -= 360;
            // Alpha swings between 0.5 and 1.5 as blink advances; blink wraps by 360 to stay
            // bounded.
            color.a = Mathf.Abs(Mathf.Cos(blink)) + 0.5f;
            fill.color = color;
        }
        else {
            fill.color = Color.white;
            blink = 0;
        }
    }
}
