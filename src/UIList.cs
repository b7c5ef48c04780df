/*
 * A Selectable that steps through a list of strings with left and right arrow buttons or left and
 * right navigation, and shows the chosen string in a Text. It also exposes the options as an
 * IList<string> backed directly by the serialized list. Every index change goes through the Value
 * setter, which checks range, refreshes the text and raises onValueChanged. Edits made through the
 * list members touch neither the text nor the index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class UIList : Selectable, IList<string>, IEnumerable {

    [SerializeField] Button leftArrow = null;
    [SerializeField] Button rightArrow = null;
    [SerializeField] Text content = null;
    [SerializeField] int value;
    [SerializeField] List<string> options;

    [SerializeField] private ValueChangedEvent onValueChanged;
    IEnumerator IEnumerable.GetEnumerator()
    {
        return options.GetEnumerator();
    }

    public int Value
    {
        get
        {
            return value;
        }
        set
        {
            // An empty list rejects every index, so Value cannot be set until options exist.
            if (value < 0 || value >= options.Count)
                throw new IndexOutOfRangeException();

            this.value = value;
            UpdateSelection();
            RaiseValueChangedEvent();
        }
    }

    /// <summary>
    /// Code subscribers join the same serialized UnityEvent as inspector listeners, so both receive
    /// each change.
    /// </summary>
    public event UnityAction<int> ValueChanged
    {
        add
        {
            onValueChanged.AddListener(value);
        }
        remove
        {
            onValueChanged.RemoveListener(value);
        }
    }

    public int Count
    {
        get
        {
            return options.Count;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return false;
        }
    }

    public string this[int index]
    {
        get
        {
            return options[index];
        }

        set
        {
            options[index] = value;
        }
    }

    public int IndexOf(string item)
    {
        return this.options.IndexOf(item);
    }

    public void Insert(int index, string item)
    {
        options.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
        this.options.RemoveAt(index);
    }

    public void Add(string item)
    {
        this.options.Add(item);
    }

    public void Clear()
    {
        this.options.Clear();
    }

    public bool Contains(string item)
    {
        return this.options.Contains(item);
    }

    public void CopyTo(string[] array, int arrayIndex)
    {
        this.options.CopyTo(array, arrayIndex);
    }

    public bool Remove(string item)
    {
        return this.options.Remove(item);
    }

    public IEnumerator<string> GetEnumerator()
    {
        return this.options.GetEnumerator();
    }

    protected override void Awake()
    {
        base.Awake();
        leftArrow.onClick.AddListener(SelectPreviousValue);
        rightArrow.onClick.AddListener(SelectNextValue);
        UpdateSelection();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The null checks let teardown go ahead when an arrow reference is unset or its Button is
        // already destroyed.
        if (leftArrow != null)
        {
            leftArrow.onClick.RemoveListener(SelectPreviousValue);
        }
        if (rightArrow != null)
        {
            rightArrow.onClick.RemoveListener(SelectNextValue);
        }
    }

    void SelectNextValue()
    {
        // Stops at the last option instead of wrapping; the setter then updates the text and
        // raises the event.
        if (Value < options.Count - 1)
        {
            Value++;
        }
    }

    void SelectPreviousValue()
    {
        // Stops at index 0 instead of wrapping.
        if (Value > 0)
        {
            Value--;
        }
    }

    void UpdateSelection()
    {
        // When options is not empty, value must index an existing entry.
        if (options.Count > 0)
        {
            content.text = options[value];
        }
        else
        {
            content.text = string.Empty;
        }
    }

    void RaiseValueChangedEvent()
    {
        onValueChanged.Invoke(value);
    }

    public override void OnMove(AxisEventData eventData)
    {
        // An inactive or non-interactable list defers to normal Selectable navigation.
        if (!IsActive() || !IsInteractable())
        {
            base.OnMove(eventData);
            return;
        }

        switch (eventData.moveDir)
        {
            case MoveDirection.Left:
                // Left changes the value only when no selectable lies to the left and a previous
                // option exists; otherwise focus moves as usual.
                if (FindSelectableOnLeft() == null && Value > 0)
                {
                    Value--;
                }
                else
                {
                    base.OnMove(eventData);
                }
                break;
            case MoveDirection.Right:
                // Mirrors the left case against the last index.
                if (FindSelectableOnRight() == null && Value < options.Count - 1)
                {
                    Value++;
                }
                else
                {
                    base.OnMove(eventData);
                }
                break;
            default:
                base.OnMove(eventData);
                break;
        }
    }

    /// <summary>
    /// Concrete subclass so Unity can serialize the UnityEvent&lt;int&gt; field.
    /// </summary>
    [Serializable]
    private class ValueChangedEvent : UnityEvent<int>
    {
    }
}
