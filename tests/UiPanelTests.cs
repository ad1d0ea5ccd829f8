/*
 * Exercises animated panels and dialogs, checking alpha, scale, position, events, callbacks and
 * sounds at fixed points of host time. Sounds are checked through an AudioPool built by Pool; a
 * clip counts as played once any pooled AudioSource holds it. Click sends a full pointer sequence,
 * with an optional drag inside it, so components that ignore dragged clicks can be tested. Child
 * and ButtonFor add UI children under a component, and tests that check sounds call Pool first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiPanelTests : WorldTest
{
    /// <summary>
    /// A one-second mono clip at 44100 Hz. Only its identity matters to Played.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

    /// <summary>
    /// The template sits under an inactive holder, so it stays inactive. The setup stores it as the
    /// pool's prefab and points its audioSource field at the template's AudioSource.
    /// </summary>
    static void Pool()
    {
        GameObject prefabs = new GameObject("Prefabs"), prefab = new GameObject("Audio", typeof(AudioSource));
        prefabs.SetActive(false);
        prefab.transform.SetParent(prefabs.transform);
        AudioPoolObject template = prefab.AddComponent<AudioPoolObject>();
        Make<AudioPool>(p => (p.prefab, template.audioSource) = (template, prefab.GetComponent<AudioSource>()));
    }

    /// <summary>
    /// Inactive children are included, so a pooled source counts whether or not it is active.
    /// </summary>
    static bool Played(AudioClip clip) { return AudioPool.Instance.GetComponentsInChildren<AudioSource>(true).Any(s => s.clip == clip); }

    static T Child<T>(Component parent) where T : Component
    {
        GameObject child = new GameObject(typeof(T).Name, typeof(RectTransform), typeof(T));
        child.transform.SetParent(parent.transform, false);
        return child.GetComponent<T>();
    }

    static Button ButtonFor(Component parent, UnityEngine.Events.UnityAction action)
    {
        Button button = Child<Button>(parent);
        button.onClick.AddListener(action);
        return button;
    }

    /// <summary>
    /// One PointerEventData with delta (5,0) is reused for every event. With drag, begin drag and
    /// drag come between down and up.
    /// </summary>
    static void Click(Component target, bool drag = false)
    {
        (GameObject o, PointerEventData data) = (target.gameObject, new PointerEventData(null) { delta = new Vector2(5, 0) });
        ExecuteEvents.Execute(o, data, ExecuteEvents.pointerDownHandler);
        if (drag) ExecuteEvents.Execute(o, data, ExecuteEvents.beginDragHandler);
        if (drag) ExecuteEvents.Execute(o, data, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(o, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(o, data, ExecuteEvents.pointerClickHandler);
    }

    static JumpInJumpOut Jump(Action<JumpInJumpOut> setup = null) { return Make<JumpInJumpOut>(setup, typeof(RectTransform)); }

    /// <summary>
    /// scaleMinMax 0.5..2 sets the hidden and shown scales. Hidden, the panel starts at alpha 0 and
    /// scale 0.5. After a 0.6 s show it is fully visible, blocks raycasts and sits at scale 2. With
    /// displayTime 1 it hides by itself: 1.6 s later it is back to alpha 0 and scale 0.5, and the
    /// hide sound has been played.
    /// </summary>
    [Fact]
    public void U1_JumpInJumpOut_shows_with_events_and_sound_and_hides_itself_after_displayTime()
    {
        Pool();
        AudioClip show = Clip("show"), hide = Clip("hide");
        int started = 0, finished = 0, hidden = 0;
        JumpInJumpOut jump = Jump(j =>
        {
            (j.showSound, j.hideSound, j.displayTime, j.scaleMinMax) = (show, hide, 1, new RangeFloat(0.5f, 2));
            j.onShowStarted.AddListener(() => started++);
            j.onShowFinished.AddListener(() => finished++);
            j.onHideFinished.AddListener(() => hidden++);
        });
        CanvasGroup group = jump.canvasGroup;
        Assert.Equal((0f, 0.5f), (group.alpha, jump.transform.localScale.x));
        jump.Show();
        Assert.True(started == 1 && Played(show));
        EngineHost.Run(0.6f);
        Assert.Equal((1, true, 1, 0, JumpInJumpOut.State.Visible), (group.alpha, group.blocksRaycasts, finished, hidden, jump.VisibilityState));
        Assert.True(jump.transform.localScale == new Vector3(2, 2, 2));

        EngineHost.Run(1.6f);
        Assert.Equal((0, false, 1), (group.alpha, group.blocksRaycasts, hidden));
        Assert.True(jump.transform.localScale == new Vector3(0.5f, 0.5f, 0.5f) && Played(hide));
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>
    /// Without hideBeforeShow, Show on a visible panel runs the callback at once and alpha stays 1.
    /// With it, the panel hides first: after 0.3 s alpha is below 1 and the callback is still
    /// waiting. It then shows again, counting two starts and one finished hide.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void U1_JumpInJumpOut_show_while_visible_hides_first_only_with_hideBeforeShow(bool hideBeforeShow)
    {
        int started = 0, hidden = 0, done = 0;
        JumpInJumpOut jump = Jump(j =>
        {
            j.hideBeforeShow = hideBeforeShow;
            j.onShowStarted.AddListener(() => started++);
            j.onHideFinished.AddListener(() => hidden++);
        });
        jump.Show();
        EngineHost.Run(0.6f);
        jump.Show(() => done++);
        EngineHost.Run(0.3f);
        Assert.Equal((hideBeforeShow ? 0 : 1, hideBeforeShow), (done, jump.canvasGroup.alpha < 1));
        EngineHost.Run(1f);
        Assert.Equal((hideBeforeShow ? 2 : 1, hideBeforeShow ? 1 : 0, 1, 1f), (started, hidden, done, jump.canvasGroup.alpha));
    }

    /// <summary>
    /// Hiding an already hidden panel raises onHideStarted and runs the callback, but
    /// onHideFinished does not fire.
    /// </summary>
    [Fact]
    public void U1_JumpInJumpOut_hide_when_hidden_only_reports_and_show_and_hide_each_stop_the_other()
    {
        int hideStarted = 0, hidden = 0, shown = 0, done = 0;
        JumpInJumpOut jump = Jump(j =>
        {
            j.onHideStarted.AddListener(() => hideStarted++);
            j.onHideFinished.AddListener(() => hidden++);
            j.onShowFinished.AddListener(() => shown++);
        });
        jump.Hide(() => done++);
        Assert.Equal((1, 0, 1), (hideStarted, hidden, done));

        // A hide 0.2 s into a show stops it, so onShowFinished never fires. A second hide while
        // hiding raises onHideStarted again and runs its callback, but onHideFinished fires once.
        // That gives 3 starts, 1 finish and 3 callbacks.
        jump.Show();
        EngineHost.Run(0.2f);
        jump.Hide(() => done++);
        EngineHost.Run(0.1f);
        jump.Hide(() => done++);
        EngineHost.Run(1f);
        Assert.Equal((3, 1, 0, 3, 0f, false, JumpInJumpOut.State.Invisible), (hideStarted, hidden, shown, done, jump.canvasGroup.alpha, jump.canvasGroup.blocksRaycasts, jump.VisibilityState));

        // Show and Hide in the same frame still ends hidden, with a second finished hide. A Show
        // 0.1 s into a hide stops that hide, so the count stays 2 and the panel ends visible.
        jump.Show();
        jump.Hide();
        EngineHost.Run(1f);
        Assert.Equal((2, 0f), (hidden, jump.canvasGroup.alpha));
        jump.Show();
        EngineHost.Run(0.6f);
        jump.Hide();
        EngineHost.Run(0.1f);
        jump.Show();
        EngineHost.Run(1f);
        Assert.Equal((2, 1f, true, JumpInJumpOut.State.Visible), (hidden, jump.canvasGroup.alpha, jump.canvasGroup.blocksRaycasts, jump.VisibilityState));
    }

    /// <summary>
    /// The displayer is inactive after setup, and Hide must not fail on it. Its JumpInJumpOut
    /// shares its CanvasGroup, so alpha follows show and hide.
    /// </summary>
    [Fact]
    public void U2_ScreenshotDisplayer_shows_the_texture_sized_to_fit_with_its_texts_and_hides()
    {
        ScreenshotDisplayer displayer = Make<ScreenshotDisplayer>(d =>
        {
            ((RectTransform)d.transform).sizeDelta = new Vector2(600, 400);
            (d.screeshot, d.canvasGroup) = (d.GetComponent<RawImage>(), d.GetComponent<CanvasGroup>());
            (d.captionText, d.scoreText, d.underlineText) = (Child<Text>(d), Child<Text>(d), Child<Text>(d));
            d.jumpInJumpOut = d.gameObject.AddComponent<JumpInJumpOut>();
            d.jumpInJumpOut.canvasGroup = d.canvasGroup;
        }, typeof(RectTransform), typeof(CanvasGroup), typeof(RawImage));
        RectTransform rect = (RectTransform)displayer.transform;
        Assert.False(displayer.gameObject.activeSelf);
        displayer.Hide();

        displayer.SetSettings("I scored", "12", "can you beat this?");
        Assert.Equal(new[] { "I scored", "12", "can you beat this?" }, new[] { displayer.captionText.text, displayer.scoreText.text, displayer.underlineText.text });
        Texture2D wide = new Texture2D(200, 100);
        displayer.ShowScreenshot(wide);
        Assert.True(displayer.gameObject.activeSelf && displayer.screeshot.texture == wide);
        // A 200x100 texture in the 600x400 box keeps width 600 and takes height 600 / 2 = 300. For
        // 100x200 the 600 goes to the height instead.
        Assert.True(rect.sizeDelta == new Vector2(600, 300) && rect.anchoredPosition.x == 450);
        EngineHost.Run(0.6f);
        Assert.Equal((1f, 1f), (displayer.canvasGroup.alpha, displayer.transform.localScale.x));

        displayer.Hide();
        EngineHost.Run(0.6f);
        Assert.Equal(0, displayer.canvasGroup.alpha);
        displayer.ShowScreenshot(new Texture2D(100, 200)); // the box stays the larger side
        EngineHost.Run(0.6f);
        Assert.True(rect.sizeDelta == new Vector2(300, 600) && displayer.canvasGroup.alpha == 1);
    }

    /// <summary>
    /// The dialog starts inactive, and ShowDialogBox has to activate it.
    /// </summary>
    static DialogBox Dialog()
    {
        DialogBox box = Make<DialogBox>(b =>
        {
            (b.canvasGroup, b.dialogShowSound, b.buttonClickSound) = (b.GetComponent<CanvasGroup>(), Clip("show"), Clip("click"));
            (b.dialogText, b.yesButtonText, b.noButtonText) = (Child<Text>(b), Child<Text>(b), Child<Text>(b));
        }, typeof(RectTransform), typeof(CanvasGroup));
        box.gameObject.SetActive(false);
        return box;
    }

    [Fact]
    public void U3_DialogBox_pauses_time_and_yes_calls_its_action_once_and_restores_time_and_escape_answers_no()
    {
        Pool();
        DialogBox box = Dialog();
        int yes = 0, no = 0;
        // The time scale of 0.5 lets the test see it restored. While the dialog is open
        // Time.timeScale is 0, yet its fade still reaches alpha 1 within 0.3 s.
        Time.timeScale = 0.5f;
        box.ShowDialogBox("Quit?", "Sure", "Never", true, () => yes++, () => no++);
        Assert.Equal(new[] { "Quit?", "Sure", "Never" }, new[] { box.dialogText.text, box.yesButtonText.text, box.noButtonText.text });
        Assert.Equal((true, true, 0f), (box.gameObject.activeSelf, box.IsActive, Time.timeScale));
        EngineHost.Run(0.3f);
        Assert.Equal((1f, 0f), (box.canvasGroup.alpha, Time.timeScale));

        // Yes plays the click sound, calls its action once, fades out, deactivates the box and
        // restores the time scale to 0.5.
        Click(ButtonFor(box, box.OnYesButtonClicked));
        Assert.True(Played(box.buttonClickSound));
        EngineHost.Run(0.3f);
        Assert.Equal((1, 0, 0.5f, 0f), (yes, no, Time.timeScale, box.canvasGroup.alpha));
        Assert.False(box.gameObject.activeSelf || box.IsActive);

        // With a null yes action, Escape answers no: the no action runs, the box closes and time
        // is restored.
        box.ShowDialogBox("Leave?", "Y", "N", false, null, () => no++);
        EngineHost.Run(0.3f);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Run(0.3f);
        Assert.Equal((1, 1, 0.5f, false), (yes, no, Time.timeScale, box.gameObject.activeSelf));
    }

    [Fact]
    public void U4_InlineModalYesNo_fades_in_and_yes_fades_out_and_fires_onYes()
    {
        CanvasGroup screen = null;
        int yes = 0, no = 0;
        // The screen starts inactive. ShowModal activates it at alpha 0 and fades it to 1 within
        // 0.2 s. Yes fades it out, deactivates it and raises only onYes.
        InlineModalYesNo modal = Make<InlineModalYesNo>(m =>
        {
            screen = Child<CanvasGroup>(m);
            screen.gameObject.SetActive(false);
            m.modalScreenCanvasGroup = screen;
            m.onYes.AddListener(() => yes++);
            m.onNo.AddListener(() => no++);
        }, typeof(RectTransform));
        modal.ShowModal();
        Assert.Equal((true, 0f), (screen.gameObject.activeSelf, screen.alpha));
        EngineHost.Run(0.2f);
        Assert.Equal(1, screen.alpha);
        Click(ButtonFor(screen, modal.OnClickedYES));
        EngineHost.Run(0.2f);
        Assert.Equal((false, 0f, 1, 0), (screen.gameObject.activeSelf, screen.alpha, yes, no));
    }

    [Fact]
    public void U4_InlineModalYesNo_never_woken_without_a_group_shows_its_own_and_no_fires_onNo()
    {
        // The object is inactive before the component is added, so the component is never woken
        // and has no group assigned. ShowModal activates the object and fades its own CanvasGroup,
        // and no deactivates it and raises onNo.
        GameObject o = new GameObject("Modal", typeof(RectTransform), typeof(CanvasGroup));
        o.SetActive(false);
        InlineModalYesNo modal = o.AddComponent<InlineModalYesNo>();
        int no = 0;
        modal.onNo.AddListener(() => no++);
        modal.ShowModal();
        EngineHost.Run(0.2f);
        Assert.Equal((true, 1f), (o.activeSelf, o.GetComponent<CanvasGroup>().alpha));
        modal.OnClickedNO();
        EngineHost.Run(0.2f);
        Assert.Equal((false, 1), (o.activeSelf, no));
    }

    /// <summary>
    /// The 300x200 panel is placed under a 1080x1920 parent that carries a ScrollRect, with a child
    /// button and a content group. The setup action runs last, so it can change or add to them.
    /// </summary>
    static CollapsablePanel Panel(Action<CollapsablePanel> setup)
    {
        Pool();
        RectTransform canvas = (RectTransform)new GameObject("Canvas", typeof(RectTransform), typeof(ScrollRect)).transform;
        canvas.sizeDelta = new Vector2(1080, 1920);
        return Make<CollapsablePanel>(p =>
        {
            p.transform.SetParent(canvas, false);
            ((RectTransform)p.transform).sizeDelta = new Vector2(300, 200);
            p.collapseButton = Child<Button>(p);
            p.contentCanvasGroup = Child<CanvasGroup>(p);
            setup(p);
        });
    }

    static float X(CollapsablePanel panel) { return ((RectTransform)panel.transform).anchoredPosition.x; }

    /// <summary>
    /// Degrees between the button's rotation and identity: 180 when collapsed, 0 when expanded in
    /// these tests.
    /// </summary>
    static float Turn(CollapsablePanel panel) { return Quaternion.Angle(panel.collapseButton.transform.rotation, Quaternion.identity); }

    /// <summary>
    /// Collapsed, the panel sits shifted by its own 300 width, with the button turned 180 degrees
    /// and the content hidden. A click plays the click and expand sounds, raises onClickedExpand
    /// and shows the content at once. 0.6 s later the panel is at x 0 and Expanded. With
    /// displayTime 2, 2.6 s later it is back at 300, turned and hidden, with the collapse sound
    /// played.
    /// </summary>
    [Fact]
    public void U5_CollapsablePanel_button_expands_it_and_displayTime_collapses_it()
    {
        int clicked = 0, expanded = 0, collapsed = 0;
        CollapsablePanel panel = Panel(p =>
        {
            p.displayTime = 2;
            (p.clickSound, p.expandSound, p.collapseSound) = (Clip("click"), Clip("expand"), Clip("collapse"));
            p.onClickedExpand.AddListener(() => clicked++);
            p.onExpandFinished.AddListener(() => expanded++);
            p.onCollapseFinished.AddListener(() => collapsed++);
        });
        EngineHost.Frame(0.01f);
        Assert.Equal((300f, 180f, 0f), (X(panel), Turn(panel), panel.contentCanvasGroup.alpha));

        Click(panel.collapseButton);
        Assert.True(Played(panel.clickSound) && Played(panel.expandSound) && clicked == 1 && panel.contentCanvasGroup.alpha == 1);
        EngineHost.Run(0.6f);
        Assert.Equal((0f, 0f, 1, CollapsablePanel.State.Expanded), (X(panel), Turn(panel), expanded, panel.CollapseState));

        EngineHost.Run(2.6f);
        Assert.Equal((300f, 180f, 0f, 1, CollapsablePanel.State.Collapsed), (X(panel), Turn(panel), panel.contentCanvasGroup.alpha, collapsed, panel.CollapseState));
        Assert.True(Played(panel.collapseSound) && EngineHost.Errors.Count == 0);
    }

    /// <summary>
    /// Starting Expanded, Expand only runs its callback. A dragged click on a button carrying
    /// ButtonScrollRectDrag does not toggle the panel, and 0.6 s is still under displayTime 1. A
    /// plain click then collapses it.
    /// </summary>
    [Fact]
    public void U5_CollapsablePanel_by_its_drag_button_ignores_drags_and_a_click_cancels_the_display_time()
    {
        int collapsed = 0;
        CollapsablePanel panel = Panel(p =>
        {
            p.startState = CollapsablePanel.State.Expanded;
            p.displayTime = 1;
            p.collapseButton.gameObject.AddComponent<ButtonScrollRectDrag>();
            p.onCollapseFinished.AddListener(() => collapsed++);
        });
        EngineHost.Frame(0.01f);
        Assert.Equal((0f, 0f, 1f), (X(panel), Turn(panel), panel.contentCanvasGroup.alpha));
        int done = 0;
        panel.Expand(() => done++);
        Click(panel.collapseButton, true);
        EngineHost.Run(0.6f);
        Assert.Equal((1, 0f, 0), (done, X(panel), collapsed));

        Click(panel.collapseButton);
        EngineHost.Run(0.6f);
        Assert.Equal((300f, 0f, 1), (X(panel), panel.contentCanvasGroup.alpha, collapsed));
        // The three clicks expand, collapse and expand, 0.6 s apart, leaving two collapses
        // counted. The last expand's displayTime collapses the panel again within the next 1.5 s.
        for (int i = 0; i < 3; i++)
        {
            Click(panel.collapseButton);
            EngineHost.Run(0.6f);
        }
        Assert.Equal((0f, 1f, 2), (X(panel), panel.contentCanvasGroup.alpha, collapsed));
        EngineHost.Run(1.5f);
        Assert.Equal((300f, 3), (X(panel), collapsed));
    }
}
