using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class UIDragImage : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {

    [SerializeField] Vector2 defaultPosition;

    RectTransform rectTransform;
    float snapSize;

    public Vector2 DefaultPosition {
        get { return defaultPosition; }
    }

    public Vector2 AnchoredPosition {
        get { return rectTransform.anchoredPosition; }
    }

    [ContextMenu("Reset Anchored Position")]
    public void ResetPosition() {
        if (rectTransform != null) {
            rectTransform.anchoredPosition = defaultPosition;
        }
        else {
            RectTransform selfRectTransform = GetComponent<RectTransform>();
            selfRectTransform.anchoredPosition = defaultPosition;
        }
    }

    public void SetSnapSize(float snapSize) {
        this.snapSize = snapSize;
    }

    public void SetAnchoredPosition(Vector2 anchoredPosition) {
        if (rectTransform == null) {
            rectTransform = GetComponent<RectTransform>();
        }
        rectTransform.anchoredPosition = anchoredPosition;
    }

    public void OnBeginDrag(PointerEventData eventData) {
        SetDraggedPosition(eventData);
    }

    public void OnDrag(PointerEventData eventData) {
        SetDraggedPosition(eventData);
    }

    public void OnEndDrag(PointerEventData eventData) {
    }

    void SetDraggedPosition(PointerEventData eventData) {
        Vector3 globalMousePosition;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out globalMousePosition)) {
            rectTransform.position = globalMousePosition;

            if (snapSize > 0) {
                Vector2 currentPosition = rectTransform.anchoredPosition;
                currentPosition.x = (float)System.Math.Round(currentPosition.x / snapSize) * snapSize;
                currentPosition.y = (float)System.Math.Round(currentPosition.y / snapSize) * snapSize;
                rectTransform.anchoredPosition = currentPosition;
            }
        }
    }

    void Awake() {
        rectTransform = GetComponent<RectTransform>();
        snapSize = 0f;
    }

#if UNITY_EDITOR
    [ContextMenu("Copy Anchored Position")]
    void CopyAnchoredPosition() {
        RectTransform selfRectTransform = GetComponent<RectTransform>();
        defaultPosition = selfRectTransform.anchoredPosition;
    }
#endif
}
