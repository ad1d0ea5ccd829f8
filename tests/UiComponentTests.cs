/*
 * Drives UI components through Unity's event system and the host's timed runs, then checks their
 * results against worked values. The checked results are transforms, colours, uv rects, colliders
 * and alpha. Send raises one pointer, drag or scroll handler on a component's GameObject.
 * EngineHost.Run or Frame then lets tweens and per-frame updates progress before the assertions.
 * The Near overloads compare vectors by distance and colours by RGB distance, since tweened values
 * seldom land exactly. Objects are built with Make and a setup action that fills in the
 * component's fields.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiComponentTests : WorldTest
{
    /// <summary>
    /// Fails, showing both vectors, when their distance is not below the tolerance (default 0.001).
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " but was " + actual);
    }

    /// <summary>
    /// The same vector goes into delta and scrollDelta, so one helper serves both drag handlers and
    /// scroll handlers.
    /// </summary>
    static void Send<T>(Component target, ExecuteEvents.EventFunction<T> function, Vector2 delta = default) where T : IEventSystemHandler
    {
        ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current) { delta = delta, scrollDelta = delta }, function);
    }

    /// <summary>
    /// drivingButton is set inside the setup action. The host then runs 0.6 s before the scaler is
    /// handed to the test.
    /// </summary>
    static ButtonScaler MakeScaler(Button button, Action<ButtonScaler> setup = null)
    {
        ButtonScaler scaler = Make<ButtonScaler>(s => { s.drivingButton = button; setup?.Invoke(s); }, typeof(RectTransform));
        EngineHost.Run(0.6f);
        return scaler;
    }

    /// <summary>
    /// A press shrinks the scaler towards (0.9,0.9,1). At 0.25 s it is partway, between 0.91 and
    /// 0.99, and by 0.55 s it has arrived with z untouched. Release tweens it back to one. Over the
    /// whole run the counts expect onMinScaleReached once and onBackToNormal twice.
    /// </summary>
    [Fact]
    public void U6_ButtonScaler_scales_down_on_press_and_back_on_release_of_its_driving_button()
    {
        Button button = new GameObject("Button", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        int reached = 0, back = 0;
        ButtonScaler scaler = MakeScaler(button, s => { s.onMinScaleReached.AddListener(() => reached++); s.onBackToNormal.AddListener(() => back++); });
        Send(button, ExecuteEvents.pointerDownHandler);
        EngineHost.Run(0.25f);
        Assert.InRange(scaler.transform.localScale.x, 0.91f, 0.99f);
        EngineHost.Run(0.3f);
        Near(new Vector3(0.9f, 0.9f, 1), scaler.transform.localScale);
        Send(button, ExecuteEvents.pointerUpHandler);
        EngineHost.Run(0.6f);
        Near(Vector3.one, scaler.transform.localScale);
        Assert.Equal((1, 2), (reached, back));

        // Once the button is not interactable, a press leaves the scale at one and raises no
        // second onMinScaleReached.
        button.interactable = false;
        Send(button, ExecuteEvents.pointerDownHandler);
        EngineHost.Run(0.6f);
        Near(Vector3.one, scaler.transform.localScale);
        Assert.Equal(1, reached);
    }

    /// <summary>
    /// The press is released after 0.1 s. After another 0.35 s the scale is still under 0.91 only
    /// when waitForCompletion is set, because the press tween keeps running first. Without the flag
    /// the scaler has already turned back. Either way it ends at one.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void U6_ButtonScaler_scales_back_after_a_quick_release_once_the_press_tween_ends_when_waiting_for_completion(bool wait)
    {
        Button button = new GameObject("Button", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        ButtonScaler scaler = MakeScaler(button, s => s.waitForCompletion = wait);
        Send(button, ExecuteEvents.pointerDownHandler);
        EngineHost.Run(0.1f);
        Send(button, ExecuteEvents.pointerUpHandler);
        EngineHost.Run(0.35f);
        Assert.Equal(wait, scaler.transform.localScale.x < 0.91f);
        EngineHost.Run(0.6f);
        Near(Vector3.one, scaler.transform.localScale);
    }

    /// <summary>
    /// With uniformScaling, minScale.x drives all three axes, so (0.5,0.8,0) gives (0.5,0.5,0.5).
    /// With reactOnInteractableState off, a disabled button still drives the scaler.
    /// </summary>
    [Fact]
    public void U6_ButtonScaler_scales_uniformly_by_minScale_x_and_ignores_the_button_state_when_told()
    {
        Button button = new GameObject("Button", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        button.interactable = false;
        ButtonScaler scaler = MakeScaler(button, s => { s.uniformScaling = true; s.minScale = new Vector3(0.5f, 0.8f, 0); s.reactOnInteractableState = false; });
        Send(button, ExecuteEvents.pointerDownHandler);
        EngineHost.Run(0.6f);
        Near(new Vector3(0.5f, 0.5f, 0.5f), scaler.transform.localScale);
    }

    /// <summary>
    /// The button sits inside the scroll rect's content, so dragging it by (0,-30) moves the
    /// content to (0,-30). The click that follows the drag is swallowed. A plain press and release
    /// then counts one click. A scroll of (0,10) moves the content 10 further down, to (0,-40).
    /// </summary>
    [Fact]
    public void U7_ButtonScrollRectDrag_passes_drags_to_its_scroll_rect_and_clicks_only_when_not_dragged()
    {
        ScrollRect scrollRect = new GameObject("Scroll", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        scrollRect.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
        scrollRect.content.SetParent(scrollRect.transform, false);
        int clicks = 0;
        ButtonScrollRectDrag drag = Make<ButtonScrollRectDrag>(d => d.onClick.AddListener(() => clicks++), typeof(RectTransform), typeof(Button));
        drag.transform.SetParent(scrollRect.content, false);
        EngineHost.Frame(0.02f);

        Send(drag, ExecuteEvents.pointerDownHandler);
        Send(drag, ExecuteEvents.beginDragHandler);
        Send(drag, ExecuteEvents.dragHandler, new Vector2(0, -30));
        Send(drag, ExecuteEvents.endDragHandler);
        Send(drag, ExecuteEvents.pointerUpHandler);
        Send(drag, ExecuteEvents.pointerClickHandler);
        Near(new Vector2(0, -30), scrollRect.content.anchoredPosition);
        Assert.Equal(0, clicks);

        Send(drag, ExecuteEvents.pointerDownHandler);
        Send(drag, ExecuteEvents.pointerUpHandler);
        Send(drag, ExecuteEvents.pointerClickHandler);
        Send(drag, ExecuteEvents.scrollHandler, new Vector2(0, 10));
        Assert.Equal(1, clicks);
        Near(new Vector2(0, -40), scrollRect.content.anchoredPosition);
    }

    /// <summary>
    /// Down and click pass while no drag is running. After begin drag, the down and click sent
    /// during the drag are dropped. After end drag, a click passes again, which gives the traced
    /// log.
    /// </summary>
    [Fact]
    public void U8_ButtonClickDragDecider_raises_click_and_down_only_when_not_dragging()
    {
        string log = "";
        ButtonClickDragDecider decider = Make<ButtonClickDragDecider>(d =>
        {
            d.onPointerDown.AddListener(e => log += "down ");
            d.onPointerClick.AddListener(e => log += "click ");
            d.onBeginDrag.AddListener(e => log += "begin ");
            d.onDrag.AddListener(e => log += "drag ");
            d.onEndDrag.AddListener(e => log += "end ");
        }, typeof(RectTransform));
        Send(decider, ExecuteEvents.pointerDownHandler);
        Send(decider, ExecuteEvents.pointerClickHandler);
        Send(decider, ExecuteEvents.pointerDownHandler);
        Send(decider, ExecuteEvents.beginDragHandler);
        Send(decider, ExecuteEvents.dragHandler);
        Send(decider, ExecuteEvents.pointerDownHandler);
        Send(decider, ExecuteEvents.pointerClickHandler);
        Send(decider, ExecuteEvents.endDragHandler);
        Send(decider, ExecuteEvents.pointerClickHandler);
        Assert.Equal("down click down begin drag end click ", log);
    }

    [Fact]
    public void U9_ClickHandler_and_PressHandler_turn_pointer_down_and_up_into_their_events()
    {
        string log = "";
        // PressHandler is added after ClickHandler on the same object. Its press lands between
        // ClickHandler's down and up, so it fires with pointer down rather than pointer up.
        ClickHandler click = Make<ClickHandler>(c => { c.PointerDown.AddListener(() => log += "down "); c.PointerUp.AddListener(() => log += "up "); }, typeof(RectTransform));
        PressHandler press = click.gameObject.AddComponent<PressHandler>();
        press.OnPress.AddListener(() => log += "press ");
        Send(click, ExecuteEvents.pointerDownHandler);
        Send(click, ExecuteEvents.pointerUpHandler);
        Assert.Equal("down press up ", log);
    }

    /// <summary>
    /// Alpha is left out. The squared RGB distance is compared with the squared tolerance, which
    /// avoids a square root.
    /// </summary>
    static void Near(Color expected, Color actual, float tolerance)
    {
        Color d = expected - actual;
        Assert.True(d.r * d.r + d.g * d.g + d.b * d.b < tolerance * tolerance, "expected " + expected + " but was " + actual);
    }

    [Fact]
    public void U10_ColorChanger_fades_its_graphic_to_a_new_strong_colour_each_interval()
    {
        // The expected colours are drawn here, each after one extra Random.Range call. The
        // generator is seeded with 7 only afterwards. So they match only if the generator was
        // already in its seed-7 state here and the changer's own draws follow the same pattern.
        Color[] expected = new Color[3];
        for (int i = 0; i < 3; i++)
        {
            UnityEngine.Random.Range(1f, 1f);
            expected[i] = CommonFunction.RandomStrongColor();
        }
        UnityEngine.Random.InitState(7);
        Image image = Make<ColorChanger>(null, typeof(Image)).GetComponent<Image>();
        // At 0.5 s the colour is halfway from white to the first target. By 0.98 s it is within
        // 0.1 of that target, and each further second reaches the next one.
        EngineHost.Run(0.5f);
        Near(Color.Lerp(Color.white, expected[0], 0.5f), image.color, 0.05f);
        for (int i = 0; i < 3; i++)
        {
            EngineHost.Run(i == 0 ? 0.48f : 1f);
            Near(expected[i], image.color, 0.1f);
        }
    }

    [Fact]
    public void U10_ColorChanger_waits_for_StartColorChange_when_not_started_on_enable_and_does_nothing_without_a_graphic()
    {
        // With startOnEnable false the Image stays white for a full second until StartColorChange
        // is called. On an object without an Image, starting the changer must log no errors.
        ColorChanger changer = Make<ColorChanger>(c => c.startOnEnable = false, typeof(Image));
        EngineHost.Run(1f);
        Assert.Equal(Color.white, changer.GetComponent<Image>().color);
        changer.StartColorChange();
        EngineHost.Run(1f);
        Assert.NotEqual(Color.white, changer.GetComponent<Image>().color);

        ColorChanger bare = Make<ColorChanger>(null, typeof(RectTransform));
        bare.StartColorChange();
        EngineHost.Run(1f);
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>
    /// A new RectTransform is 100x100 and the texture is 200x100. The fitted uv width is rect
    /// aspect over texture aspect: 1 / 2 = 0.5, and after the resize to 200x100, 2 / 2 = 1. With
    /// RefreshOnEnabled the fit still happens once the texture appears but is not redone after the
    /// resize unless UpdateInRealtime is set. With neither flag the width stays 1.
    /// </summary>
    [Theory]
    [InlineData(true, false, 0.5f, 0.5f)]
    [InlineData(true, true, 0.5f, 1f)]
    [InlineData(false, false, 1f, 1f)]
    public void U11_RawImageController_fits_the_uv_width_to_the_rect_aspect_once_it_has_a_texture(bool onEnable, bool realtime, float first, float afterResize)
    {
        RawImageController controller = Make<RawImageController>(c =>
        {
            c.RefreshOnEnabled = onEnable;
            c.UpdateInRealtime = realtime;
        }, typeof(RawImage));
        RectTransform rect = (RectTransform)controller.transform;
        EngineHost.Frame(0.02f);
        // No errors may be logged while the RawImage has no texture.
        Assert.Empty(EngineHost.Errors);
        controller.rawImage.texture = new Texture2D(200, 100);
        EngineHost.Frame(0.02f);
        Assert.Equal(new Rect(0, 0, first, 1), controller.rawImage.uvRect);
        rect.sizeDelta = new Vector2(200, 100);
        EngineHost.Frame(0.02f);
        Assert.Equal(new Rect(0, 0, afterResize, 1), controller.rawImage.uvRect);
    }

    [Fact]
    public void U12_UIBoxColliderAdjustment2D_keeps_its_collider_on_the_rect_centred_for_any_pivot()
    {
        // The collider starts at the default 100x100 rect size. After a resize to 100x50 with the
        // pivot at the bottom-left corner, the offset is half the size, (50,25), which centres the
        // collider on the rect.
        UIBoxColliderAdjustment2D adjustment = Make<UIBoxColliderAdjustment2D>(null, typeof(RectTransform), typeof(BoxCollider2D));
        RectTransform rect = (RectTransform)adjustment.transform;
        BoxCollider2D box = adjustment.GetComponent<BoxCollider2D>();
        EngineHost.Frame(0.02f);
        Near(new Vector2(100, 100), box.size);
        rect.sizeDelta = new Vector2(100, 50);
        rect.pivot = new Vector2(0f, 0f);
        EngineHost.Frame(0.02f);
        Near(new Vector2(100, 50), box.size);
        Near(new Vector2(50f, 25f), box.offset);
    }

    /// <summary>
    /// Before SetDistanceBlending(true), distance 0 still gives alpha 1. Once on, alpha rises
    /// linearly from 0.1 at distance 0 to 1 at distance 3, so 1.5 gives 0.1 + 0.9 * 0.5 = 0.55.
    /// With onlyGrow the alpha stays at the 1 it already reached. The same alpha goes to the
    /// CanvasGroup and to the sprite colour.
    /// </summary>
    [Theory]
    [InlineData(false, 0.55f)]
    [InlineData(true, 1f)]
    public void U13_Collectable_blends_alpha_by_distance_only_growing_when_onlyGrow(bool onlyGrow, float alphaBack)
    {
        Collectable collectable = Make<Collectable>(c => { c.onlyGrow = onlyGrow; c.canvasGroup = c.GetComponent<CanvasGroup>(); c.spriteRenderer = c.GetComponent<SpriteRenderer>(); }, typeof(CanvasGroup), typeof(SpriteRenderer));
        collectable.RefreshCollectableVisibility(0);
        Assert.Equal(1f, collectable.canvasGroup.alpha);
        collectable.SetDistanceBlending(true);
        collectable.RefreshCollectableVisibility(0);
        Assert.Equal(0.1f, collectable.canvasGroup.alpha, 4);
        collectable.RefreshCollectableVisibility(3);
        Assert.Equal(1f, collectable.spriteRenderer.color.a, 4);
        collectable.RefreshCollectableVisibility(1.5f);
        Assert.Equal(alphaBack, collectable.canvasGroup.alpha, 4);
        Assert.Equal(alphaBack, collectable.spriteRenderer.color.a, 4);

        // Deactivating and reactivating resets the reached alpha, so distance 0 gives 0.1 again
        // even with onlyGrow.
        collectable.gameObject.SetActive(false);
        collectable.gameObject.SetActive(true);
        collectable.RefreshCollectableVisibility(0);
        Assert.Equal(0.1f, collectable.spriteRenderer.color.a, 4);
    }

    /// <summary>
    /// An 800x600 canvas with a child panel at (10,20). The fly offsets below are measured against
    /// these sizes.
    /// </summary>
    static (RectTransform canvas, RectTransform panel) Panel()
    {
        RectTransform canvas = (RectTransform)new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        canvas.sizeDelta = new Vector2(800, 600);
        RectTransform panel = (RectTransform)new GameObject("Panel", typeof(RectTransform)).transform;
        panel.SetParent(canvas, false);
        panel.anchoredPosition = new Vector2(10, 20);
        return (canvas, panel);
    }

    [Fact]
    public void U14_AnimationExtension2D_flies_a_rect_in_from_the_left_by_tween()
    {
        var (canvas, panel) = Panel();
        bool done = false;
        // FlyIn puts the panel one canvas width to the left at once, keeping y. It then moves
        // linearly to x 0, passing -400 at half time, and ends at 0 rather than at the starting
        // 10.
        panel.FlyIn(canvas).Left(1f, Ease.Linear).OnComplete(() => done = true);
        Near(new Vector2(-800, 20), panel.anchoredPosition);
        EngineHost.Run(0.5f);
        Near(new Vector2(-400, 20), panel.anchoredPosition, 1f);
        EngineHost.Run(0.6f);
        Near(new Vector2(0, 20), panel.anchoredPosition);
        Assert.True(done);

        // FlyOut to the bottom ends one canvas height down, at (0,-600).
        panel.FlyOut(canvas).Bottom(1f, Ease.Linear, false);
        EngineHost.Run(1.1f);
        Near(new Vector2(0, -600), panel.anchoredPosition);
    }

    /// <summary>
    /// At 25 %, FlyIn leaves three quarters of the canvas size off screen: -800 * 0.75 = -600 and
    /// 600 * 0.75 = 450. FlyOut moves a quarter out instead: -200 and 150. The axis that does not
    /// move keeps x 10 or y 20, and the returned vector equals the position set.
    /// </summary>
    [Theory]
    [InlineData("Left", true, -600f, 20f)]
    [InlineData("Left", false, -200f, 20f)]
    [InlineData("Right", true, 600f, 20f)]
    [InlineData("Right", false, 200f, 20f)]
    [InlineData("Top", true, 10f, 450f)]
    [InlineData("Top", false, 10f, 150f)]
    [InlineData("Bottom", true, 10f, -450f)]
    [InlineData("Bottom", false, 10f, -150f)]
    public void U14_AnimationExtension2D_places_a_rect_by_percent_for_each_side(string side, bool flyIn, float x, float y)
    {
        var (canvas, panel) = Panel();
        RectData data = flyIn ? panel.FlyIn(canvas) : panel.FlyOut(canvas);
        Vector2 placed = side == "Left" ? data.Left(0.25f) : side == "Right" ? data.Right(0.25f) : side == "Top" ? data.Top(0.25f) : data.Bottom(0.25f);
        Near(new Vector2(x, y), panel.anchoredPosition);
        Near(placed, panel.anchoredPosition);
    }

    [Fact]
    public void U15_CameraColor_sets_the_main_camera_colour_without_a_game()
    {
        // The camera is found by its MainCamera tag. Making the CameraColor applies its colour at
        // once. A later change to the field is not picked up by a frame, only by SetColor.
        Camera camera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        camera.tag = "MainCamera";
        Color blue = new Color(0.1f, 0.2f, 0.6f);
        CameraColor cameraColor = Make<CameraColor>(c => c.color = blue);
        Assert.Equal(blue, camera.backgroundColor);
        cameraColor.color = Color.red;
        EngineHost.Frame(0.02f);
        Assert.Equal(blue, camera.backgroundColor);
        cameraColor.SetColor();
        Assert.Equal(Color.red, camera.backgroundColor);
    }

    [Fact]
    public void U15_CameraColor_sets_the_game_camera_colour_once_the_game_is_up()
    {
        // Once a game scene is loaded, SetColor writes to the game's GameCamera, here a second
        // camera with no MainCamera tag.
        GameScene scene = GameScene.Load();
        Camera other = new GameObject("Other Camera", typeof(Camera)).GetComponent<Camera>();
        scene.game.GameCamera = other;
        scene.game.cameraColor.color = Color.green;
        scene.game.cameraColor.SetColor();
        Assert.Equal(Color.green, other.backgroundColor);
    }
}
