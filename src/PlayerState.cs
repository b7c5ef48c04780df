using UnityEngine;

/// <summary>
/// The player's health, colour and paint. A death tells the level state, which respawns the player
/// at the furthest checkpoint reached.
/// </summary>
[RequireComponent(typeof(PlayerController))]
public class PlayerState : MonoBehaviour
{
    /// <summary>
    /// While on, damage is ignored; a kill zone still kills.
    /// </summary>
    public static bool GodMode { get; set; }

    [SerializeField]
    private int maxHealth = 3;

    [SerializeField]
    private AttackColor attackColor = AttackColor.RED;

    [SerializeField]
    private PaintMeter paintMeter = null;

    private PlayerController playerController;
    private int currentHealth;

    public bool IsAlive
    {
        get { return currentHealth > 0; }
    }

    public int CurrentHealth
    {
        get { return currentHealth; }
    }

    /// <summary>
    /// The scene's hearts plus the extra hearts of the health perks.
    /// </summary>
    public int MaxHealth { get; private set; }

    public bool IsAtMaxHealth
    {
        get { return currentHealth >= MaxHealth; }
    }

    public AttackColor AttackColor
    {
        get { return attackColor; }
    }

    public PaintMeter PaintMeter
    {
        get { return paintMeter; }
    }

    private void Awake()
    {
        playerController = GetComponent<PlayerController>();
        MaxHealth = maxHealth + SaveSystem.Session.Get<int>(SaveKeyCollection.PERKS_EXTRA_HEARTS, 0);
        currentHealth = MaxHealth;
    }

    public void Heal(int amount)
    {
        if (IsAlive && amount > 0)
        {
            currentHealth = Mathf.Min(currentHealth + amount, MaxHealth);
        }
    }

    public void DealDamage(int damage)
    {
        if (IsAlive && !GodMode && damage > 0)
        {
            currentHealth = Mathf.Max(currentHealth - damage, 0);

            if (!IsAlive)
            {
                OnDied();
            }
        }
    }

    public void Kill()
    {
        if (IsAlive)
        {
            currentHealth = 0;
            OnDied();
        }
    }

    /// <summary>
    /// Called by the level state once the player has been moved to the checkpoint.
    /// </summary>
    public void Respawn()
    {
        currentHealth = MaxHealth;
        playerController.OnRespawned();
    }

    public void SetColor(AttackColor color)
    {
        attackColor = color;
    }

    /// <summary>
    /// Red, yellow, blue, then red again; the colour buttons use the same order.
    /// </summary>
    public void CycleColorRight()
    {
        attackColor = attackColor == AttackColor.RED ? AttackColor.YELLOW : attackColor == AttackColor.YELLOW ? AttackColor.BLUE : AttackColor.RED;
    }

    public void CycleColorLeft()
    {
        attackColor = attackColor == AttackColor.BLUE ? AttackColor.YELLOW : attackColor == AttackColor.YELLOW ? AttackColor.RED : AttackColor.BLUE;
    }

    /// <summary>
    /// Each paint tube is one unit of paint.
    /// </summary>
    public void GivePaintTubes(int count)
    {
        paintMeter.Add(count);
    }

    private void OnDied()
    {
        LevelState levelState = GameContext.Instance.LevelState;
        levelState.OnPlayerDied();
        levelState.RespawnPlayer();
    }
}
