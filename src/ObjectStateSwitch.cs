/*
 * Switch whose activation and deactivation invoke UnityEvents assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class ObjectStateSwitch : InteractableSwitch
{
    [Header("Events")]
    [SerializeField]
    private UnityEvent onActivate;
    [SerializeField]
    private UnityEvent onDeactivate;

    protected override void OnActivate()
    {
        onActivate.Invoke();
    }

    protected override void OnDeactivate()
    {
        onDeactivate.Invoke();
    }
}
