/*
 * Plays the loaded game scene frame by frame through EngineHost. The constructor routes console
 * output into mLog so the log lines of the analytics and share stubs can be searched, and runs 0.1
 * s so the first brick is in flight. Top and Below sort standing bricks by height, and TapAtOffset
 * steps 60 fps frames until Top is a wanted horizontal distance from Below.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

// The game through its start's scene, played frame by frame.
public class GameTests : WorldTest
{
    private GameScene mScene;
    private StringWriter mLog = new StringWriter();

    public GameTests()
    {
        Console.SetOut(mLog);
        mScene = GameScene.Load();
        EngineHost.Run(0.1f);
    }

    /// <summary>
    /// The highest standing brick is the one swinging in; Below is the next one down and needs at
    /// least two standing bricks.
    /// </summary>
    private Brick Top { get { return mScene.StandingBricks().OrderBy(b => b.transform.position.y).Last(); } }

    private Brick Below { get { return mScene.StandingBricks().OrderBy(b => b.transform.position.y).Reverse().ElementAt(1); } }

    // Runs frames until the swinging brick lies within [near, far] of the brick below it, then taps.
    private void TapAtOffset(float near, float far)
    {
        // At most 1000 frames, about 16.7 s at 60 fps, before giving up.
        for (int frame = 0; frame < 1000; frame++)
        {
            float offset = Mathf.Abs(Top.transform.position.x - Below.transform.position.x);
            // |x| < 5 rejects the brick at the start of its flight, which G1 shows begins beyond
            // 5.
            if (offset >= near && offset <= far && Mathf.Abs(Top.transform.position.x) < 5)
            {
                mScene.Tap();
                return;
            }
            EngineHost.Frame(1f / 60);
        }
        throw new Exception("the brick never came to that offset");
    }

    private void Miss()
    {
        // Farther than the lower brick's width plus 0.5 leaves no overlap: at the full width 1.4
        // the tap comes at an offset of at least 1.9.
        TapAtOffset(Below.transform.localScale.x + 0.5f, 10);
    }

    [Fact]
    public void G1_a_round_starts_with_ground_bricks_camera_colour_and_a_brick_swinging_in()
    {
        // Standing bricks, the swinging one included, number the whole part of the orthographic
        // size plus 2.
        Assert.Equal((int)mScene.mainCamera.orthographicSize + 2, mScene.StandingBricks().Length);
        Assert.Equal(mScene.game.cameraColor.color, mScene.mainCamera.backgroundColor);
        float x = Top.transform.position.x;
        Assert.True(Mathf.Abs(x) > 5);
        // By 2 s the brick has crossed to the other side within 1.6 of the centre, and it is still
        // moving a second later.
        EngineHost.Run(2);
        float later = Top.transform.position.x;
        EngineHost.Run(1);
        Assert.True(Mathf.Abs(later) <= 1.6f && later != Top.transform.position.x && Mathf.Sign(x) != Mathf.Sign(later));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void G2_an_offset_drop_cuts_the_brick_and_the_next_keeps_the_narrower_width()
    {
        mScene.brickManager.visibilityPropabilityHeightRange = new RangeFloat(0, 10);
        Brick brick = Top;
        // At the full width 1.4 an offset of 0.5 to 1 leaves 0.4 to 0.9, and the next brick gets
        // that same width.
        TapAtOffset(0.5f, 1);
        float width = brick.transform.localScale.x;
        Assert.Equal("1", mScene.scoreText.text);
        Assert.InRange(width, 0.4f, 0.9f);
        Assert.Equal(width, Top.transform.localScale.x, 4);
        Assert.NotEqual(brick, Top);
        // Only the falling cut piece has a Rigidbody2D; its width is 1.4 minus the kept width,
        // less up to 0.1.
        Brick cut = mScene.brickManager.parentOfBricks.GetComponentsInChildren<Brick>().Single(b => b.GetComponent<Rigidbody2D>() != null);
        Assert.InRange(cut.transform.localScale.x, 1.3f - width, 1.4f - width);
        Assert.Equal(0.19f, mScene.brickManager.backgroundEffects.effectIntensity, 4);
        Assert.True(mScene.brokeLineEffectPool.GetComponentsInChildren<ParticleSystem>().Sum(p => p.emittedCount) > 0);
        EngineHost.Run(1.1f);
        // Within 1.1 s the piece has shrunk to zero and been destroyed; Unity's == null is true
        // for destroyed objects.
        Assert.Equal(Vector3.zero, cut.transform.localScale);
        Assert.True(cut.gameObject == null, "the shrunk piece is gone");
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void G2_a_near_perfect_drop_snaps_and_raises_the_pitch_and_the_next_brick_flies_in_faster()
    {
        mScene.brickManager.movingSpeedIncreaseStep = 0.5f;
        int firstFlight = FramesToArrive();
        Brick below = Below, brick = Top;
        TapAtOffset(0, 0.15f);
        // An offset of at most 0.15 snaps onto the brick below and keeps the full 1.4 width; the
        // first such sound plays at pitch 1, the second at 1.01.
        Assert.Equal(below.transform.position.x, brick.transform.position.x);
        Assert.Equal(1.4f, brick.transform.localScale.x);
        Assert.Equal(1f, mScene.audioPool.ActiveObjects.Single().audioSource.pitch);
        Assert.True(FramesToArrive() < firstFlight - 10);
        TapAtOffset(0, 0.15f);
        Assert.Equal("2", mScene.scoreText.text);
        Assert.Contains(mScene.audioPool.ActiveObjects, o => Mathf.Abs(o.audioSource.pitch - 1.01f) < 1e-4f);
    }

    private int FramesToArrive()
    {
        int frames = 0;
        // Counts 60 fps frames until the brick is within half the moving distance, plus 0.01, of
        // the centre.
        for (; Mathf.Abs(Top.transform.position.x) > mScene.brickManager.movingDistance / 2 + 0.01f; frames++) EngineHost.Frame(1f / 60);
        return frames;
    }

    [Fact]
    public void G3_a_miss_ends_the_round_shows_the_screenshot_and_starts_a_new_round()
    {
        int lost = 0;
        mScene.brickManager.OnLoose.AddListener(() => lost++);
        // A minimum height of 0 lets the firework show even with no bricks placed.
        mScene.brickManager.minHeightForFireworkAtFinish = 0;
        Brick brick = Top;
        Miss();
        Assert.Equal(1, lost);
        Assert.NotNull(brick.GetComponent<Rigidbody2D>());
        Assert.Contains("Analytics: GameLost", mLog.ToString());
        Assert.Contains("Answers: LevelEnd", mLog.ToString());
        Assert.True(PlayerPrefs.GetFloat("gameTime") > 0);
        Assert.Contains(mScene.audioPool.ActiveObjects, o => o.audioSource.clip.name.StartsWith("clapping"));
        EngineHost.Run(1.5f);
        Assert.True(mScene.ScreenshotShown);
        // After 1.5 s the screenshot shows score 0 with its caption, fireworks have fired, the
        // fallen brick is destroyed and a new round has begun.
        Assert.Equal(new[] { "I scored", "0", "yeah i know, i suck!" }, new[] { mScene.screenshotDisplayer.captionText.text, mScene.screenshotDisplayer.scoreText.text, mScene.screenshotDisplayer.underlineText.text });
        Assert.True(mScene.fireworkPool.GetComponentsInChildren<ParticleSystem>(true).Sum(p => p.emittedCount) > 0);
        Assert.True(brick == null, "the fallen brick dissolved");
        Assert.Equal("0", mScene.scoreText.text);
        Assert.True(Mathf.Abs(Top.transform.position.x) > 2, "a new brick flies in");
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void G4_a_tap_while_the_tower_comes_down_starts_the_next_round_at_once()
    {
        int standing = mScene.StandingBricks().Length;
        // A 60 s remove time keeps the tower coming down, so the old score of 1 still shows 0.2 s
        // after the miss.
        mScene.brickManager.removeTime = 60;
        TapAtOffset(0.5f, 1);
        Miss();
        EngineHost.Run(0.2f);
        Assert.Equal("1", mScene.scoreText.text);
        // The tap ends that at once: score 0, a new brick far out and as many standing bricks as
        // at the start.
        mScene.Tap();
        Assert.Equal("0", mScene.scoreText.text);
        Assert.True(Mathf.Abs(Top.transform.position.x) > 5, "a new brick flies in");
        Assert.Equal(standing, mScene.StandingBricks().Length);
    }

    [Fact]
    public void G3_a_lost_round_dissolves_and_forgets_the_cut_pieces()
    {
        TapAtOffset(0.5f, 1);
        Miss();
        EngineHost.Run(4);
        // The private brokeBricks list is read by reflection; 4 s after the loss the cut piece is
        // gone from it.
        Assert.Empty((System.Collections.IList)typeof(BrickManager).GetField("brokeBricks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mScene.brickManager));
    }

    [Fact]
    public void G5_the_palette_recolours_the_standing_bricks_custom_ones_complementary()
    {
        Color[] palette = { Color.red, Color.blue };
        Brick custom = mScene.StandingBricks()[3];
        custom.customColorBrick = true;
        // Bricks 0 and 2 get the two palette ends and brick 1 the interpolated value; (0.5, 1,
        // 0.5) is one minus each channel of the red-blue midpoint (0.5, 0, 0.5).
        mScene.brickManager.SetBrickColors(palette, 2);
        Brick[] bricks = mScene.StandingBricks();
        Assert.Equal(Color.red, bricks[0].SpriteRenderer.color);
        Assert.Equal(CommonFunction.GetColorByInterpolation(palette, 2, 1), bricks[1].SpriteRenderer.color);
        Assert.Equal(Color.blue, bricks[2].SpriteRenderer.color);
        Assert.Equal(new Color(0.5f, 1, 0.5f), custom.SpriteRenderer.color);
    }

    [Fact]
    public void G6_game_time_and_tutorial_flags_are_read_back_on_the_next_run()
    {
        mScene.brickManager.ColorTutorialDone = mScene.brickManager.SlowDownTutorialDone = true;
        EngineHost.Run(2);
        mScene.game.SaveGameTime();
        float gameTime = mScene.game.GameTime;
        // Reset reuses mFolder, so the reloaded scene reads back the saved game time and both set
        // flags, while the unset flag stays false.
        EngineHost.Reset(mFolder);
        mScene = GameScene.Load();
        Assert.Equal(gameTime, mScene.game.GameTime);
        Assert.True(mScene.brickManager.ColorTutorialDone && mScene.brickManager.SlowDownTutorialDone);
        Assert.False(mScene.brickManager.PowerUpMenuMovementTutorialDone);
    }

    [Fact]
    public void G7_sharing_writes_the_shown_screenshot_as_a_png_and_hands_it_on()
    {
        Miss();
        EngineHost.Run(1);
        mScene.share.ShareImage("beat this");
        byte[] png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "image"));
        // The first four bytes are the PNG file signature; the share text reaches the NativeShare
        // stub's log line.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Assert.Contains("text=beat this", mLog.ToString());
        Assert.Contains("Answers: Share", mLog.ToString());
        Assert.Contains("Analytics: ShareScreenshot", mLog.ToString());
    }

    [Fact]
    public void G8_the_screenshot_key_saves_a_png_and_the_action_key_invokes_the_action()
    {
        int actions = 0;
        mScene.screenshoter.action.AddListener(() => actions++);
        // Both keys are pressed before one frame: S saves one png under Screenshots in mFolder, A
        // invokes the action once.
        EngineHost.PressKey(KeyCode.S);
        EngineHost.PressKey(KeyCode.A);
        EngineHost.Frame(1f / 60);
        Assert.Single(Directory.GetFiles(Path.Combine(mFolder, "Screenshots"), "*.png"));
        Assert.Equal(1, actions);
    }

    [Fact]
    public void G9_escape_runs_the_last_close_action_then_quits()
    {
        string closed = "";
        mScene.menuExit.RegisterMenuAction(() => closed += "a");
        mScene.menuExit.RegisterMenuAction(() => closed += "b");
        // Escape runs only the last registered action; the next press runs the earlier one, and
        // one more, with none left, requests quit.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(1f / 60);
        Assert.Equal("b", closed);
        Assert.False(EngineHost.QuitRequested);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(1f / 60);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(1f / 60);
        Assert.Equal("ba", closed);
        Assert.True(EngineHost.QuitRequested);
    }

    private class Profile : IUserProfile
    {
        public string id { get { return "42"; } }
    }

    [Fact]
    public void G10_a_loaded_profile_picture_is_filed_under_the_user_id()
    {
        Texture2D picture = new Texture2D(2, 2);
        mScene.game.RegisterLoadedProfilePicture(new Profile(), picture);
        Assert.Same(picture, mScene.game.ProfilePictureDictionary["42"]);
    }
}
