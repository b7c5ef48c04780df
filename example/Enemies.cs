using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PathFinding;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using A = PathFinding.Node.AIAction;

/// <summary>
/// The enemies as a level scene holds them: one of each blob with its components, serialized fields
/// and event wiring, the projectile and paint-tube prefabs, and the waypoint graph that the two
/// bosses' A* paths run over. Each enemy stands in a bay of its own on a ground strip (layer 22).
/// </summary>
public static partial class Scenes
{
    private const float Bay = 24f;

    public const string EnemyLevel = "World_1_Level_2";

    private static void RegisterEnemyLevel()
    {
        EngineHost.RegisterScene(EnemyLevel, BuildEnemyLevel);
    }

    /// <summary>
    /// World 1, level 2: the player starts at x 0; the spitter boss has the bay west of the start,
    /// and one of each other enemy stands in a bay of its own, 24 units wide, from x 8 eastwards,
    /// with a checkpoint where each bay begins; the portal is past the last bay.
    /// </summary>
    private static void BuildEnemyLevel()
    {
        AddLevelSetup(new Vector2(-5f - Bay - 4f, -10f), new Vector2(16f + 15 * Bay, 20f), new Vector3(12f + 15 * Bay, 1f, 0f), PortalDirection.Left);
        var settings = new GameObject("ColorMaskSettings").AddComponent<ColorMaskSettings>();
        EngineHost.SetField(settings, "levelBottomLeft", new Vector2(-5f - Bay - 4f, -10f));
        EngineHost.SetField(settings, "levelTopRight", new Vector2(16f + 15 * Bay, 20f));
        Ground("GroundWest", new Vector2(-5f - Bay, -1f), new Vector2(8f, 0f));
        Spitter(new Vector2(-5f - Bay / 2f, 0f));
        PlayerParts.AddCheckpoint("Checkpoint0", 0, new Vector2(0f, 0.8f));
        // The blue painter's three paintings, between the start and the first bay.
        for (int i = 1; i <= 3; i++)
        {
            var painting = PlayerParts.AddPickup<CollectiblePickup>("BlueCollectible" + i, new Vector2(1f + 2f * i, 0.5f));
            EngineHost.SetField(painting, "collectibleSetID", "BlueSet");
            EngineHost.SetField(painting, "collectibleID", "Blue" + i);
        }
        PlaceEnemies(8f, 0f);
        for (int i = 1; i < 15; i++)
        {
            PlayerParts.AddCheckpoint("Checkpoint" + i, i, new Vector2(8f + i * Bay + 1f, 0.8f));
        }
    }

    /// <summary>
    /// Places one of each enemy but the spitter, bay after bay to the right of x, on ground whose top
    /// is at y.
    /// </summary>
    private static void PlaceEnemies(float x, float y)
    {
        Ground("EnemyGround", new Vector2(x, y - 1f), new Vector2(x + 15 * Bay + 8f, y));
        Func<Vector2, BlobAI>[] kinds = { Medium, Large, Speedy, Bludgeon, Cloud, Knight, Bat, Butterfly, Giant, Legion, Unstable, Psychedelic, Little, Mover, Multiplier };
        for (int i = 0; i < kinds.Length; i++)
        {
            kinds[i](new Vector2(x + i * Bay + Bay / 2f, y));
        }
    }

    // ---------------- The blob kinds (at = the middle of the bay, on the ground) ----------------

    public static MediumBlobAI Medium(Vector2 at)
    {
        return Blob<MediumBlobAI, MediumBlobState>("MediumBlob", at, AttackColor.RED, 2, BlobClass.Medium, 4f);
    }

    public static LargeBlobAI Large(Vector2 at)
    {
        var ai = Blob<LargeBlobAI, BlobState>("LargeBlob", at, AttackColor.BLUE, 3, BlobClass.Large, 4f,
            Clip("isThrowing", 0.4f, "FirePaintball", 0.8f, "SwitchToPatrolling"),
            Clip("isHurt", 0.3f, "OnHurtAnimationCompleated"));
        ai.paintball = Projectile<EnemyPaintball>("EnemyPaintball");
        return ai;
    }

