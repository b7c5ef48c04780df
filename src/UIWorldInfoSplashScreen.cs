/*
 * Splash panel that names the current world and level. It is hidden at Awake and is shown, hidden
 * or faded through Show, Hide and Alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWorldInfoSplashScreen : TPA_MonoBehaviour {
    [SerializeField] CanvasGroup rootPanel = null;
    [SerializeField] Text worldInfoLabel = null;

    public float Alpha
    {
        get
        {
            return rootPanel.alpha;
        }
        set
        {
            rootPanel.alpha = value;
        }
    }

    [ContextMenu("Show")]
    public void Show()
    {
        if (rootPanel != null)
        {
            rootPanel.gameObject.SetActive(true);
        }
    }

	[ContextMenu("Hide")]
	public void Hide()
    {
        if (rootPanel != null)
        {
            rootPanel.gameObject.SetActive(false);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Hide();
    }

    protected override void OnLevelLoadComplete()
    {
        // The global level index splits into world and level by LEVELS_PER_WORLD and is shown
        // 1-based: with 10 per world, index 13 gives World 2 - Level 4.
        int world = SceneNavigator.GlobalLoadedLevelIndex / SceneNavigator.LEVELS_PER_WORLD;
        int level = SceneNavigator.GlobalLoadedLevelIndex % SceneNavigator.LEVELS_PER_WORLD;
        worldInfoLabel.text = string.Format("World {0} - Level {1}", world + 1, level + 1);
    }
}
