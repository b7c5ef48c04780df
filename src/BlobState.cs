/*
 * Holds a blob's health, the colour it can be hurt by and its stun timing. Damage in the matching
 * colour lowers health and may kill it and drop paint; damage in another colour instead subtracts
 * that colour from the attackable colour, and Update restores the starting colour resetColorDelay
 * seconds after the last change. Colour changes raise AttackColorChanged for listeners such as
 * BlobAI, and stuns run as coroutines that raise onStunBegan and onStunEnded.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class BlobState : TPA_MonoBehaviour {

    #region Inspector
    [SerializeField] protected int startHealth = 1;
    [SerializeField] protected EnemyDropPaintTube[] paintTubePrefabs;
    [SerializeField] protected int dropCount = 1;
    [SerializeField] protected Image healthBarImage;
    [SerializeField] protected BlobClass blobClass;
    [SerializeField] protected AttackColor attackableColor = AttackColor.RED;
    [SerializeField] [Tooltip("Damage trigger used for attacks, assumed to be on the object itself if not assigned")]
    protected DamageTrigger damageTrigger;

    [SerializeField] private float resetColorDelay = 3f;

    [Header("Events")]
    [SerializeField] protected UnityEvent onColorSubstracted;
    [SerializeField] protected UnityEvent onBlobDamaged;
    [SerializeField] protected BlobDeathEvent onBlobKilled;
    [SerializeField] protected UnityEvent onStunBegan;
    [SerializeField] protected UnityEvent onStunEnded;

    [Serializable]
    public class BlobDeathEvent : UnityEvent<BlobState> { }

    public BlobDeathEvent OnBlobKilled => onBlobKilled;

    public UnityEvent OnBlobDamaged => onBlobDamaged;
    #endregion

	#region Public Properties
    public event UnityAction AttackColorChanged;

    public Collider2D Collider { get; private set; }

    public BlobClass Classification => blobClass;

    public int MaxHealth { get; private set; }

    /// <summary>
    /// Health of exactly 0 counts as dead.
    /// </summary>
    protected bool IsAlive => CurrentHealth > 0;

    public int CurrentHealth {
        get => currHealth;
        set {
            currHealth = value;
            if ( healthBarImage != null ) {
                // Fill is the health fraction, e.g. 2 of 4 gives 0.5; multiplying by 1f avoids
                // integer division.
                healthBarImage.fillAmount = currHealth * 1f / MaxHealth;
            }
        }
    }

    public AttackColor AttackableColor
    {
        get => attackableColor;
        set
        {
            // Listeners fire only on an actual change, so assigning the same colour raises
            // nothing.
            if(value != attackableColor)
            {
                attackableColor = value;
                ColorChanged();
            }
        }
    }

    private void ColorChanged()
    {
        AttackColorChanged?.Invoke();
    }

    public virtual void Stun(float stunTime, AttackColor attackColor) {
        // Stuns in a non-matching colour or on a dead blob are ignored.
        if (IsAlive && attackColor == attackableColor) {
            StartCoroutine(ExecuteStun(stunTime));
        }
    }

    public virtual bool DealDamage(int damage, AttackColor attackColor) {
        if (attackColor == AttackableColor) {
            CurrentHealth -= damage;
            onBlobDamaged.Invoke();
            if (CurrentHealth <= 0) {
                // Death disables the collider and freezes the body without destroying them; the
                // object stays until something else removes it.
                Collider.enabled = false;
                rigidBody.isKinematic = true;

                int paintCount = dropCount;
                // Greedy split from the last prefab to the first: with Values 1 and 5 in that
                // order and dropCount 7, it spawns one 5-value tube and two 1-value tubes, each at
                // a random spot within one unit of the blob.
                for (int i = paintTubePrefabs.Length - 1; i >= 0; --i)
                {
                    while (paintCount >= paintTubePrefabs[i].Value)
                    {
                        paintCount -= paintTubePrefabs[i].Value;
                        EnemyDropPaintTube.Spawn(paintTubePrefabs[i].gameObject, transform.position + (Vector3) UnityEngine.Random.insideUnitCircle);
                    }
                }

                onBlobKilled.Invoke(this);
            }
            return true;
        } else {
            AttackColor tempColor = AttackableColor;
            // Success is reported only when SubtractColor actually changed the colour, and each
            // change restarts the reset timer.
            AttackableColor = ColorUtils.SubtractColor(AttackableColor, attackColor);
            if (AttackableColor != tempColor) {
                changingColorTime = Time.time;
                isColorChanged = true;
                onColorSubstracted.Invoke();
                return true;
            }
            return false;
        }
    }

    public void DealDamage(int damage) {
        // Uses the current attackable colour, so this call always takes the health path.
        DealDamage(damage, attackableColor);
    }

	#endregion

	#region Protected Methods
    protected override void Awake()
    {
		base.Awake();
        colorHandler = GetComponent<IBlobColorHandler>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        changingColorTime = 0;
        CurrentHealth = startHealth;
        MaxHealth = startHealth;
        Collider = GetComponent<Collider2D>();
        rigidBody = GetComponent<Rigidbody2D>();

        // The colour at start is what Update reverts to.
        primalColor = AttackableColor;

        // If inspector forgot to assign attack trigger, assume it is based object
        if (!damageTrigger)
        {
            damageTrigger = GetComponent<DamageTrigger>();
        }
	}

    protected override void OnLevelLoadComplete()
    {
        Context.LevelState.RegisterBlob(this);
    }

    protected IEnumerator ExecuteStun(float stunTime)
    {
        // A later stun takes over, so only the latest one ends the stun.
        int stun = ++stunCount;
        // Waiting one frame delays onStunBegan to the next frame.
        yield return null;
        onStunBegan.Invoke();
        yield return new WaitForSeconds(stunTime);
        // Example: a 3 s stun at t=0 and another at t=1: the first ends at t=3 but stunCount is
        // then 2, so only the second raises onStunEnded, at t=4.
        if (stun == stunCount)
            onStunEnded.Invoke();
    }

    protected virtual void Update() {
        // Repeated subtractions keep moving changingColorTime forward, so the colour stays changed
        // while hits keep coming.
        if(isColorChanged && Time.time >= changingColorTime + resetColorDelay) {
            AttackableColor = primalColor;
            isColorChanged = false;
        }
    }
	#endregion

	#region Protected Properties
    protected Rigidbody2D rigidBody;
	#endregion

	#region Private Fields
    private int currHealth;
    private int stunCount;
    private AttackColor primalColor;

    protected float changingColorTime;
    protected SpriteRenderer spriteRenderer;
    protected IBlobColorHandler colorHandler;
    protected bool isColorChanged;
    #endregion
}
