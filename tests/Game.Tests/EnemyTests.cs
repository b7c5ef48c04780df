/*
 * Drives the blob enemies of the enemy level one type at a time. Level<T> starts the game, loads
 * level 1, waits, fetches a blob of the requested type and can place the player in front of it.
 * Tests then advance time through EngineHost and read the blob's BlobStateTYPE, its BlobState
 * health and colour, and the player's health through GameContext. Damage, stuns and shots go
 * straight through BlobState and the player's controller, so each test checks one blob's reaction
 * without steering the player by keys.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The blobs of the enemy level (world 1, level 2), one per bay; their animation events come from
/// the example's clips, as the animator would send them.
/// </summary>
[Collection("Engine")]
public class EnemyTests
{
    /// <summary>
    /// Read through GameContext on every use, so it refers to the player of the scene currently
    /// loaded.
    /// </summary>
    private static PlayerState Player => GameContext.Instance.PlayerState;

    /// <summary>Starts the enemy level (the player is at the first checkpoint once it has started) and puts the player dx in front of the blob.</summary>
    private static T Level<T>(float? dx = null) where T : BlobAI
    {
        GameRun.Start();
        SceneNavigator.LoadLevel(1);
        EngineHost.RunFor(1.5f);
        // Fetched only after the wait, when the level's objects exist.
        T blob = Object.FindObjectOfType<T>();
        if (dx.HasValue)
        {
            PlaceNear(blob, dx.Value);
        }
        return blob;
    }

    /// <summary>Puts the player on the ground dx in front of the blob (scale x 1 faces left).</summary>
    private static void PlaceNear(BlobAI blob, float dx)
    {
        // Scale x 1 faces left, so subtracting scale × dx places the player dx units along the
        // blob's facing direction. Example: blob at x 10 with scale 1 and dx 3 puts the player at
        // x 7; with scale −1 the player goes to x 13. The y of 0.8 is the standing height on the
        // ground used throughout.
        Player.transform.position = new Vector3(blob.transform.position.x - blob.transform.localScale.x * dx, 0.8f, 0f);
    }

    private static BlobState State(Component blob) => blob.GetComponent<BlobState>();

    /// <summary>Turns the player towards the blob and fires the player's paintball in the blob's colour, as the ranged attack does.</summary>
    private static void Shoot(BlobAI blob)
    {
        // The sign of the gap gives scale x 1 or −1, turning the player to face the blob. The
        // paintball takes the blob's current attackable colour, so it counts as a hit.
        Player.transform.localScale = new Vector3(Mathf.Sign(blob.transform.position.x - Player.transform.position.x), 1f, 1f);
        GameContext.Instance.PlayerController.RangedAttack.Use(Player.transform, State(blob).AttackableColor);
    }

    private static bool Until(System.Func<bool> done, float seconds)
    {
        // Steps one frame at a time until done() holds or the given seconds of frame time have
        // passed. The final call reports whether the condition was met, for callers to assert on.
        // With 0 seconds it only checks.
        for (float t = 0f; t < seconds && !done(); t += EngineHost.FrameTime)
        {
            EngineHost.Step();
        }
        return done();
    }

    // The HUD shows once the level's intro pan is over.
    private static string BlobCount()
    {
        // Waits up to 7 s for the label to appear, then reads its text, a number followed by "x".
        Until(() => GameObject.Find("EnemyCount") != null, 7f);
        return GameObject.Find("EnemyCount").GetComponent<Text>().text;
    }

    [Fact]
    public void MediumBlobPatrolsAndDiesToThePlayersBrushDroppingTubesAndLeavingTheCount()
    {
        var blob = Level<MediumBlobAI>();
        float x = blob.transform.position.x;
        // After one second the blob is patrolling and has left its starting x.
        EngineHost.RunFor(1f);
        Assert.Equal(BlobStateType.Patrolling, blob.BlobStateTYPE);
        Assert.NotEqual(x, blob.transform.position.x);
        string count = BlobCount();

        // The player stands 1 unit left of the blob and 0.3 up, in red. The position is restored
        // after each swing because the blob keeps moving.
        Player.transform.position = blob.transform.position + new Vector3(-1f, 0.3f, 0f);
        Player.SetColor(AttackColor.RED);
        for (int i = 0; i < 2; i++)
        {
            GameContext.Instance.PlayerController.UseMeleeAttack();
            EngineHost.RunFor(0.5f);
            Player.transform.position = blob.transform.position + new Vector3(-1f, 0.3f, 0f);
        }
        Assert.Equal(0, State(blob).CurrentHealth);
        // Two tubes of 1 dropped: on the ground or already picked up.
        Assert.Equal(2, Object.FindObjectsOfType<EnemyDropPaintTube>().Length + Player.PaintMeter.CurrentPaint);
        // Parsing "3x" as 3 means the count must read "2x" after the kill.
        Assert.Equal(int.Parse(count.TrimEnd('x')) - 1 + "x", BlobCount());
        EngineHost.RunFor(1f);
        // Unity's == reports a destroyed object as null, so after one more second the blob is
        // gone.
        Assert.True(blob == null);
    }

    [Fact]
    public void AnotherColourShiftsTheBlobsColourUntilTheResetDelay()
    {
        var blob = Level<KnightBlobAI>();
        var state = State(blob);
        // A yellow hit lands (true) and turns the knight's attackable colour and sprite tint blue.
        // A red hit is then refused and health stays at 3.
        Assert.True(state.DealDamage(1, AttackColor.YELLOW));
        Assert.Equal(AttackColor.BLUE, state.AttackableColor);
        Assert.Equal((Color)ColorUtils.Blue, blob.GetComponent<SpriteRenderer>().color);
        Assert.False(state.DealDamage(1, AttackColor.RED));
        Assert.Equal(3, state.CurrentHealth);
        // After the 3.1 s the colour has become green, and a green hit lands again, taking health
        // to 2.
        EngineHost.RunFor(3.1f);
        Assert.Equal(AttackColor.GREEN, state.AttackableColor);
        Assert.True(state.DealDamage(1, AttackColor.GREEN));
        Assert.Equal(2, state.CurrentHealth);
    }

    [Fact]
    public void KnightBlobChargesThePlayerItSees()
    {
        var blob = Level<KnightBlobAI>(3f);
        // Placed 3 units ahead, the knight sees the player within 0.1 s and charges. Half a second
        // later the player has lost one health.
        EngineHost.RunFor(0.1f);
        Assert.Equal(BlobStateType.Attacking, blob.BlobStateTYPE);
        EngineHost.RunFor(0.5f);
        Assert.Equal(2, Player.CurrentHealth);
    }

    [Fact]
    public void LargeBlobThrowsPaintballsAtThePlayerItSeesAndAgainWhenHurtMidThrow()
    {
        var blob = Level<LargeBlobAI>();
        // It patrols left first, then turns right towards the player.
        Player.transform.position = blob.transform.position + new Vector3(3f, 0.3f, 0f);
        // Over six seconds it patrols left, turns right, sees the player and lands a throw.
        EngineHost.RunFor(6f);
        Assert.Equal(2, Player.CurrentHealth);
        // Hurt during its next throw, it turns to the player and throws again.
        Assert.True(Until(() => blob.BlobStateTYPE == BlobStateType.Attacking, 5f));
        // The blue hit arrives while the throw is under way. The new throw must cost the player a
        // second health within 2 s, then the blob returns to patrol within 1 s.
        State(blob).DealDamage(1, AttackColor.BLUE);
        Assert.True(Until(() => Player.CurrentHealth == 1, 2f));
        Assert.True(Until(() => blob.BlobStateTYPE == BlobStateType.Patrolling, 1f));
    }

    [Fact]
    public void SpeedyBlobRestsAtWaypointsAndTakesLessDamageRunningThanStunned()
    {
        var blob = Level<SpeedyBlobAI>();
        // At 0.7 s it rests at a waypoint, and by 2.7 s it is running again.
        EngineHost.RunFor(0.7f);
        Assert.Equal(BlobStateType.Idle, blob.BlobStateTYPE);
        EngineHost.RunFor(2f);
        Assert.Equal(BlobStateType.Patrolling, blob.BlobStateTYPE);
        var state = State(blob);
        // A 3-point yellow hit while running leaves 2 health, yet after a stun, two frames to take
        // effect, a single point takes it to 0.
        state.DealDamage(3, AttackColor.YELLOW);
        Assert.Equal(2, state.CurrentHealth);
        state.Stun(1f, AttackColor.YELLOW);
        EngineHost.Step(2);
        Assert.Equal(BlobStateType.Stunned, blob.BlobStateTYPE);
        state.DealDamage(1, AttackColor.YELLOW);
        Assert.Equal(0, state.CurrentHealth);
    }

    [Fact]
    public void BludgeonBlobChasesThePlayerAndWhipsHimDown()
    {
        var blob = Level<BludgeonBlobAI>(6f);
        // Six units ahead, it switches to chasing within two frames. Three seconds later a whip
        // has cost the player one health and set the animator's IsKnockedDown flag.
        EngineHost.Step(2);
        Assert.Equal(BlobStateType.Chasing, blob.BlobStateTYPE);
        EngineHost.RunFor(3f);
        Assert.Equal(2, Player.CurrentHealth);
        Assert.True(Player.GetComponent<Animator>().GetBool("IsKnockedDown"));
    }

    [Fact]
    public void CloudBlobPausesToTurnAtAWaypoint()
    {
        var blob = Level<CloudBlobAI>();
        // Records x over 240 frames. Neighbouring equal values are frames without movement, and 15
        // to 20 of them is one pause at a waypoint. A final x above the minimum shows it turned
        // back.
        float[] xs = Enumerable.Range(0, 240).Select(_ => { EngineHost.Step(); return blob.transform.position.x; }).ToArray();
        Assert.InRange(xs.Zip(xs.Skip(1), (a, b) => a == b).Count(still => still), 15, 20);
        Assert.True(xs.Last() > xs.Min());
    }

    [Fact]
    public void BatFiresLaserballsAndWhenShotDownLandsStunnedThenFliesBack()
    {
        var blob = Level<BatBlobAI>(2f);
        // Two units in front, its laserballs hit the player within 4 s.
        Assert.True(Until(() => Player.CurrentHealth < 3, 4f));
        // Behind it the player is out of sight, which ends the burst and straightens it up.
        Player.transform.position += Vector3.right * 4f;
        // An eulerAngles z of 0 means it has levelled out again.
        Assert.True(Until(() => blob.BlobStateTYPE == BlobStateType.Patrolling && blob.transform.eulerAngles.z == 0f, 1f));
        float y = blob.transform.position.y;
        // The player's paintball hurts it and shoots it down.
        Shoot(blob);
        // Within 1.5 s of the hit it has dropped below y 1 and lies stunned. Within 6 s it patrols
        // again within half a unit of its earlier flying height.
        EngineHost.RunFor(1.5f);
        Assert.Equal(BlobStateType.Stunned, blob.BlobStateTYPE);
        Assert.True(blob.transform.position.y < 1f);
        Assert.True(Until(() => blob.BlobStateTYPE == BlobStateType.Patrolling, 6f));
        Assert.InRange(blob.transform.position.y, y - 0.5f, y + 0.5f);
    }

    [Fact]
    public void ButterflyBlobDivesAtThePlayerAndFliesBackAndIsShotDownByAPaintball()
    {
        var blob = Level<ButterflyBlobAI>(2f);
        float y = blob.transform.position.y;
        // Within four seconds its dive has hurt the player, and within four more it is back on
        // patrol near its starting height.
        EngineHost.RunFor(4f);
        Assert.True(Player.CurrentHealth < 3);
        Assert.True(Until(() => blob.BlobStateTYPE == BlobStateType.Patrolling, 4f));
        Assert.InRange(blob.transform.position.y, y - 0.5f, y + 0.5f);
        // The player's paintball hurts it and shoots it down.
        PlaceNear(blob, 2f);
        // Re-placed because the dive moved both, so the shot is fired from 2 units in front.
        Shoot(blob);
        Assert.True(Until(() => blob.BlobStateTYPE == BlobStateType.Falling, 1f));
    }

    [Fact]
    public void GiantBlobsBoomerangComesBackAndHitBackStunsIt()
    {
        var blob = Level<GiantBlobAI>();
        // Five units to its right and 0.7 lower, the player draws a boomerang within 6 s.
        Player.transform.position = blob.transform.position + new Vector3(5f, -0.7f, 0f);
        Assert.True(Until(() => Object.FindObjectOfType<EnemyBoomerang>() != null, 6f));
        var boomerang = Object.FindObjectOfType<EnemyBoomerang>();
        Player.SetColor(AttackColor.BLUE);
        // The player is blue, and the brush's collider is passed to the boomerang's trigger
        // handler as a brush strike would pass it. Within 1 s the returned boomerang has stunned
        // the blob and is destroyed, and a blue hit then leaves it at 2 health.
        boomerang.SendMessage("OnTriggerEnter2D", GameObject.Find("Brush").GetComponent<Collider2D>());
        EngineHost.RunFor(1f);
        Assert.Equal(BlobStateType.Stunned, blob.BlobStateTYPE);
        Assert.True(boomerang == null);
        State(blob).DealDamage(1, AttackColor.BLUE);
        Assert.Equal(2, State(blob).CurrentHealth);
    }

    [Fact]
    public void EachBoomerangPlaysOnlyItsOwnDeath()
    {
        var blob = Level<GiantBlobAI>();
        // Three boomerangs are fired at once. Destroying the middle one removes only it within 0.5
        // s, so each death affects only its own object.
        blob.FireBoomerang();
        blob.FireBoomerang();
        blob.FireBoomerang();
        var boomerangs = Object.FindObjectsOfType<EnemyBoomerang>();
        boomerangs[1].DestroySelf();
        EngineHost.RunFor(0.5f);
        Assert.Equal(new[] { false, true, false }, boomerangs.Select(b => b == null));

        // One that hits on its way back plays its whole death, past the end of its lifetime.
        EngineHost.RunFor(4.4f);
        // By now, 4.9 s after firing, the first is on its way back. Its death is still running 0.2
        // s later and over by 0.4 s.
        boomerangs[0].DestroySelf();
        EngineHost.RunFor(0.2f);
        Assert.False(boomerangs[0] == null);
        EngineHost.RunFor(0.2f);
        Assert.True(boomerangs[0] == null);
    }

    [Fact]
    public void LegionBlobSplitsIntoMinionsThatJumpAtThePlayerAndGoAsOne()
    {
        var blob = Level<LegionBlobAI>(2f);
        // Minions placed under the legion blob come out when it splits.
        blob.transform.parent.Find("LegionMinions").SetParent(blob.transform);
        // One red hit splits it. Within three seconds the legion object is inactive and the
        // minions have hurt the player.
        State(blob).DealDamage(1, AttackColor.RED);
        EngineHost.RunFor(3f);
        Assert.False(blob.gameObject.activeSelf);
        Assert.True(Player.CurrentHealth < 3);
        foreach (var minion in Object.FindObjectsOfType<LegionBlobLittleAI>())
        {
            State(minion).DealDamage(1, AttackColor.RED);
        }
        EngineHost.RunFor(1f);
        // Once each minion has taken a red hit, no active object named Legion remains after one
        // second.
        Assert.True(GameObject.Find("Legion") == null);
    }

    [Fact]
    public void UnstableBlobCyclesColourAndExplodesOnTheWrongOne()
    {
        var blob = Level<UnstableBlobAI>(2f);
        // After 2.1 s its cycle has reached orange. A blue hit is then the wrong colour: it
        // explodes, costing the player one health, and is destroyed within a second.
        EngineHost.RunFor(2.1f);
        Assert.Equal(AttackColor.ORANGE, State(blob).AttackableColor);
        State(blob).DealDamage(1, AttackColor.BLUE);
        Assert.Equal(2, Player.CurrentHealth);
        EngineHost.RunFor(1f);
        Assert.True(blob == null);
    }

    [Fact]
    public void PsychedelicBlobHopsAlongItsPatrolChangingColour()
    {
        var blob = Level<PsychedelicBlobAI>();
        // Over 130 frames, some equal neighbouring x values mark the rests between hops, first and
        // last x differ, and the colour has reached orange.
        float[] xs = Enumerable.Range(0, 130).Select(_ => { EngineHost.Step(); return blob.transform.position.x; }).ToArray();
        Assert.Contains(true, xs.Zip(xs.Skip(1), (a, b) => a == b));
        Assert.NotEqual(xs.First(), xs.Last());
        Assert.Equal(AttackColor.ORANGE, State(blob).AttackableColor);
    }

    [Fact]
    public void ThrownLittleBlobHurtsThePlayerAndSticksWhereItLands()
    {
        var boss = Level<TheMultiplier>();
        Vector3 at = Player.transform.position + new Vector3(4f, 1f, 0f);
        // A little blob from the boss's prefab appears 4 units right and 1 up, thrown left and
        // slightly up with velocity (−300, 50). Within 2 s it has hit the player, landed left of
        // its start and turned kinematic, still red.
        LittleBlobAI.Spawn(boss.littleBlob, at, 1f, AttackColor.RED, 1, 1, new Vector2(-300f, 50f));
        EngineHost.RunFor(2f);
        Assert.Equal(2, Player.CurrentHealth);
        var little = Object.FindObjectsOfType<LittleBlobAI>().First(b => b.transform.position.x < at.x);
        Assert.True(little.GetComponent<Rigidbody2D>().isKinematic);
        Assert.Equal(AttackColor.RED, State(little).AttackableColor);
    }

    [Fact]
    public void TheMoverWhipsThePlayerAndChangesColourAsItsHealthFalls()
    {
        var blob = Level<TheMover>(2f);
        EngineHost.RunFor(3f);
        Assert.True(Player.CurrentHealth < 3);
        // Five red points shift it to yellow, and eight yellow points more shift it to blue.
        State(blob).DealDamage(5, AttackColor.RED);
        Assert.Equal(AttackColor.YELLOW, State(blob).AttackableColor);
        State(blob).DealDamage(8, AttackColor.YELLOW);
        Assert.Equal(AttackColor.BLUE, State(blob).AttackableColor);
    }

    [Fact]
    public void TheMultiplierJumpsOntoThePlatformOnItsPathAndThrowsLittleBlobs()
    {
        var boss = Level<TheMultiplier>();
        // The player stands 14 units to its right. Over 300 frames, a peak y above 3 shows the
        // jump onto the platform, and more than one little blob shows the throws.
        Player.transform.position = boss.transform.position + new Vector3(14f, -0.2f, 0f);
        float top = 0f;
        for (int i = 0; i < 300; i++)
        {
            EngineHost.Step();
            top = Mathf.Max(top, boss.transform.position.y);
        }
        Assert.True(top > 3f);
        Assert.True(Object.FindObjectsOfType<LittleBlobAI>().Length > 1);
    }

    [Fact]
    public void TheSpitterSpitsThreePaintballsAtLowHealthAndOnceKilledStaysDead()
    {
        var boss = Level<TheSpitter>();
        Player.transform.position = boss.transform.position + new Vector3(6f, -0.2f, 0f);
        // 18 red points bring it to low health, and within 3 s exactly three enemy paintballs
        // exist at once.
        State(boss).DealDamage(18, AttackColor.RED);
        EngineHost.RunFor(3f);
        Assert.Equal(3, Object.FindObjectsOfType<EnemyPaintball>().Length);
        // Hurt and killed while a paintball's stun runs, it goes chasing and spitting when the stun
        // ends, but its death plays on and it is removed.
        var state = State(boss);
        // Every hit uses its current attackable colour, so each one lands whatever colour it is
        // showing.
        state.DealDamage(6, state.AttackableColor);
        state.Stun(1f, state.AttackableColor);
        EngineHost.RunFor(0.3f);
        state.DealDamage(3, state.AttackableColor);
        state.DealDamage(3, state.AttackableColor);
        EngineHost.RunFor(1.5f);
        Assert.True(boss == null);
    }
}
