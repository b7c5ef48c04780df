/*
 * Runs the on-screen color buttons that set the player's attack color. ColourButtonEventTrigger
 * callbacks report down, enter, exit and up for each button, and these update shared state.
 * pressedButton is the button first pressed, activatedButton is the one under the pointer, and
 * buttonActivationOrder is the sequence of buttons touched during one press. Update turns a held
 * activated button into repeated long presses, OnColorButtonUp settles quick presses, and sliding
 * red, yellow, blue in order fires the rainbow slide.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UIControls : MonoBehaviour {
    [SerializeField] GameObject rootPanel = null;
    [SerializeField] PlayerState playerState = null;

    [SerializeField] RectTransform leftArrow = null;
    [SerializeField] RectTransform rightArrow = null;
    [SerializeField] RectTransform jumpArrow = null;

    [SerializeField, Tooltip("How long for press to qualify as long")]
    float longPressInterval = 3f;

    [SerializeField, Header("Events")] UnityEvent onQuickPress = null;
    [SerializeField] UnityEvent onLongPress = null;
    [SerializeField] UnityEvent onRainbowSlide = null;

    //Innner operation
    List<int> buttonActivationOrder;
    float timePressStarted;
    int activatedButton;
    int pressedButton;
    bool isAnyButtonPressed;

    void Awake() {
        buttonActivationOrder = new List<int>();
        timePressStarted = 0;
        activatedButton = -1;
        pressedButton = -1;
        isAnyButtonPressed = false;
        InitializeLayout();
    }

    void Update() {
        if (isAnyButtonPressed) {
            // Fires only while the pointer is still on a button, because OnColorButtonExit sets
            // activatedButton to -1. Resetting timePressStarted makes it fire again every
            // longPressInterval seconds, for example every 3 s at the default.
            if (activatedButton >= 0 && Time.time > timePressStarted + longPressInterval) {
                SwitchColor(activatedButton);
                onLongPress.Invoke();
                timePressStarted = Time.time; //Repeat sequence
            }
        }
    }

    public void InitializeLayout() {
        // Each arrow keeps its scene position unless a position was saved under its key.
        if (SaveSystem.GlobalState.Has(SaveKeyCollection.UI_LEFT_ARROW_POSITION)) {
            leftArrow.anchoredPosition = SaveSystem.GlobalState.Get<Vector2>(SaveKeyCollection.UI_LEFT_ARROW_POSITION, Vector2.zero);
        }
        if (SaveSystem.GlobalState.Has(SaveKeyCollection.UI_RIGHT_ARROW_POSITION)) {
            rightArrow.anchoredPosition = SaveSystem.GlobalState.Get<Vector2>(SaveKeyCollection.UI_RIGHT_ARROW_POSITION, Vector2.zero);
        }
        if (SaveSystem.GlobalState.Has(SaveKeyCollection.UI_JUMP_ARROW_POSITION)) {
            jumpArrow.anchoredPosition = SaveSystem.GlobalState.Get<Vector2>(SaveKeyCollection.UI_JUMP_ARROW_POSITION, Vector2.zero);
        }
    }

    void ResetButtons() {
        buttonActivationOrder.Clear();
        timePressStarted = 0;
        activatedButton = -1;
        pressedButton = -1;
        isAnyButtonPressed = false;
    }

    // Whether the first three pressed button are red, yellow and blue
    bool IsActivationOrderValidForRainbowSlide() {
        if (buttonActivationOrder.Count < 3) {
            return false;
        }

        // Each entry must equal its index, so with three entries only [0, 1, 2] passes.
        for (int i = 0; i < buttonActivationOrder.Count; i++) {
            if (buttonActivationOrder[i] != i) {
                return false;
            }
        }

        return true;
    }

    void SwitchColor(int colorIndex) {
        // Any code other than 1 or 2 falls through to red.
        switch (colorIndex) {
            case 2: //Blue
                playerState.SetColor(AttackColor.BLUE);
                break;
            case 1: //Yellow
                playerState.SetColor(AttackColor.YELLOW);
                break;
            case 0: //Red
            default:
                playerState.SetColor(AttackColor.RED);
                break;
        }
    }

    /// <summary>
    /// In this script, colorCode of 0 = red, 1 = yellow, 2 = blue;
    /// </summary>
    public void OnColorButtonDown(ColourButtonEventTrigger colorButton, PointerEventData eventData) {
        // Starts a new press: the pressed button is also the activated one and the first entry of
        // the slide sequence.
        timePressStarted = Time.time;
        activatedButton = colorButton.ColorCode;
        pressedButton = colorButton.ColorCode;
        buttonActivationOrder.Add(colorButton.ColorCode);
        isAnyButtonPressed = true;
    }

    public void OnColorButtonEnter(ColourButtonEventTrigger colorButton, PointerEventData eventData) {
        if (isAnyButtonPressed) {
            // Sliding onto red, or onto any button after three entries, restarts the sequence, so
            // red, yellow, blue can be slid again within one press.
            if (colorButton.ColorCode == 0 || buttonActivationOrder.Count >= 3) {
                buttonActivationOrder.Clear();
            }
            timePressStarted = Time.time;
            activatedButton = colorButton.ColorCode;
            buttonActivationOrder.Add(colorButton.ColorCode);
            if (IsActivationOrderValidForRainbowSlide()) {
                onRainbowSlide.Invoke();
            }
        }
    }

    public void OnColorButtonExit(ColourButtonEventTrigger colorButton, PointerEventData eventData) {
        // The first-pressed button stays selected when the pointer leaves through its top; leaving
        // by any other edge deselects it.
        if (pressedButton >= 0 && colorButton.ColorCode == pressedButton && !colorButton.DidPointerExitThroughTheTop(eventData)) {
            pressedButton = -1; //Deselect pressed button by entering another
        }
        activatedButton = -1;
    }

    public void OnColorButtonUp(ColourButtonEventTrigger colorButton, PointerEventData eventData) {
        // Releasing over the button that is still activated counts as a quick press.
        if (activatedButton >= 0 && activatedButton == colorButton.ColorCode) {
            SwitchColor(activatedButton);
            onQuickPress.Invoke();
        }
        // If the pointer left every button but the pressed one is still selected, its color is
        // applied without any press event.
        if (activatedButton < 0 && pressedButton >= 0) {
            SwitchColor(pressedButton); //To make sure pressed button is the one activated
        }
        ResetButtons();
    }

    public void Show() {
        rootPanel.SetActive(true);
    }

    public void Hide() {
        rootPanel.SetActive(false);
    }
}
