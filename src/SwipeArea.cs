/*
 * Turns a single touch inside this RectTransform into swipe events. Each frame UpdateTouchInput
 * follows one finger from its Began phase inside the area to its Ended phase. ProcessSwipe then
 * measures the screen-space displacement and invokes the direction events set in the inspector.
 * The swipe state in isSwiping, touchID and swipeStartPos is shared with UpdateMouseInput, which
 * follows the same press-and-release pattern for mouse button 0.
 */
using UnityEngine;
using UnityEngine.Events;

public class SwipeArea : MonoBehaviour {
    [SerializeField] Canvas canvas;
    [SerializeField] bool horizontal;
    [SerializeField] bool vertical;
    [SerializeField] float minSwipeDistance;

    [SerializeField] UnityEvent swipeUp;
    [SerializeField] UnityEvent swipeDown;
    [SerializeField] UnityEvent swipeLeft;
    [SerializeField] UnityEvent swipeRight;

    private RectTransform rectTransform;
    private Vector2 swipeStartPos;
    /// <summary>
    /// fingerId of the tracked touch, or -1 while no swipe is tracked.
    /// </summary>
    private int touchID;
    private bool isSwiping;

    void Awake() {
        rectTransform = GetComponent<RectTransform>();
        swipeStartPos = Vector2.zero;
        isSwiping = false;
        touchID = -1;
    }

    void Update() {
        UpdateTouchInput();
    }

    void UpdateMouseInput() {
        if (TeamUtility.IO.InputManager.GetMouseButtonDown(0)) {
            float width = rectTransform.rect.width * canvas.scaleFactor;
            float height = rectTransform.rect.height * canvas.scaleFactor;

            Vector2 mouseLocalPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, TeamUtility.IO.InputManager.mousePosition, null, out mouseLocalPos);

            // The local point must lie between zero and the scaled width and height for the press
            // to start a swipe; a press elsewhere leaves isSwiping unchanged.
            if (mouseLocalPos.x >= 0 && mouseLocalPos.y >= 0 && mouseLocalPos.x <= width && mouseLocalPos.y <= height) {
                isSwiping = true;
                swipeStartPos = TeamUtility.IO.InputManager.mousePosition;
            }
        }
        else if (isSwiping && TeamUtility.IO.InputManager.GetMouseButtonUp(0)) {
            isSwiping = false;
            ProcessSwipe(swipeStartPos, TeamUtility.IO.InputManager.mousePosition);
        }
    }

    void UpdateTouchInput() {
        for (int i = 0; i < TeamUtility.IO.InputManager.touchCount; ++i) {
            // A single swipe is tracked at a time and starts only inside this area; new touches are
            // ignored until the tracked finger ends.
            if (!isSwiping && TeamUtility.IO.InputManager.touches[i].phase == TouchPhase.Began && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, TeamUtility.IO.InputManager.touches[i].position, null)) {
                swipeStartPos = TeamUtility.IO.InputManager.touches[i].position;
                touchID = TeamUtility.IO.InputManager.touches[i].fingerId;
                isSwiping = true;
            }
            else if (isSwiping && TeamUtility.IO.InputManager.touches[i].phase == TouchPhase.Ended && TeamUtility.IO.InputManager.touches[i].fingerId == touchID) {
                ProcessSwipe(swipeStartPos, TeamUtility.IO.InputManager.touches[i].position);
                touchID = -1;
                isSwiping = false;
            }
            else if (isSwiping && TeamUtility.IO.InputManager.touches[i].phase == TouchPhase.Canceled && TeamUtility.IO.InputManager.touches[i].fingerId == touchID) {
                // A cancelled touch ends the swipe without firing it.
                touchID = -1;
                isSwiping = false;
            }
        }
    }

    /// <summary>
    /// Each axis is tested on its own, so with both axes enabled a diagonal swipe can fire one
    /// horizontal and one vertical event. Example: start (100, 100), end (250, 130),
    /// minSwipeDistance 100: dx 150 fires swipeRight, and dy 30 fires nothing.
    /// </summary>
    void ProcessSwipe(Vector2 swipeStartPos, Vector2 swipeEndPos) {
        if (horizontal && Mathf.Abs(swipeEndPos.x - swipeStartPos.x) >= minSwipeDistance) {
            // Ties count as positive, so with minSwipeDistance 0 a release at the start point
            // fires swipeRight, and also swipeUp when vertical is on.
            if (swipeEndPos.x >= swipeStartPos.x) {
                swipeRight.Invoke();
            }
            else {
                swipeLeft.Invoke();
            }
        }

        if (vertical && Mathf.Abs(swipeEndPos.y - swipeStartPos.y) >= minSwipeDistance) {
            if (swipeEndPos.y >= swipeStartPos.y) {
                swipeUp.Invoke();
            }
            else {
                swipeDown.Invoke();
            }
        }
    }
}
