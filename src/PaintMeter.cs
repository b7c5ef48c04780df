/*
 * Tracks the player's paint between 0 and maxPaint. Start restores it from temporary save state,
 * and OnDestroy writes it back, so the amount carries across scenes. Add and Deplete do nothing
 * until level progress reaches requiredProgress. The CurrentPaint setter clamps the value and
 * raises Changed only when it actually changes. Initialized fires at the end of Start.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class PaintMeter : MonoBehaviour
{
    public event UnityAction<PaintMeter> Initialized;
    public event UnityAction<PaintMeter> Changed;

    [FormerlySerializedAs("comboMax")]
    [SerializeField]
    private int maxPaint = 0;

    [SerializeField, Range(0, 80)]
    private int requiredProgress = 0;

    private int currentPaint = 0;
    private int currentProgress = 0;

    public int MaxPaint
    {
        get { return maxPaint; }
    }

    public float FillAmount
    {
        // Example: 3 of 12 gives 0.25. With maxPaint 0 this divides zero by zero and yields NaN.
        get { return (float)currentPaint / (float)maxPaint; }
    }

    public bool IsFull
    {
        get { return currentPaint == maxPaint; }
    }

    public bool IsUnlocked
    {
        get { return currentProgress >= requiredProgress; }
    }

    public int CurrentPaint
    {
        get { return currentPaint; }
        private set
        {
            // Clamping comes before the comparison, so adding to a full meter raises no Changed.
            value = Mathf.Clamp(value, 0, maxPaint);

            if (value != currentPaint)
            {
                currentPaint = value;

                if (Changed != null)
                {
                    Changed(this);
                }
            }
        }
    }

    public void Add(int amount)
    {
        // A locked meter ignores the call, and so does a zero or negative amount.
        if (currentProgress >= requiredProgress)
        {
            if (CurrentPaint < maxPaint && amount > 0)
            {
                // Example: max 10, paint 8, add 5 gives 10.
                CurrentPaint = Mathf.Min(CurrentPaint + amount, maxPaint);
            }
        }
    }

    public void Deplete(int amount)
    {
        if (currentProgress >= requiredProgress)
        {
            if (CurrentPaint > 0 && amount > 0)
            {
                CurrentPaint = Mathf.Max(CurrentPaint - amount, 0);
            }
        }
    }

    private void Start()
    {
        // The restored value goes through the setter before progress is loaded, so it applies even
        // to a locked meter, and Changed can fire before Initialized.
        CurrentPaint = SaveSystem.TempState.Get<int>(SaveKeyCollection.PLAYER_PAINT_METER, 0);
        currentProgress = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);
        currentProgress = Mathf.Max(currentProgress, SceneNavigator.GlobalLoadedLevelIndex);

        if (Initialized != null)
        {
            Initialized(this);
        }
    }

    private void OnDestroy()
    {
        if (SaveSystem.Exists)
        {
            SaveSystem.TempState.Set(SaveKeyCollection.PLAYER_PAINT_METER, CurrentPaint);
        }
    }
}