    public static SpeedyBlobAI Speedy(Vector2 at)
    {
        return Blob<SpeedyBlobAI, SpeedyBlobState>("SpeedyBlob", at, AttackColor.YELLOW, 4, BlobClass.Speedy, 6f);
    }

    public static BludgeonBlobAI Bludgeon(Vector2 at)
    {
        return Blob<BludgeonBlobAI, BlobState>("BludgeonBlob", at, AttackColor.RED, 3, BlobClass.Bludgeon, 4f,
            Clip("isAttacking", 0.4f, "WhipAttack", 0.8f, "SwitchToPatrolling"));
    }

    public static CloudBlobAI Cloud(Vector2 at)
    {
        return Blob<CloudBlobAI, BlobState>("CloudBlob", at, AttackColor.YELLOW, 2, BlobClass.Cloud, 4f,
            Clip("isAttacking", 0.4f, "WhipAttack", 0.8f, "SwitchToPatrolling"),
            Clip("isIdle", 0.3f, "OnFlipAnimationComplited"));
    }

    public static KnightBlobAI Knight(Vector2 at)
    {
        return Blob<KnightBlobAI, BlobState>("KnightBlob", at, AttackColor.GREEN, 3, BlobClass.Knight, 4f,
            Clip("isAttacking", 0.1f, "ChargeBegin", 0.5f, "ChargeAttack", 0.9f, "ChargeEnd"),
            Clip("isTurning", 0f, "TurnBegin", 0.3f, "TurnEnd"));
    }

    /// <summary>Flies 3 units up; a solid child collider with a BlobFallTrigger lands it when shot down.</summary>
    public static BatBlobAI Bat(Vector2 at)
    {
        var ai = Blob<BatBlobAI, BatBlobState>("BatBlob", at + Vector2.up * 3f, AttackColor.RED, 4, BlobClass.Bat, 4f,
            Clip("isAttacking", 0.3f, "FirePaintball", 0.6f, "OnAttackingAnimationCompleted"),
            Clip("isTakingOff", 0.5f, "OnTakeOffAnimationCompleted"));
        EngineHost.SetField(ai, "laserball", Projectile<EnemyLaserball>("EnemyLaserball"));
        EngineHost.SetField(ai, "obstaclesMask", (LayerMask)(1 << GroundLayer));
        var state = ai.GetComponent<BatBlobState>();
        EngineHost.SetField(state, "onBlobShotDown", Event(ai.OnShotDown));
        FallTrigger(ai, state.FallStun);
        return ai;
    }

    public static ButterflyBlobAI Butterfly(Vector2 at)
    {
        var ai = Blob<ButterflyBlobAI, ButterflyBlobState>("ButterflyBlob", at + Vector2.up * 3f, AttackColor.YELLOW, 4, BlobClass.Butterfly, 4f,
            Clip("isTakingOff", 0.5f, "OnTakeOffAnimationCompleted"));
        EngineHost.SetField(ai, "obstaclesMask", (LayerMask)(1 << GroundLayer));
        var state = ai.GetComponent<ButterflyBlobState>();
        EngineHost.SetField(state, "onBlobShotDown", Event(ai.OnShotDown));
        FallTrigger(ai, state.FallStun);
        return ai;
    }

    /// <summary>Stands still and throws boomerangs; only a boomerang hit back into it stuns it.</summary>
    public static GiantBlobAI Giant(Vector2 at)
    {
        var ai = Blob<GiantBlobAI, GiantBlobState>("GiantBlob", at + Vector2.up, AttackColor.BLUE, 4, BlobClass.Giant, 0f,
            Clip("isAttacking", 0.4f, "FireBoomerang", 0.8f, "OnAttackAnimationCompleated"),
            Clip("isHurt", 0.3f, "OnHurtAnimationCompleated"));
        ai.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        ai.gameObject.AddComponent<EdgeCollider2D>().isTrigger = true;
        EngineHost.SetField(ai, "obstaclesMask", (LayerMask)(1 << GroundLayer));
        var boomerang = Projectile<EnemyBoomerang>("EnemyBoomerang");
        EngineHost.SetField(boomerang, "groundLayer", (LayerMask)(1 << GroundLayer));
        EngineHost.SetField(ai, "boomerang", boomerang);
        return ai;
    }

