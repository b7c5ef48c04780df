/*
 * Health and stun handling for the bat blob: a matching-colour stun only raises onBlobShotDown,
 * while the timed stun starts separately when FallStun is called. Damage is scaled up while the
 * bat's AI reports Stunned, and death destroys the collider and body and scatters paint tubes.
 */
using UnityEngine;
using UnityEngine.Events;

public class BatBlobState : BlobState {

    [SerializeField] private float stunnedDamageMultiplier = 1.5f;
    [SerializeField] private float stunTime = 3f;
    [SerializeField] private UnityEvent onBlobShotDown;
    private BatBlobAI batBlobAI;

    public override void Stun(float stunTime, AttackColor attackColor)
    {
        // The stunTime argument is not used; FallStun uses the serialized stunTime.
        if (!IsAlive || attackColor != AttackableColor) return;
        onBlobShotDown.Invoke();
    }

    public void FallStun()
    {
        StartCoroutine(ExecuteStun(stunTime));
    }

    public override bool DealDamage(int damage, AttackColor attackColor)
    {
        // Unlike the base, a wrong colour is not subtracted from the attackable colour.
        if (attackColor != AttackableColor) return false;
        
        int damageDealt = damage;

        if (batBlobAI.BlobStateTYPE == BlobStateType.Stunned)
            damageDealt = Mathf.CeilToInt(stunnedDamageMultiplier * damage);

        CurrentHealth -= damageDealt;
        
        Debug.Log("BatBlob takes " + damageDealt.ToString() + " damage");
        OnBlobDamaged.Invoke();

        if (CurrentHealth <= 0)
        {
            // Time to die
            Destroy(Collider);
            Destroy(rigidBody);

            int paintCount = dropCount;
            // Tubes are split greedily from the last prefab to the first; with Values 1 and 5 in
            // that order and dropCount 7, it spawns one 5 and two 1s.
            for (int i = paintTubePrefabs.Length - 1; i >= 0; --i)
            {
                while (paintCount >= paintTubePrefabs[i].Value)
                {
                    paintCount -= paintTubePrefabs[i].Value;
                    EnemyDropPaintTube.Spawn(paintTubePrefabs[i].gameObject, transform.position + (Vector3)Random.insideUnitCircle);
                }
            }

            OnBlobKilled.Invoke(this);
        }

        return true;
    }

    protected override void Awake()
    {
        base.Awake();
        batBlobAI = GetComponent<BatBlobAI>();
    }
}
