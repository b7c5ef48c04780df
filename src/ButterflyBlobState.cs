/*
 * Butterfly blob state that raises the shot-down event when a living blob is stunned with its own
 * colour, and offers FallStun to run the base stun for its own stunTime.
 */
using UnityEngine;
using UnityEngine.Events;

public class ButterflyBlobState : BlobState
{
    [SerializeField] private UnityEvent onBlobShotDown;
    [SerializeField]
    private float stunTime = 3f;

    public override void Stun(float stunTime, AttackColor attackColor)
    {
        if (this.IsAlive && attackColor == this.AttackableColor)
        {
            this.onBlobShotDown.Invoke();
        }
    }

    public void FallStun()
    {
        StartCoroutine(this.ExecuteStun(this.stunTime));
    }
}
