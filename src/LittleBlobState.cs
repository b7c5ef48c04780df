/*
 * Adds nothing to BlobState; it only gives little blobs a distinct component type.
 */
using UnityEngine;

public class LittleBlobState : BlobState
{
}