    /// <summary>Hops along its patrol; when hurt it splits into three minions that jump at the player.</summary>
    public static LegionBlobAI Legion(Vector2 at)
    {
        var group = new GameObject("Legion");
        var ai = Blob<LegionBlobAI, LegionBlobState>("LegionBlob", at, AttackColor.RED, 3, BlobClass.Legion, 4f,
            Loop(1f, 0.2f, "JumpBegin", 0.7f, "JumpEnd"),
            Clip("isSplitting", 0.5f, "OnSplitAnimationCompleted"));
        ai.transform.SetParent(group.transform);
        EngineHost.SetField(ai, "parent", group);

        var minions = new GameObject("LegionMinions");
        minions.transform.SetParent(group.transform);
        minions.transform.position = at + Vector2.up * 2f;
        var legionMinions = minions.AddComponent<LegionMinions>();
        EngineHost.SetField(legionMinions, "parent", group);
        EngineHost.SetField(legionMinions, "legionBlob", ai.gameObject);
        EngineHost.SetField(ai, "legionMinions", minions);
        EngineHost.SetField(ai, "spawnMinionsRelative", true);
        for (int i = 0; i < 3; i++)
        {
            var minion = Blob<LegionBlobLittleAI, LittleBlobState>("LegionMinion" + i, at + new Vector2(i - 1f, 2f), AttackColor.RED, 1, BlobClass.Legion, 0f,
                Clip("jump", 0.1f, "JumpBegin", 0.5f, "JumpEnd", 0.6f, "OnJumpAnimationCompleted"));
            minion.transform.SetParent(minions.transform);
            minion.GetComponent<Rigidbody2D>().isKinematic = false;
            minion.GetComponent<LittleBlobState>().OnBlobKilled.AddListener(_ => legionMinions.LegionBlobLittleKilled(minion));
        }
        return ai;
    }

    /// <summary>Cycles its colour; a hit of another colour blows it up, hurting a player close by.</summary>
    public static UnstableBlobAI Unstable(Vector2 at)
    {
        var ai = Blob<UnstableBlobAI, UnstableBlobState>("UnstableBlob", at, AttackColor.RED, 1, BlobClass.Unstable, 0f);
        // The blast shakes the camera of the player-setup scene (none is active during the intro pan).
        EngineHost.SetField(ai.GetComponent<UnstableBlobState>(), "onBlobWrongAttacked", Event(() => UnityEngine.Object.FindObjectOfType<CameraShake>()?.Shake()));
        return ai;
    }

    public static PsychedelicBlobAI Psychedelic(Vector2 at)
    {
        return Blob<PsychedelicBlobAI, BlobState>("PsychedelicBlob", at, AttackColor.RED, 2, BlobClass.Psychedelic, 4f,
            Loop(0.6f, 0.1f, "JumpBegin", 0.5f, "JumpEnd"));
    }

    public static LittleBlobAI Little(Vector2 at)
    {
        return Blob<LittleBlobAI, LittleBlobState>("LittleBlob", at, AttackColor.GREEN, 1, BlobClass.Little, 0f);
    }

    public static TheMover Mover(Vector2 at)
    {
        var ai = Blob<TheMover, BlobState>("TheMover", at + Vector2.up, AttackColor.RED, 20, BlobClass.Boss, 6f,
            Loop("IsAttacking", 0.9f, 0.5f, "WhipAttack", 0.9f, "AttackingAnimationComplete"),
            Clip("IsHurt", 0.3f, null),
            Clip("IsDead", 0.5f, "OnDeadAnimationCompleted"));
        ai.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        return ai;
    }

