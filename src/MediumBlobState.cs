using UnityEngine;

// MediumBlobState is a specific type of blob so it extends BlobState 
public class MediumBlobState : BlobState
{
}
