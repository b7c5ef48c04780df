/*
 * Shows player health as fillable images, easing toward current health at 10 units per second.
 */
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UIHealthBar : MonoBehaviour {

    [SerializeField] PlayerState playerState = null;
    [SerializeField] Image[] healthImages = null;

    float healthFill;

    void Start() {
        healthFill = playerState.CurrentHealth;
    }

    void Update() {
        healthFill = Mathf.MoveTowards(healthFill, playerState.CurrentHealth, Time.deltaTime * 10);

        for (int i = 0; i < healthImages.Length; i++) {
            // Image i shows the part of healthFill above i: at 2.5, images 0 and 1 are full, image
            // 2 is half and the rest are empty; slots at or past MaxHealth are hidden.
            healthImages[i].fillAmount = Mathf.Clamp01(healthFill - i);
            healthImages[i].transform.parent.gameObject.SetActive(i < playerState.MaxHealth);
        }
    }
}