    /// <summary>
    /// The boss that spits little blobs (unstable ones below 11 health), walking, jumping and falling
    /// along A* paths over the platform of its bay.
    /// </summary>
    public static TheMultiplier Multiplier(Vector2 at)
    {
        var ai = Boss<TheMultiplier>("TheMultiplier", at, Clip("IsAttacking", 0.2f, "SpittingAnimationStart", 0.5f, "ThrowLittleBlob", 1f, "SpittingAnimationComplete"));
        ai.waypointController = BossWaypoints(at);
        ai.obstaclesMask = ai.groundMask = 1 << GroundLayer;
        ai.mainCollider = ai.GetComponents<BoxCollider2D>()[1];
        ai.spitBasePositionObject = SpitBase(ai, 1f);
        ai.littleBlob = Blob<LittleBlobAI, LittleBlobState>(EngineHost.NewPrefab("LittleBlob"), Vector2.zero, AttackColor.RED, 1, BlobClass.Little, 0f);
        ai.unstableBlob = Blob<UnstableBlobAI, UnstableBlobState>(EngineHost.NewPrefab("UnstableBlob"), Vector2.zero, AttackColor.BLUE, 3, BlobClass.Unstable, 0f);
        return ai;
    }

    /// <summary>The boss that spits paintballs (three at a time below 40% health), on A* paths too.</summary>
    public static TheSpitter Spitter(Vector2 at)
    {
        var ai = Boss<TheSpitter>("TheSpitter", at, Clip("IsAttacking", 0.2f, "SpittingAnimationStart", 0.5f, "SpitAttack", 1f, "SpittingAnimationComplete"));
        ai.waypointController = BossWaypoints(at);
        ai.obstaclesMask = ai.groundMask = 1 << GroundLayer;
        ai.mainCollider = ai.GetComponents<BoxCollider2D>()[1];
        // Its paintballs fly level from the spit base: at a standing player's middle, 0.2 below its own.
        ai.spitBasePositionObject = SpitBase(ai, -0.2f);
        ai.paintBall = Projectile<EnemyPaintball>("EnemyPaintball");
        return ai;
    }

    /// <summary>
    /// A WaypointsController whose waypointsObject has one Waypoint child per point; each link is
    /// a connection (from, to, action) as the editor would author it.
    /// </summary>
    public static WaypointsController BuildWaypoints(Vector2[] points, params (int from, int to, Node.AIAction action)[] links)
    {
        var nodes = new GameObject("Waypoints");
        var waypoints = new Waypoint[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            var child = new GameObject("Waypoint" + i);
            child.transform.SetParent(nodes.transform);
            child.transform.position = points[i];
            waypoints[i] = child.AddComponent<Waypoint>();
        }
        foreach (var link in links)
        {
            waypoints[link.from].connections.Add(new WaypointsController.WaypointGameObjectConnection { toNodeObject = waypoints[link.to].gameObject, action = link.action });
        }
        var controller = new GameObject("WaypointsController").AddComponent<WaypointsController>();
        controller.waypointsObject = nodes;
        return controller;
    }

    // ---------------- Parts ----------------

    /// <summary>
    /// A blob: sprite, animator with its clips, kinematic body, trigger box, its state and AI with
    /// patrol waypoints halfSpan either side (pursuit limits twice that), events wired as in the scene.
    /// </summary>
    private static TAI Blob<TAI, TState>(string name, Vector2 at, AttackColor color, int health, BlobClass kind, float halfSpan, params EnemyAnimator.Clip[] clips)
        where TAI : BlobAI where TState : BlobState
    {
        return Blob<TAI, TState>(new GameObject(name), at, color, health, kind, halfSpan, clips);
    }

    private static TAI Blob<TAI, TState>(GameObject go, Vector2 at, AttackColor color, int health, BlobClass kind, float halfSpan, params EnemyAnimator.Clip[] clips)
        where TAI : BlobAI where TState : BlobState
    {
        string name = go.name;
        go.tag = "Enemy";
        go.transform.position = at + Vector2.up * 0.5f;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        if (typeof(TAI) != typeof(LittleBlobAI) && typeof(TAI) != typeof(UnstableBlobAI))
        {
            // Touching a blob hurts; the thrown kinds hurt by their own collision code instead.
            go.AddComponent<DamageTrigger>();
        }
        var state = go.AddComponent<TState>();
        EngineHost.SetField(state, "startHealth", health);
        EngineHost.SetField(state, "attackableColor", color);
        EngineHost.SetField(state, "blobClass", kind);
        EngineHost.SetField(state, "dropCount", 2);
        EngineHost.SetField(state, "paintTubePrefabs", new[] { PaintTube() });
        var ai = go.AddComponent<TAI>();
        if (halfSpan > 0f)
        {
            EngineHost.SetField(ai, "patrolWaypoints", Marks(name + "Patrol", go.transform.position, halfSpan));
            EngineHost.SetField(ai, "pursuitLimit", Marks(name + "Limit", go.transform.position, 2f * halfSpan));
        }
        var animator = go.AddComponent<EnemyAnimator>();
        // The shared hurt and death clips, for the parameters that the kind's own clips don't give.
        animator.clips.AddRange(new[] { Clip("isHurt", 0.3f, "OnHurtAnimationCompleted"), Clip("isDead", 0.5f, "OnDeadAnimationCompleted") }
            .Where(shared => clips.All(own => own.parameter != shared.parameter)));
        animator.clips.AddRange(clips);
        return ai;
    }

