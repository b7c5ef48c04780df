/*
 * Keeps hidden note text and an edit stamp; ToString joins them on two lines.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    [SerializeField, HideInInspector]
    private string note;
    [SerializeField, HideInInspector]
    private string dateLastEdited = string.Empty;

    public override string ToString()
    {
        return string.Format("{0}\nLast Edited: {1}", note, dateLastEdited);
    }
}
