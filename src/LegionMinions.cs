/*
 * Container for a legion's little blobs. Start records every LegionBlobLittleAI child and then
 * hides the group until LegionBlobAI activates it on splitting. LegionBlobLittleKilled removes
 * entries from the list. Once the list is empty, Update raises the legion's OnBlobKilled and
 * destroys the parent object.
 */
using System.Collections.Generic;
using UnityEngine;

public class LegionMinions : MonoBehaviour
{

    [SerializeField]
    private GameObject parent;


    [SerializeField]
    private GameObject legionBlob;
    private LegionBlobState legionBlobState;

    private List<LegionBlobLittleAI> blobs;

    // Use this for initialization
    void Start()
    {
        blobs = new List<LegionBlobLittleAI>(GetComponentsInChildren<LegionBlobLittleAI>());

        gameObject.SetActive(false);

        legionBlobState = legionBlob.GetComponent<LegionBlobState>();
        Debug.Log(legionBlobState);
    }

    private bool attackInProgress()
    {
        foreach (LegionBlobLittleAI blob in blobs)
        {
            if(blob.attackInProgress())
            {
                return true;
            }
        }
        return false;
    }

    public void LegionBlobLittleKilled(LegionBlobLittleAI toRemove)
    {
        
        blobs.Remove(toRemove);
    }

	// Update is called once per frame
	void Update ()
    {
        // Checked every frame while the group is active, so the kill event waits until the last
        // little blob has been removed.
        if (blobs.Count == 0)
        {
            legionBlobState.OnBlobKilled.Invoke(legionBlobState);
            Destroy(parent);
        }
    }
}