    /// <summary>A boss, 6 units left of the bay's middle, facing right: a dynamic body with a solid collider under its trigger.</summary>
    private static T Boss<T>(string name, Vector2 at, EnemyAnimator.Clip attack) where T : BlobAI
    {
        var ai = Blob<T, BlobState>(name, at + new Vector2(-6f, 1f), AttackColor.RED, 30, BlobClass.Boss, 0f, attack,
            Clip("IsHurt", 0.3f, "OnHurtAnimationCompleted"),
            Clip("IsDead", 0.5f, "KilledAnimationComplete"),
            Loop("IsJumping", 0.3f, 0.3f, "StartJumpingAnimationComplete"));
        ai.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        ai.transform.localScale = new Vector3(-1f, 1f, 1f);
        var body = ai.GetComponent<Rigidbody2D>();
        body.isKinematic = false;
        body.mass = 2f;
        ai.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1.8f, 2f);
        // It patrols between the bay's two floor ends, the outer nodes of its graph.
        EngineHost.SetField(ai, "patrolWaypoints", Marks(name + "Patrol", at + Vector2.up, 10f));
        EngineHost.SetField(ai, "pursuitLimit", Marks(name + "Limit", ai.transform.position, 11f));
        return ai;
    }

    /// <summary>
    /// The bay's path graph: floor either side of a 2-unit platform in the middle; walk along the
    /// floor, jump up onto the platform, fall off it.
    /// </summary>
    private static WaypointsController BossWaypoints(Vector2 at)
    {
        Ground("BossPlatform", at + new Vector2(-2f, 0f), at + new Vector2(2f, 2f));
        float y = at.y + 1f;
        return BuildWaypoints(new[] { new Vector2(at.x - 10f, y), new Vector2(at.x - 4f, y), new Vector2(at.x, y + 2f), new Vector2(at.x + 4f, y), new Vector2(at.x + 10f, y) },
            (0, 1, A.Walk), (1, 0, A.Walk), (1, 2, A.Jump), (2, 1, A.Fall), (2, 3, A.Fall), (3, 2, A.Jump), (3, 4, A.Walk), (4, 3, A.Walk));
    }

    /// <summary>The point the boss spits from, up from its middle.</summary>
    private static GameObject SpitBase(BlobAI boss, float up)
    {
        var spit = new GameObject("SpitBase");
        spit.transform.SetParent(boss.transform);
        spit.transform.position = boss.transform.position + Vector3.up * up;
        return spit;
    }

    /// <summary>A solid child collider on the body, whose landing calls the state's FallStun.</summary>
    private static void FallTrigger(BlobAI ai, UnityAction fallStun)
    {
        var feet = new GameObject("FallTrigger");
        feet.transform.SetParent(ai.transform);
        feet.transform.localPosition = Vector3.zero;
        feet.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        EngineHost.SetField(feet.AddComponent<BlobFallTrigger>(), "OnFellDown", Event(fallStun));
    }

    /// <summary>A projectile prefab: sprite, animator (a short death clip), trigger circle, a body without gravity.</summary>
    private static T Projectile<T>(string name) where T : Component
    {
        var go = EngineHost.NewPrefab(name);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        var collider = go.AddComponent<CircleCollider2D>();
        collider.isTrigger = true;
        collider.radius = 0.25f;
        // The paintball and laserball set "IsDead", the boomerang "isDead".
        go.AddComponent<EnemyAnimator>().clips.Add(Clip(typeof(T) == typeof(EnemyBoomerang) ? "isDead" : "IsDead", 0.3f, "OnDeadAnimationCompleted"));
        var projectile = go.AddComponent<T>();
        if (typeof(T) != typeof(EnemyBoomerang))
        {
            EngineHost.SetField(projectile, "groundLayer", (LayerMask)(1 << GroundLayer));
        }
        return projectile;
    }

    private static EnemyDropPaintTube paintTube;

    /// <summary>The paint tube a blob drops (value 1), picked up by the player.</summary>
    private static EnemyDropPaintTube PaintTube()
    {
        if (paintTube == null)
        {
            var go = EngineHost.NewPrefab("PaintTube");
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            var body = new GameObject("Body");
            body.transform.SetParent(go.transform);
            EngineHost.SetField(paintTube = go.AddComponent<EnemyDropPaintTube>(), "body", body.transform);
            EngineHost.SetField(paintTube, "value", 1);
        }
        return paintTube;
    }

    private static void Ground(string name, Vector2 min, Vector2 max)
    {
        var go = new GameObject(name);
        go.layer = GroundLayer;
        go.transform.position = (min + max) / 2f;
        go.AddComponent<BoxCollider2D>().size = max - min;
    }

    /// <summary>Two marker transforms, halfSpan left and right of the position (left one first).</summary>
    private static List<Transform> Marks(string name, Vector3 around, float halfSpan)
    {
        var marks = new List<Transform>();
        foreach (float side in new[] { -1f, 1f })
        {
            var mark = new GameObject(name + (side < 0 ? "Left" : "Right"));
            mark.transform.position = around + Vector3.right * side * halfSpan;
            marks.Add(mark.transform);
        }
        return marks;
    }

    private static UnityEvent Event(UnityAction call)
    {
        var e = new UnityEvent();
        e.AddListener(call);
        return e;
    }

    /// <summary>A clip played when the trigger is set: (time, event name) pairs.</summary>
    private static EnemyAnimator.Clip Clip(string parameter, params object[] timesAndEvents)
    {
        var clip = new EnemyAnimator.Clip { parameter = parameter };
        for (int i = 0; i < timesAndEvents.Length; i += 2)
        {
            clip.times.Add(Convert.ToSingle(timesAndEvents[i]));
            clip.events.Add((string)timesAndEvents[i + 1]);
        }
        return clip;
    }

    /// <summary>A clip that repeats from the start (no parameter) or while its bool is on.</summary>
    private static EnemyAnimator.Clip Loop(string boolParameter, float length, params object[] timesAndEvents)
    {
        var clip = Clip(boolParameter, timesAndEvents);
        clip.loop = length;
        return clip;
    }

    private static EnemyAnimator.Clip Loop(float length, params object[] timesAndEvents)
    {
        return Loop(null, length, timesAndEvents);
    }

    /// <summary>
    /// What the screen shows of the enemies near the player: each blob's state, place, colour and
    /// health, and the projectiles and dropped paint tubes in flight or on the ground.
    /// </summary>
    public static void PrintEnemies()
    {
        if (!GameContext.Exists || GameContext.Instance.PlayerState == null)
        {
            return;
        }
        float x = GameContext.Instance.PlayerState.transform.position.x;
        GameObject count = GameObject.Find("EnemyCount");
        if (count != null && SceneManager.GetActiveScene().name == EnemyLevel)
        {
            Console.WriteLine("[Screen] blobs left: " + count.GetComponent<UnityEngine.UI.Text>().text);
        }
        foreach (BlobAI blob in UnityEngine.Object.FindObjectsOfType<BlobAI>().Where(b => Mathf.Abs(b.transform.position.x - x) < 16f))
        {
            var state = blob.GetComponent<BlobState>();
            Console.WriteLine("[Screen] " + blob.name + ": " + blob.BlobStateTYPE + " at " + Place(blob) + " " + state.AttackableColor + " health " + state.CurrentHealth);
        }
        var things = UnityEngine.Object.FindObjectsOfType<EnemyPaintball>().Cast<Component>().Concat(UnityEngine.Object.FindObjectsOfType<EnemyLaserball>())
            .Concat(UnityEngine.Object.FindObjectsOfType<EnemyBoomerang>()).Concat(UnityEngine.Object.FindObjectsOfType<EnemyDropPaintTube>())
            .Where(c => Mathf.Abs(c.transform.position.x - x) < 16f).Select(c => c.name.Replace("(Clone)", "") + " " + Place(c)).ToArray();
        if (things.Length > 0)
        {
            Console.WriteLine("[Screen] " + string.Join(", ", things));
        }
    }

    private static string Place(Component c)
    {
        return "(" + c.transform.position.x.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + ", " + c.transform.position.y.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + ")";
    }
}

