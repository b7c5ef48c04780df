using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends a named notification to every object that asked for it: the method of that name is called
/// on the object's scripts. Created on first use and kept across scene loads.
/// </summary>
public class NotificationCenter : MonoBehaviour
{
    private static NotificationCenter instance;

    private readonly Dictionary<string, List<GameObject>> receivers = new Dictionary<string, List<GameObject>>();

    public static bool Exists
    {
        get { return instance != null; }
    }

    private static NotificationCenter Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("NotificationCenter");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<NotificationCenter>();
            }
            return instance;
        }
    }

    public static void AddReceiver(GameObject receiver, string notification)
    {
        List<GameObject> list;
        if (!Instance.receivers.TryGetValue(notification, out list))
        {
            list = new List<GameObject>();
            instance.receivers[notification] = list;
        }
        if (!list.Contains(receiver))
        {
            list.Add(receiver);
        }
    }

    public static void RemoveReceiver(GameObject receiver, string notification)
    {
        List<GameObject> list;
        if (Instance.receivers.TryGetValue(notification, out list))
        {
            list.Remove(receiver);
        }
    }

    /// <summary>
    /// Objects destroyed since they subscribed are dropped.
    /// </summary>
    public static void Dispatch(string notification, bool requireReceiver)
    {
        List<GameObject> list;
        if (!Instance.receivers.TryGetValue(notification, out list))
        {
            return;
        }
        list.RemoveAll(receiver => receiver == null);
        foreach (GameObject receiver in list.ToArray())
        {
            if (receiver != null)
            {
                receiver.SendMessage(notification, requireReceiver ? SendMessageOptions.RequireReceiver : SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
