/*
 * Gates a melee attack behind a cooldown, level progress and the trigger not already being active.
 * OnInitialize must run first to load progress and subscribe to the trigger's hit event. OnBegin
 * starts the sound, trigger and slash animation, and OnEnd switches the trigger off.
 */
using AudioMaster;
using System;
using UnityEngine;

[Serializable]
public class MeleeAttack
{
    [SerializeField]
    private PlayerMeleeTrigger meleeTrigger = null;

    [SerializeField]
    private Animator slashAnimator = null;

    [SerializeField]
    private float cooldown = 0.0f;

    [SerializeField, Range(0, 80)]
    private int requiredProgress = 0;

    [SerializeField]
    private string attackSound = null;

    private AudioMaster.SoundEffectHandle attackSoundHandle = null;

    public bool CanUse
    {
        // Example: cooldown 0.5 and last use at 10.0 allow the next attack from Time.time 10.5 on.
        get { return !IsEnabled && Time.time >= lastUseTime + cooldown && currentProgress >= requiredProgress; }
    }

    public bool IsEnabled
    {
        get { return meleeTrigger.IsEnabled; }
    }

    private float lastUseTime = 0.0f;
    private int currentProgress = 0;

    public void OnInitialize()
    {
        currentProgress = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);
        // Saved progress 3 while in level index 5 gives 5.
        currentProgress = Mathf.Max(currentProgress, SceneNavigator.GlobalLoadedLevelIndex);
        meleeTrigger.HitEnemy += OnHitEnemy;
    }

    private void OnHitEnemy()
    {
        // The handle is null before the first attack and after OnEnd, so a hit then stops nothing.
        if (attackSoundHandle != null && attackSoundHandle.IsValid)
        {
            attackSoundHandle.Stop();
        }
    }

    public void OnBegin()
    {
        if (CanUse)
        {
            attackSoundHandle = AudioManager.PlaySound(attackSound);
            lastUseTime = Time.time;
            meleeTrigger.OnAttackBegin();
            slashAnimator.SetTrigger("Slash");
        }
    }

    public void OnEnd(bool forced = false)
    {
        attackSoundHandle = null;
        meleeTrigger.OnAttackEnd();

        if (forced)
        {
            // Only a forced end interrupts the slash animation.
            slashAnimator.SetTrigger("Stop");
        }
    }

    public void SetDamageBonus(int damageBonus)
    {
        meleeTrigger.DamageBonus = damageBonus;
    }
}
