/*
 * View for a cutscene: exposes its images and text line to the controller, toggles visibility
 * through a root transform, and turns presses into events. SkipCutscene, SkipDialogueLine and
 * ShowNextDialogueLine raise OnSkipCutscene, OnSkipLine and OnNextLine and do nothing when no one
 * is subscribed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CutsceneUI : MonoBehaviour
{
    public event UnityAction OnSkipCutscene;
    public event UnityAction OnSkipLine;
    public event UnityAction OnNextLine;

    [SerializeField]
    private RectTransform root;

    [SerializeField]
    private Image background;
    [SerializeField]
    private Image bustImage;
    [SerializeField]
    private Text textLine;
    [SerializeField]
    private Image actionImageLeft;
    [SerializeField]
    private Image actionImageCenter;
    [SerializeField]
    private Image actionImageRight;

    public Image Background
    {
        get
        {
            return background;
        }
    }
    public Image BustImage
    {
        get
        {
            return bustImage;
        }
    }
    public Image ActionImageLeft
    {
        get
        {
            return actionImageLeft;
        }
    }
    public Image ActionImageCenter
    {
        get
        {
            return actionImageCenter;
        }
    }
    public Image ActionImageRight
    {
        get
        {
            return actionImageRight;
        }
    }
    public Text TextLine
    {
        get
        {
            return textLine;
        }
    }
    /// <summary>
    /// Reads the root's own active flag, so it can be true while a parent object is inactive.
    /// </summary>
    public bool IsVisible { get { return root.gameObject.activeSelf; } }

    /// <summary>
    /// Starts hidden; the controller shows it when playback begins.
    /// </summary>
    private void Awake()
    {
        Hide();
    }

    public void Show()
    {
        root.gameObject.SetActive(true);
    }

    public void Hide()
    {
        root.gameObject.SetActive(false);
    }

    /// <summary>
    /// The null check covers the case where no controller has subscribed.
    /// </summary>
    public void SkipCutscene()
    {
        if (OnSkipCutscene != null)
        {
            OnSkipCutscene();
        }
    }

    public void SkipDialogueLine()
    {
        if (OnSkipLine != null)
        {
            OnSkipLine();
        }
    }

    public void ShowNextDialogueLine()
    {
        if (OnNextLine != null)
        {
            OnNextLine();
        }
    }
}
