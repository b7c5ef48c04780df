/*
 * Checks the first level's objects as a player meets them. StartLevel sets level progress and the
 * parallax option, then hands over to EnterLevel, which loads, skips a cutscene if one is shown
 * and asserts that the first level is active. Tests then advance time, drive the player with
 * EngineHost keys or by setting its position, and read component state, transforms and materials.
 * Several timings hinge on the level's own cycles, such as a paint stream opening and closing or
 * the intro pan before the player has control.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class LevelObjectTests
{
    /// <summary>
    /// Loads the first level from the main menu, past its cutscene, as a player does.
    /// </summary>
    internal static void StartLevel(int progress = 0, bool parallax = true)
    {
        GameRun.Start();
        // Both values are set before the load, so the level reads them as it starts.
        SaveSystem.Session.Set(SaveKeyCollection.GAME_LEVEL_PROGRESS, progress);
        SaveKeyCollection.GlobalKeys.useParallax.Value = parallax;
        EnterLevel(() => SceneNavigator.LoadLevel(0));
    }

    private static void EnterLevel(System.Action load)
    {
        load();
        // Two frames let the load settle before the active scene is checked. Seven more after an
        // optional cutscene skip let the first level become active.
        EngineHost.Step(2);
        if (SceneManager.GetActiveScene().name == Scenes.Cutscene)
        {
            SceneNavigator.LoadLevelAfterCutScene();
        }
        EngineHost.Step(7);
        Assert.Equal(Scenes.FirstLevel, SceneManager.GetActiveScene().name);
    }

    private static string TextOf(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    [Fact]
    public void ClockwiseSpinnerTurnsTheNegativeWay()
    {
        StartLevel();
        var spinner = GameObject.Find("Spinner").transform;
        float before = spinner.eulerAngles.z;
        EngineHost.RunFor(0.5f);
        // Adding 540 and taking the remainder of 360 brings the change into −180 to 180. Example:
        // z from 10 to 325 gives (325 − 10 + 540) % 360 − 180 = 135 − 180 = −45, a clockwise
        // eighth turn in half a second.
        Assert.Equal(-45f, (spinner.eulerAngles.z - before + 540f) % 360f - 180f, 0);
    }

    [Fact]
    public void CurveSpinnerFollowsItsCurve()
    {
        StartLevel();
        EngineHost.RunFor(1f);
        // Near curve time 1 the curve gives almost a quarter turn.
        Assert.InRange(GameObject.Find("Swinger").transform.eulerAngles.z, 80f, 90f);

        // Two keys 4 s apart: the curve plays through its whole time, not its key count.
        var swinger = GameObject.Find("Swinger").GetComponent<RotatingObstacleWithCurve>();
        // The new curve is set through EngineHost. Its keys span 4 s, so the angle after 2 s more
        // shows the spinner reading it over that span.
        EngineHost.SetField(swinger, "motionCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(4f, 0.5f)));
        EngineHost.RunFor(2f);
        Assert.InRange(swinger.transform.eulerAngles.z, 140f, 175f);
    }

    [Fact]
    public void PingPongPathTurnsBackAtItsEnds()
    {
        StartLevel();
        var path = GameObject.Find("SawPath").GetComponent<ObstaclePath>();
        // Six calls go A, B, C, then back B, A, B: turning at an end does not repeat that end.
        string[] order = Enumerable.Range(0, 6).Select(i => path.GetNextWaypoint().name).ToArray();
        Assert.Equal(new[] { "WaypointA", "WaypointB", "WaypointC", "WaypointB", "WaypointA", "WaypointB" }, order);
    }

    [Fact]
    public void OneWayPathEndsOnNull()
    {
        StartLevel();
        var path = GameObject.Find("SawPath").GetComponent<ObstaclePath>();
        // With PingPong off, after A, B and C the fourth call returns null.
        path.PingPong = false;
        Assert.Equal("WaypointA", path.GetNextWaypoint().name);
        path.GetNextWaypoint();
        path.GetNextWaypoint();
        Assert.Null(path.GetNextWaypoint());
    }

    [Fact]
    public void ExtrasShowFpsToolTipAndFileText()
    {
        StartLevel();
        EngineHost.Step(10);
        // At 60 fps a frame lasts 1000 / 60 = 16.67 ms, and the ten frames give the counter time
        // to update.
        Assert.Equal("60.00 fps (16.67 ms)", TextOf("FpsLabel"));
        Assert.StartsWith("Tool Tip: ", TextOf("ToolTipText"));
        // Substring(10) drops the 10-character "Tool Tip: " prefix, and the rest must come from
        // tooltips.xml.
        Assert.Contains(TextOf("ToolTipText").Substring(10), Scenes.DataAsset("tooltips.xml").text);
        Assert.Equal(Scenes.DataAsset("about.txt").text, TextOf("AboutLabel"));
    }

    [Fact]
    public void ColorMaskFitsTheLevelAndFillsWhenTheLevelIsCleared()
    {
        StartLevel();
        var camera = GameObject.Find("ColorMaskCamera").GetComponent<Camera>();
        // 74 x 20 units at aspect 1.5: the width decides, 74 / 3.
        Assert.Equal(74f / 3f, camera.orthographicSize, 3);
        Assert.Equal(new Vector3(23f, 0f, -10f), camera.transform.position);
        // Height 197 is 296 / 1.5 = 197.33 rounded down, keeping the 1.5 aspect.
        Assert.Equal((296, 197), (camera.targetTexture.width, camera.targetTexture.height));
        var plane = GameObject.Find("ColorMaskPlane").GetComponent<MeshRenderer>();
        Assert.True(plane.enabled);
        Assert.Same(camera.targetTexture, plane.sharedMaterial.mainTexture);

        Vector3 playerPosition = GameContext.Instance.PlayerController.transform.position;
        // Raising the event directly clears the level. The fill appears at the player's position,
        // is about halfway to 74 after a second, and covers the full 74-unit width after three.
        GameContext.Instance.LevelState.onLevelCleared.Invoke();
        EngineHost.RunFor(1f);
        var fill = Object.FindObjectOfType<ColorMaskFill>().transform;
        Assert.Equal(playerPosition, fill.position);
        Assert.InRange(fill.localScale.x, 38f, 42f);
        EngineHost.RunFor(2f);
        Assert.Equal(74f, fill.localScale.x);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void ViewportFollowsLevelProgressAndTileMeshesFollowIt(int progress, bool active)
    {
        // At progress 0 the viewport is active and the ground material's _MaskTex is its camera's
        // texture; at progress 1 it is inactive and the texture is null.
        StartLevel(progress);
        EngineHost.RunFor(1f);
        var viewport = GameContext.Instance.ColorMaskViewport;
        Assert.Equal(active, viewport.IsActive);
        Assert.Equal(active, viewport.gameObject.activeSelf);
        var tiles = GameObject.Find("ground").GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Same(active ? viewport.GetComponent<Camera>().targetTexture : null, tiles.GetTexture("_MaskTex"));
    }

    [Fact]
    public void InkBleedFollowsItsSettingGrayscaleIsOnForReachedLevelsAndOverlayIsDrawn()
    {
        StartLevel();
        var inkBleed = Object.FindObjectOfType<InkBleedEffect>();
        Assert.False(inkBleed.enabled);
        // The option enables and disables the effect immediately. One frame after enabling, its
        // private material holds a _PrevFrame texture.
        SaveKeyCollection.GlobalKeys.useInkBleed.Value = true;
        Assert.True(inkBleed.enabled);
        EngineHost.Step();
        var material = (Material)typeof(InkBleedEffect).GetField("inkBleedMaterial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(inkBleed);
        Assert.NotNull(material.GetTexture("_PrevFrame"));
        SaveKeyCollection.GlobalKeys.useInkBleed.Value = false;
        Assert.False(inkBleed.enabled);

        Assert.True(Object.FindObjectOfType<Luminosity.ImageEffects.Grayscale>().enabled);
        var overlay = Object.FindObjectOfType<Luminosity.ImageEffects.ScreenOverlay>();
        // The overlay's material comes from a non-public Material property on the ImageEffect
        // base, and its intensity is 0.2.
        var overlayMaterial = (Material)typeof(Luminosity.ImageEffects.ImageEffect).GetProperty("Material", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(overlay);
        Assert.Equal(0.2f, overlayMaterial.GetFloat("_Intensity"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ParallaxLayerScrollsWithTheLevelPanOnlyWhenTurnedOn(bool on)
    {
        StartLevel(parallax: on);
        EngineHost.RunFor(3f);
        float hillsX = GameObject.Find("Hills").transform.localPosition.x;
        // The pan moves the camera left, so the half-speed layer is pushed right by half of it.
        if (on)
        {
            Assert.InRange(hillsX, 1f, 24f);
        }
        else
        {
            // With parallax off the layer stays exactly at 0.
            Assert.Equal(0f, hillsX);
        }
    }

    [Fact]
    public void PaintStreamGrowsStopsAtTheWallAndIsToggled()
    {
        StartLevel();
        var stream = GameObject.Find("PaintStream").GetComponent<PaintStream>();
        var tip = GameObject.Find("PaintStreamTip").transform;
        // At 1.7 s the stream is open and its tip is between 2 and 2.25, short of the wall. It
        // begins closing 2 s later and is closed 1 s after that, with no active first segment.
        // Within 1.5 s it is opening again.
        EngineHost.RunFor(1.7f);
        Assert.Equal(PaintStream.State.Opened, stream.CurrentState);
        // The wall 2.25 units away holds the three-unit stream short of it.
        Assert.InRange(tip.localPosition.x, 2f, 2.25f);
        Assert.True(GameObject.Find("PaintStreamSegment1").activeSelf);
        EngineHost.RunFor(2f);
        Assert.Equal(PaintStream.State.Closing, stream.CurrentState);
        EngineHost.RunFor(1f);
        Assert.Equal(PaintStream.State.Closed, stream.CurrentState);
        Assert.Null(GameObject.Find("PaintStreamSegment0"));
        EngineHost.RunFor(1.5f);
        Assert.NotEqual(PaintStream.State.Closed, stream.CurrentState);

        // Opened the next time (the player has control by then), it hurts the player walking into
        // it on the ground; the player steps back, turns blue and brushes its nozzle: it closes.
        var player = GameContext.Instance.PlayerController.transform;
        var state = GameContext.Instance.PlayerState;
        // At x 42.5 the player waits 4.3 s for the next opening. Walking right for 0.45 s into the
        // stream costs one health.
        player.position = new Vector3(42.5f, 0.8f, 0f);
        EngineHost.RunFor(4.3f);
        Assert.Equal(PaintStream.State.Opened, stream.CurrentState);
        Press(KeyCode.RightArrow, 0.45f);
        Assert.Equal(state.MaxHealth - 1, state.CurrentHealth);
        Press(KeyCode.LeftArrow, 0.25f);
        // Key 2 changes the colour to blue, as the comment above describes. A short right tap
        // faces the nozzle, and the stream stays open until J swings the brush, which starts it
        // closing within 0.1 s.
        Press(KeyCode.Alpha2, 0.02f);
        Press(KeyCode.RightArrow, 0.02f);
        Assert.Equal(PaintStream.State.Opened, stream.CurrentState);
        Press(KeyCode.J, 0.02f);
        EngineHost.RunFor(0.1f);
        Assert.Equal(PaintStream.State.Closing, stream.CurrentState);
    }

    private static void Press(KeyCode key, float seconds)
    {
        // Holds the key for the given time, releases it, and steps once so the release registers
        // before the next input.
        EngineHost.SetKey(key, true);
        EngineHost.RunFor(seconds);
        EngineHost.SetKey(key, false);
        EngineHost.Step();
    }

    [Fact]
    public void SwitchHitByTheBrushInItsColourTurnsOnAndOffAndClosesTheStreamThatRestarts()
    {
        StartLevel();
        // Eight seconds bring both the control and the stream's open phase.
        EngineHost.RunFor(8f);
        var stateSwitch = GameObject.Find("Switch").GetComponent<ObjectStateSwitch>();
        var stream = GameObject.Find("RestartStream").GetComponent<PaintStream>();
        Assert.Equal(PaintStream.State.Opened, stream.CurrentState);

        // The red player walks left to the red switch and swings the brush.
        Press(KeyCode.LeftArrow, 0.3f);
        // Within 0.1 s of the swing the switch is on and the stream is closing. It is closed 1.5 s
        // later and reopening 2 s after that.
        Press(KeyCode.J, 0.02f);
        EngineHost.RunFor(0.1f);
        Assert.True(stateSwitch.IsActive);
        Assert.Equal(PaintStream.State.Closing, stream.CurrentState);
        EngineHost.RunFor(1.5f);
        Assert.Equal(PaintStream.State.Closed, stream.CurrentState);
        EngineHost.RunFor(2f);
        Assert.NotEqual(PaintStream.State.Closed, stream.CurrentState);

        // A second swing turns the switch off.
        Press(KeyCode.J, 0.02f);
        EngineHost.RunFor(0.1f);
        Assert.False(stateSwitch.IsActive);

        // Reopened, the stream on the ground is brushed shut by the red player at its nozzle too.
        GameContext.Instance.PlayerController.transform.position = new Vector3(49.6f, 0.8f, 0f);
        // Teleported next to the stream, the player waits 4 s for it to open, faces it and swings,
        // which closes it.
        EngineHost.RunFor(4f);
        Assert.Equal(PaintStream.State.Opened, stream.CurrentState);
        Press(KeyCode.RightArrow, 0.02f);
        Press(KeyCode.J, 0.02f);
        EngineHost.RunFor(0.1f);
        Assert.Equal(PaintStream.State.Closing, stream.CurrentState);
    }

    [Fact]
    public void PlatformTipsAwayFromThePlayerAndComesBack()
    {
        StartLevel();
        EngineHost.RunFor(8f);
        var player = GameContext.Instance.PlayerController.transform;
        var platform = GameObject.Find("TippingPlatform").transform;
        // From the ground west of it the player jumps onto the platform's left half and stands.
        player.position = new Vector3(37f, 0.8f, 0f);
        EngineHost.SetKey(KeyCode.RightArrow, true);
        Press(KeyCode.Space, 0.02f);
        EngineHost.RunFor(0.42f);
        EngineHost.SetKey(KeyCode.RightArrow, false);
        EngineHost.RunFor(0.2f);
        Assert.InRange(player.position.x, 38f, 40f);
        // The player's y is the collider's top plus 0.8, the same offset as standing on the
        // ground, to 2 decimals.
        Assert.Equal(platform.GetComponent<BoxCollider2D>().bounds.max.y + 0.8f, player.position.y, 2);
        Assert.Equal(0f, platform.eulerAngles.z, 1);
        // With the player on its left half, it tips to 90° within 1.2 s, and with the player gone
        // it returns to 0° within 2 s.
        EngineHost.RunFor(1.2f);
        Assert.Equal(90f, platform.eulerAngles.z, 1);
        player.position = new Vector3(0f, 0.8f, 0f);
        EngineHost.RunFor(2f);
        Assert.Equal(0f, platform.eulerAngles.z, 1);
    }

    [Fact]
    public void GhostReplaysTheLastRunOfTheLevel()
    {
        StartLevel();
        // A reload first, so the recording below starts on an empty buffer.
        EnterLevel(SceneNavigator.ReloadLevel);
        var player = GameContext.Instance.PlayerController.transform;
        // One second at the start, a jump to x 12, then one more second: the recorded run lasts 2
        // s.
        EngineHost.RunFor(1f);
        player.position = new Vector3(12f, 0.8f, 0f);
        EngineHost.RunFor(1f);
        EnterLevel(SceneNavigator.ReloadLevel);

        var ghost = GameObject.Find("Ghost");
        // The ghost is half transparent. It starts near x 0 and is near x 12 after 1.5 s. The 2 s
        // recording has ended by 3.5 s, and the ghost is removed.
        Assert.Equal(0.5f, ghost.GetComponent<SpriteRenderer>().color.a);
        EngineHost.RunFor(0.5f);
        Assert.InRange(ghost.transform.position.x, -1f, 1f);
        EngineHost.RunFor(1f);
        Assert.InRange(ghost.transform.position.x, 11f, 13f);
        EngineHost.RunFor(2f);
        Assert.Null(GameObject.Find("Ghost"));
    }
}