/// <summary>
/// The animator controller's part for an enemy (clips are assets, not code): when the AI sets a
/// trigger or turns a bool on, the clip of that name plays and calls its animation events by
/// SendMessage at their times. A new clip cuts off the one playing, as a transition would; but the
/// death states have no transitions out (but from one into the other): once a death clip plays, no
/// other clip cuts it off or follows it.
/// </summary>
public class EnemyAnimator : MonoBehaviour
{
    [Serializable]
    public class Clip
    {
        public string parameter;
        public float loop;
        public List<float> times = new List<float>();
        public List<string> events = new List<string>();
    }

    public List<Clip> clips = new List<Clip>();

    private Animator animator;
    private Coroutine playing;
    private bool dead;

    private void Start()
    {
        animator = GetComponent<Animator>();
        foreach (Clip clip in clips)
        {
            if (string.IsNullOrEmpty(clip.parameter))
            {
                StartCoroutine(Play(clip));
            }
        }
    }

    /// <summary>
    /// The scene's persistent event calls of a blob: its state's damage, death and stun events call
    /// its AI (set here so that instantiated blobs get them too, as prefabs carry them).
    /// </summary>
    private void Awake()
    {
        BlobState state = GetComponent<BlobState>();
        BlobAI ai = GetComponent<BlobAI>();
        if (state != null && ai != null)
        {
            state.OnBlobDamaged.AddListener(ai.OnDamageTaken);
            state.OnBlobKilled.AddListener(_ => ai.Killed());
            Event(state, "onStunBegan").AddListener(ai.StunBegan);
            Event(state, "onStunEnded").AddListener(ai.StunEnded);
        }
    }

