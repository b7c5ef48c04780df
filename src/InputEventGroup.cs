using System;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A group of input events: while ReceiveInput is on, each entry's event fires in the frame its
/// named input button goes down. A menu state turns its group on and off with its focus.
/// </summary>
public class InputEventGroup : MonoBehaviour
{
    [Serializable]
    private class InputEvent
    {
        public string inputName;
        public UnityEvent onButtonDown;
    }

    [SerializeField]
    private InputEvent[] inputEvents;

    public bool ReceiveInput { get; set; }

    private void Update()
    {
        if (!ReceiveInput)
        {
            return;
        }
        for (int i = 0; i < inputEvents.Length; i++)
        {
            if (GamepadAdapter.GetButtonDown(inputEvents[i].inputName))
            {
                inputEvents[i].onButtonDown.Invoke();
            }
        }
    }
}
