global using PRINEFEN_MonoBehaviour = TPA_MonoBehaviour;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the level scripts: subscribes its object to the level notifications and gives the game
/// context of the loaded level.
/// </summary>
public class TPA_MonoBehaviour : MonoBehaviour
{
    protected HashSet<string> notifications;

    protected GameContext Context
    {
        get { return GameContext.Instance; }
    }

    protected virtual void Awake()
    {
        notifications = new HashSet<string>();

        SubscribeNotification("OnLevelLoadComplete", NotificationID.OnLevelLoadComplete);
        SubscribeNotification("OnLevelStarted", NotificationID.OnLevelStarted);
    }

    protected virtual void OnDestroy()
    {
        if (notifications != null && NotificationCenter.Exists)
        {
            foreach (string notification in notifications)
            {
                NotificationCenter.RemoveReceiver(gameObject, notification);
            }
        }
    }

    /// <summary>
    /// The notification calls the method of the same name on this object.
    /// </summary>
    protected void SubscribeNotification(string notification, NotificationID id)
    {
        if (notifications.Add(notification))
        {
            NotificationCenter.AddReceiver(gameObject, notification);
        }
    }

    protected virtual void OnLevelLoadComplete()
    {
    }

    protected virtual void OnLevelStarted()
    {
    }
}