    private static UnityEvent Event(BlobState state, string field)
    {
        return (UnityEvent)typeof(BlobState).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(state);
    }

    // Triggers start their clip at once; a bool's looping clip starts when no other clip plays.
    private void Update()
    {
        foreach (Clip clip in clips)
        {
            if (!string.IsNullOrEmpty(clip.parameter) && clip.loop == 0f && animator.TakeTrigger(clip.parameter))
            {
                Begin(clip);
            }
        }
        foreach (Clip clip in clips)
        {
            if (!string.IsNullOrEmpty(clip.parameter) && clip.loop > 0f && playing == null && animator.GetBool(clip.parameter))
            {
                Begin(clip);
            }
        }
    }

    private void Begin(Clip clip)
    {
        bool death = string.Equals(clip.parameter, "isDead", StringComparison.OrdinalIgnoreCase);
        if (dead && !death)
        {
            return;
        }
        dead = death;
        if (playing != null)
        {
            StopCoroutine(playing);
        }
        animator.EnterState(clip.parameter, clip.loop > 0f ? clip.loop : clip.times.Count > 0 ? clip.times[clip.times.Count - 1] : 0f);
        playing = StartCoroutine(Play(clip));
    }

    private IEnumerator Play(Clip clip)
    {
        do
        {
            float at = 0f;
            for (int i = 0; i < clip.events.Count; i++)
            {
                yield return new WaitForSeconds(clip.times[i] - at);
                at = clip.times[i];
                if (clip.events[i] != null)
                {
                    SendMessage(clip.events[i], SendMessageOptions.DontRequireReceiver);
                }
            }
            if (clip.loop > at)
            {
                yield return new WaitForSeconds(clip.loop - at);
            }
        }
        while (clip.loop > 0f && (string.IsNullOrEmpty(clip.parameter) || animator.GetBool(clip.parameter)));
        if (!string.IsNullOrEmpty(clip.parameter))
        {
            playing = null;
            animator.ExitState();
        }
    }
}

