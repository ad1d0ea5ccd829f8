/*
 * Drives swipe detection, rotators, movement and change filters, background effects,
 * render-texture clearing and the Android toast through EngineHost input, screen and time. Mouse
 * and Finger each set one pointer state and advance a single 0.1 s frame, so a sequence of calls
 * is a sequence of frames. Swiper logs each directional event and the general one with its vector,
 * Effects wires a BackgroundEffects to a fresh camera, image and mask with every effect switched
 * on, and Turned compares a rotation to Euler angles within half a degree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InputMotionEffectTests : WorldTest
{
    static SwipeDetectionModule Swiper(List<string> log, bool atMinLength = true, bool active = true)
    {
        GameObject canvas = new GameObject("Canvas", typeof(Canvas));
        return Make<SwipeDetectionModule>(s =>
        {
            s.transform.SetParent(canvas.transform);
            s.activeOnStart = active;
            // triggerSwipeAtMinLength is private, so it is set by reflection.
            typeof(SwipeDetectionModule).GetField("triggerSwipeAtMinLength", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(s, atMinLength);
            s.onSwipedLeft.AddListener(v => log.Add("left"));
            s.onSwipedRight.AddListener(v => log.Add("right"));
            s.onSwipedUp.AddListener(v => log.Add("up"));
            s.onSwipedDown.AddListener(v => log.Add("down"));
            // The general event logs direction and vector, as in "Right:200,10".
            s.onSwiped.AddListener((d, v) => log.Add(d + ":" + v.x + "," + v.y));
        }, typeof(RectTransform));
    }

    static void Mouse(float x, float y, bool pressed)
    {
        EngineHost.SetMouse(new Vector3(x, y), pressed);
        EngineHost.Frame(0.1f);
    }

    static void Finger(TouchPhase phase, float x, float y)
    {
        EngineHost.SetTouches(new Touch { phase = phase, position = new Vector2(x, y) });
        EngineHost.Frame(0.1f);
    }

    static void Turned(Transform t, float x, float y, float z) { Assert.True(Quaternion.Angle(t.rotation, Quaternion.Euler(x, y, z)) < 0.5f, t.eulerAngles.ToString()); }

    [Fact]
    public void M1_SwipeDetectionModule_turns_a_mouse_drag_and_a_touch_into_one_swipe_each()
    {
        List<string> log = new List<string>();
        Swiper(log);
        // At min length the swipe fires once, in the frame it passes the minimum: (300,110) −
        // (100,100) = (200,10), and later frames of the same press add nothing.
        Mouse(100, 100, true); Mouse(300, 110, true); Mouse(400, 120, true); Mouse(400, 120, false);
        // The touch fires on its first move: (505,300) − (500,500) = (5,−200), downward.
        Finger(TouchPhase.Began, 500, 500); Finger(TouchPhase.Moved, 505, 300); Finger(TouchPhase.Moved, 505, 200); Finger(TouchPhase.Ended, 505, 200);
        Assert.Equal(new[] { "right", "Right:200,10", "down", "Down:5,-200" }, log);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void M1_SwipeDetectionModule_fires_nothing_for_an_unmoved_or_short_press_measured_in_centimetres()
    {
        List<string> log = new List<string>(), log72 = new List<string>();
        Swiper(log);
        Mouse(100, 100, true); Mouse(100, 100, true); Mouse(100, 100, false);
        Mouse(600, 600, true); Mouse(600, 600, true); Mouse(600, 600, false);
        Finger(TouchPhase.Began, 300, 300); Finger(TouchPhase.Stationary, 300, 300); Finger(TouchPhase.Ended, 300, 300);
        // A 60 px drag is too short on the default screen.
        Mouse(100, 100, true); Mouse(160, 100, true); Mouse(160, 100, false);
        Assert.Empty(log);
        // After SetScreen with dpi 0, a new swiper takes the same 60 px drag as a swipe, while the
        // first swiper, still present, logs nothing.
        EngineHost.SetScreen(1080, 1920, 0);
        Swiper(log72);
        Mouse(100, 100, true); Mouse(160, 100, true); Mouse(160, 100, false);
        Assert.Empty(log);
        Assert.Equal(new[] { "right", "Right:60,0" }, log72);
    }

    [Fact]
    public void M1_SwipeDetectionModule_waits_for_the_release_when_not_triggering_at_min_length()
    {
        List<string> log = new List<string>();
        Swiper(log, atMinLength: false);
        // Without min-length triggering nothing fires during the drag; on release the vector runs
        // from press to release: (90,500) − (100,100) = (−10,400), up.
        Mouse(100, 100, true); Mouse(100, 300, true); Mouse(100, 400, true);
        Assert.Empty(log);
        Mouse(90, 500, false);
        // Still two entries after the touch move; ending at (200,510) gives (−300,10), left.
        Finger(TouchPhase.Began, 500, 500); Finger(TouchPhase.Moved, 300, 500);
        Assert.Equal(2, log.Count);
        Finger(TouchPhase.Ended, 200, 510);
        Assert.Equal(new[] { "up", "Up:-10,400", "left", "Left:-300,10" }, log);
    }

    [Fact]
    public void M1_SwipeDetectionModule_detects_only_while_listening_and_active()
    {
        List<string> log = new List<string>();
        SwipeDetectionModule swiper = Swiper(log, active: false);
        // With activeOnStart false this drag is ignored, and after SetListenToSwipe(true) it is
        // still ignored while swipeActive is false.
        Mouse(100, 100, true); Mouse(400, 100, true); Mouse(400, 100, false);
        swiper.SetListenToSwipe(true);
        swiper.swipeActive = false;
        Mouse(100, 100, true); Mouse(400, 100, true); Mouse(400, 100, false);
        Assert.Empty(log);
        swiper.swipeActive = true;
        // With both on, (400,100) − (100,100) = (300,0).
        Mouse(100, 100, true); Mouse(400, 100, true); Mouse(400, 100, false);
        Assert.Equal(new[] { "right", "Right:300,0" }, log);
    }

    [Fact]
    public void M2_ActionRotator_turns_smoothly_on_a_beat_completing_the_last_turn_first()
    {
        ActionRotator rotator = Make<ActionRotator>(a =>
        {
            a.rotationOnBeat = new RangeFloat(90, 90);
            a.actionRotationDuration = new RangeFloat(2, 2);
            a.ease = Ease.Linear;
        });
        Vector2 other = Vector2.zero;
        // A separate linear 1 s tween is half done after the same 0.5 s.
        DOTween.To(() => other, v => other = v, Vector2.one, 1f).SetEase(Ease.Linear);
        // Rotate(1f) reads 45° after 0.5 s, half of the 90° turn, although the duration range is 2
        // s.
        rotator.Rotate(1f);
        EngineHost.Run(0.5f);
        Turned(rotator.transform, 0, 45, 0);
        Assert.Equal(0.5f, other.x, 2);
        rotator.rotationOnBeat = new RangeFloat(-90, -90);
        // A new turn first completes the unfinished one to 90°; it then passes 0° after 1 s and
        // rests at −90° after 2.1 s.
        rotator.Rotate();
        Turned(rotator.transform, 0, 90, 0);
        EngineHost.Run(1f);
        Turned(rotator.transform, 0, 0, 0);
        EngineHost.Run(1.1f);
        Turned(rotator.transform, 0, -90, 0);
    }

    [Fact]
    public void M2_ActionRotator_turns_at_once_or_constantly_at_a_beat_or_own_speed()
    {
        ActionRotator instant = Make<ActionRotator>(a => { a.smoothTransition = false; a.rotationOnBeat = new RangeFloat(90, 90); });
        // Without smooth transition the 90° turn is immediate; a disabled rotator ignores Rotate.
        instant.Rotate();
        Turned(instant.transform, 0, 90, 0);
        instant.enabled = false;
        instant.Rotate();
        Turned(instant.transform, 0, 90, 0);

        ActionRotator onBeat = Make<ActionRotator>(a => { a.smoothTransition = false; a.constantRotation = true; a.rotationSpeed = new RangeFloat(60, 60); });
        ActionRotator own = Make<ActionRotator>(a => { a.smoothTransition = false; a.constantRotation = true; a.reactOnBeats = false; a.rotationSpeed = new RangeFloat(30, 30); });
        // The beat-driven constant rotator stays still until Rotate, then turns 60°/s × 0.5 s =
        // 30°; the one with its own speed turns 30°/s over the full 1 s, also 30°; both keep
        // forward fixed, so they turn about z.
        EngineHost.Run(0.5f);
        Turned(onBeat.transform, 0, 0, 0);
        onBeat.Rotate();
        EngineHost.Run(0.5f);
        Assert.Equal(30f, Quaternion.Angle(Quaternion.identity, onBeat.transform.rotation), 1);
        Assert.True(Vector3.Angle(Vector3.forward, onBeat.transform.forward) < 0.01f);
        Assert.Equal(30f, Quaternion.Angle(Quaternion.identity, own.transform.rotation), 1);
        Assert.True(Vector3.Angle(Vector3.forward, own.transform.forward) < 0.01f);
    }

    [Fact]
    public void M3_SpawnRotator_turns_by_a_random_angle_about_its_axes_on_each_enable()
    {
        // The first random turn happens on the enable at creation; re-enabling turns again, and up
        // stays fixed, so the turn is about y.
        SpawnRotator spinner = Make<SpawnRotator>(r => r.axis = new Vector3(0, 1, 0));
        Quaternion first = spinner.transform.rotation;
        spinner.gameObject.SetActive(false);
        spinner.gameObject.SetActive(true);
        Assert.NotEqual(Quaternion.identity, first);
        Assert.NotEqual(first, spinner.transform.rotation);
        Assert.True(Vector3.Angle(Vector3.up, spinner.transform.up) < 0.01f);

        // An axis of 0.5 scales the 60° range to 30° about z, and each enable adds another 30°,
        // reaching 60°.
        SpawnRotator half = Make<SpawnRotator>(r => { r.axis = new Vector3(0, 0, 0.5f); r.rotationRange = new RangeFloat(60, 60); });
        Turned(half.transform, 0, 0, 30);
        half.gameObject.SetActive(false);
        half.gameObject.SetActive(true);
        Turned(half.transform, 0, 0, 60);
    }

    [Fact]
    public void M4_MovementToRigidbody2D_reports_the_velocity_of_its_movement_each_frame()
    {
        List<Vector2> velocities = new List<Vector2>();
        // Velocity is the x-y change over the frame time: 0 first, (1, 0.5) / 0.5 = (2, 1), then
        // (−1, 1) / 0.25 = (−4, 4); z is left out.
        MovementToRigidbody2D mover = Make<MovementToRigidbody2D>(m => { m.transform.position = new Vector3(5, 2, 3); m.onUpdateMovement.AddListener(velocities.Add); });
        EngineHost.Frame(0.5f);
        mover.transform.position = new Vector3(6, 2.5f, 3);
        EngineHost.Frame(0.5f);
        mover.transform.position = new Vector3(5, 3.5f, 3);
        EngineHost.Frame(0.25f);
        Assert.Equal(new[] { Vector2.zero, new Vector2(2, 1), new Vector2(-4, 4) }, velocities);
    }

    [Fact]
    public void M5_Vector2ChangeFilter_fires_only_when_a_checked_axis_changes_at_its_digits()
    {
        int changes = 0;
        // At one x digit 0.25 and 0.28125 count as the same, so of the first three values only
        // 0.25 and 0.5 count; y is unchecked.
        Vector2ChangeFilter filter = Make<Vector2ChangeFilter>(f => { f.xDigits = 1; f.checkY = false; f.onChanged.AddListener(() => changes++); });
        filter.NewValues(new Vector2(0.25f, 0));
        filter.NewValues(new Vector2(0.28125f, 7));
        filter.NewValues(new Vector2(0.5f, 7));
        Assert.Equal(2, changes);
        filter.checkY = true;
        // Of the next four calls exactly one counts, bringing the total to 3; with both checks off
        // (9, 9) is ignored.
        filter.NewValues(new Vector2(0.5f, 7.0001f));
        filter.NewValues(new Vector2(0.5f, 7.5f));
        filter.NewValues(new Vector2(0.5f, 7.5f));
        filter.checkX = filter.checkY = false;
        filter.NewValues(new Vector2(9, 9));
        Assert.Equal(3, changes);
        (filter.checkX, filter.xDigits) = (true, 2);
        // At two digits 0.52 and 0.53 each differ from the value before, giving 5.
        filter.NewValues(new Vector2(0.52f, 9));
        filter.NewValues(new Vector2(0.53f, 9));
        Assert.Equal(5, changes);
    }

    static BackgroundEffects Effects(out Camera camera, out CanvasGroup group, out RawImage mask)
    {
        Camera cam = camera = new GameObject("Effect Camera", typeof(Camera)).GetComponent<Camera>();
        CanvasGroup canvasGroup = group = new GameObject("Effect Image", typeof(RectTransform), typeof(CanvasGroup), typeof(RawImage)).GetComponent<CanvasGroup>();
        RawImage maskImage = mask = new GameObject("Effect Mask", typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
        return Make<BackgroundEffects>(b =>
        {
            b.effectCamera = cam;
            b.canvasGroup = canvasGroup;
            b.rawImage = canvasGroup.GetComponent<RawImage>();
            b.imageRectTransform = (RectTransform)canvasGroup.transform;
            b.effectMaskRawImage = maskImage;
            b.colorChangeActive = b.imageUVMovementActive = b.imageUVScaleActive = true;
            // Probability 1 forces camera rotation and uv scaling, and 0 rules out skipping the
            // image scale.
            b.cameraRotationProbability = b.imageUVScalePropability = 1;
            b.noImageScalingPropability = 0;
            b.imageScaleRange = new RangeVector2(new Vector2(1.5f, 1.5f), new Vector2(2, 2));
            b.effectIntensity = 1;
        });
    }

    [Fact]
    public void M6_BackgroundEffects_runs_its_loops_dims_out_and_ends()
    {
        BackgroundEffects effects = Effects(out Camera camera, out CanvasGroup group, out RawImage mask);
        Assert.False(camera.gameObject.activeSelf);
        Assert.False(group.gameObject.activeSelf);
        effects.visibilityPropability = 1;
        effects.End();
        effects.StartEffectLoop();
        // Within 12 s every loop has run: objects active, full alpha, orthographic size moved off
        // 5 within 3 to 7, camera shifted and turned, image scaled within 1.5 to 2, uv moved and
        // copied to the mask.
        EngineHost.Run(12);
        Assert.True(camera.gameObject.activeSelf && group.gameObject.activeSelf);
        Assert.Equal(1f, group.alpha);
        Assert.InRange(camera.orthographicSize, 3, 7);
        Assert.NotEqual(5f, camera.orthographicSize);
        Assert.NotEqual(Vector3.zero, camera.transform.localPosition);
        Assert.NotEqual(Quaternion.identity, camera.transform.rotation);
        Assert.NotEqual(0f, camera.backgroundColor.a);
        Assert.NotEqual(CameraClearFlags.Skybox, camera.clearFlags);
        RawImage image = group.GetComponent<RawImage>();
        Assert.InRange(image.color.a, 0.5f, 0.9999f);
        Assert.InRange(group.transform.localScale.x, 1.5f, 2);
        Assert.NotEqual(new Rect(0, 0, 1, 1), image.uvRect);
        Assert.Equal(image.uvRect, mask.uvRect);

        // Dimming out takes about 2 s: alpha is near half after 1 s and 0 after 2.1 s, and the
        // camera size then stays put.
        effects.DimOut();
        float size = camera.orthographicSize;
        EngineHost.Run(1);
        Assert.InRange(group.alpha, 0.4f, 0.6f);
        EngineHost.Run(1.1f);
        Assert.Equal(0f, group.alpha);
        EngineHost.Run(30);
        Assert.Equal(size, camera.orthographicSize);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void M6_BackgroundEffects_starts_only_after_a_dim_out_and_End_stops_all()
    {
        BackgroundEffects effects = Effects(out Camera camera, out CanvasGroup group, out RawImage mask);
        EngineHost.Run(1);
        effects.DimOut();
        // Without an earlier End the loop waits on the dim-out: nothing moves for 1.9 s, but it
        // has by 12.9 s.
        effects.StartEffectLoop();
        float size = camera.orthographicSize;
        EngineHost.Run(1.9f);
        Assert.Equal(size, camera.orthographicSize);
        EngineHost.Run(11);
        Assert.NotEqual(size, camera.orthographicSize);

        effects.visibilityPropability = 1;
        effects.DimOut();
        EngineHost.Run(0.5f);
        // End midway through a dim-out sets alpha to 0 at once and halts every loop for the next
        // 30 s; a new StartEffectLoop brings it back.
        effects.End();
        Assert.Equal(0f, group.alpha);
        size = camera.orthographicSize;
        Vector3 position = camera.transform.localPosition;
        EngineHost.Run(30);
        Assert.Equal(0f, group.alpha);
        Assert.Equal(size, camera.orthographicSize);
        Assert.Equal(position, camera.transform.localPosition);
        effects.StartEffectLoop();
        EngineHost.Run(12);
        Assert.Equal(1f, group.alpha);
        Assert.NotEqual(size, camera.orthographicSize);
    }

    static Color Pixel(RenderTexture texture)
    {
        // ReadPixels copies from RenderTexture.active, so the texture is made active first; the
        // bottom-left pixel is returned.
        RenderTexture.active = texture;
        Texture2D read = new Texture2D(1, 1);
        read.ReadPixels(new Rect(0, 0, 1, 1), 0, 0);
        return read.GetPixel(0, 0);
    }

    [Fact]
    public void M7_ClearRenderTexture_discards_its_cameras_target_after_render_and_toggles()
    {
        ClearRenderTexture clear = Make<ClearRenderTexture>(null, typeof(Camera));
        Camera plain = new GameObject("Plain", typeof(Camera)).GetComponent<Camera>();
        foreach (Camera camera in new[] { clear.camera, plain })
        {
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = Color.red;
            camera.targetTexture = new RenderTexture(2, 2, 0);
        }
        Assert.Same(clear.GetComponent<Camera>(), clear.camera);
        // After one frame the cleared camera's target reads transparent black while the plain
        // camera's stays red.
        EngineHost.Frame(0.1f);
        Assert.Equal(Color.clear, Pixel(clear.camera.targetTexture));
        Assert.Equal(Color.red, Pixel(plain.targetTexture));
        // Toggle switches the whole GameObject.
        clear.Toggle(false);
        Assert.False(clear.gameObject.activeSelf);
        clear.Toggle(true);
        Assert.True(clear.gameObject.activeSelf);
    }

    [Fact]
    public void L4_Android_ShowToast_prints_the_toast_on_Android_only()
    {
        StringWriter output = new StringWriter();
        TextWriter previous = Console.Out;
        Console.SetOut(output);
        try
        {
            // Only the call made after the platform is set to Android prints; Console.Out is
            // restored in finally so later output is not lost.
            Android.ShowToast("Elsewhere");
            Application.platform = RuntimePlatform.Android;
            Android.ShowToast("Saved");
        }
        finally
        {
            Console.SetOut(previous);
        }
        Assert.Equal("Toast: Saved" + Environment.NewLine, output.ToString());
    }
}
