using UnityEngine;

/// <summary>
/// Defines a collectible pickup that unlocks after returning to the hub.
/// </summary>
public class CollectiblePickup : Pickup
{   
  [SerializeField]
  private string collectibleSetID = string.Empty;
  [SerializeField]
  private string collectibleID = string.Empty;  
  [SerializeField]
  private GameObject body = null;

  private bool hasBeenCollected = false;

  private void Start()
  {
    // The body is shown on start.
    Enable();
    hasBeenCollected = false;
    // The unlock is recorded only at the save-progress notification. Picking the item up alone
    // does not unlock it.
    SubscribeNotification("OnSaveProgress", NotificationID.Default);
  }

  protected override void OnPickedUp()
  {
    hasBeenCollected = true;
    Disable();
  }

  private void OnSaveProgress()
  {
    if(hasBeenCollected)       
      CollectibleSystem.UnlockCollectible(collectibleSetID, collectibleID);
  }
}
