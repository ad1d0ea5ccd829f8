/*
 * Builds the whole game scene in code and then serves the text driver. Build creates each object
 * under one root, wires the public fields that the inspector would set, and keeps templates under
 * an inactive holder. Load activates the root only after Build has finished. Tap feeds one touch
 * and the pointer events of the full-screen button, then advances a single frame. StandingBricks,
 * ScreenshotShown and Status read the result back as text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The game's scene as Unity would load it: every object is built and wired under an inactive root,
// then the root is activated, so each Awake finds what it reads (BrickManager before Game).
public class GameScene
{
    /// <summary>
    /// Build sets these fields, and they stay public so the driver can reach each part after Load.
    /// </summary>
    public Camera mainCamera;
    public RectTransform canvas;
    public Text scoreText;
    public BrickManager brickManager;
    public Game game;
    public ScreenshotDisplayer screenshotDisplayer;
    public PoolMaster brokeLineEffectPool;
    public PoolMaster fireworkPool;
    public AudioPool audioPool;
    public GameObject gameButton;
    public Share share;
    public Screenshoter screenshoter;
    public MenuExit menuExit;

    /// <summary>
    /// Root of everything Build makes; it stays inactive until Load has finished wiring, so no
    /// AddComponent below sends Awake or OnEnable.
    /// </summary>
    private GameObject mRoot;
    /// <summary>
    /// Holds the templates (brick, pool objects, audio source); being inactive, they never wake,
    /// update or count as standing bricks.
    /// </summary>
    private GameObject mPrefabs;

    /// <summary>
    /// Build must finish before SetActive(true): activation sends Awake and then OnEnable down the
    /// hierarchy in child order, and Start only comes on the next frame.
    /// </summary>
    public static GameScene Load()
    {
        GameScene scene = new GameScene();
        scene.Build();
        scene.mRoot.SetActive(true);
        return scene;
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the new object's own local values (zero
    /// position, unit scale); under the scaled canvas, keeping the world placement would change
    /// them.
    /// </summary>
    private GameObject Create(string name, Transform parent, params System.Type[] components)
    {
        GameObject gameObject = new GameObject(name, components);
        gameObject.transform.SetParent(parent, false);
        return gameObject;
    }

    /// <summary>
    /// The cast needs the object to end up with a RectTransform, either listed among components or
    /// brought in by a component that requires one.
    /// </summary>
    private RectTransform CreateRect(string name, Transform parent, Vector2 size, params System.Type[] components)
    {
        RectTransform rectTransform = (RectTransform)Create(name, parent, components).transform;
        rectTransform.sizeDelta = size;
        return rectTransform;
    }

    private void Build()
    {
        mRoot = new GameObject("Scene");
        mRoot.SetActive(false);
        Transform root = mRoot.transform;
        mPrefabs = Create("Prefabs", root);
        mPrefabs.SetActive(false);

        GameObject cameraObject = Create("Main Camera", root, typeof(Camera));
        // The tag that Unity's Camera.main looks up.
        cameraObject.tag = "MainCamera";
        mainCamera = cameraObject.GetComponent<Camera>();
        mainCamera.orthographic = true;
        mainCamera.orthographicSize = 10;

        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        canvas = CreateRect("Canvas", root, screenSize, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        // World units per canvas pixel: orthographicSize 10 makes the view 20 units high, so with
        // Screen.height 1920 the scale is 20 / 1920 ≈ 0.0104. The 1080 × 1920 canvas then spans
        // 11.25 × 20 units, exactly the camera's view.
        canvas.localScale = (2 * mainCamera.orthographicSize / Screen.height).FillVector3();
        // A second canvas at unit scale, which holds the screen-space UI: score, effect image,
        // screenshot panel and the game button.
        RectTransform mainCanvas = CreateRect("Main Canvas", root, screenSize, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        scoreText = CreateRect("Score", mainCanvas, new Vector2(400, 200), typeof(Text)).GetComponent<Text>();
        scoreText.text = "0";

        GameObject brickManagerObject = Create("BrickManager", root);
        brickManager = brickManagerObject.AddComponent<BrickManager>();
        brickManager.mainCamera = mainCamera;
        brickManager.canvas = canvas;
        brickManager.mainCanvas = mainCanvas;
        brickManager.canvasScaler = mainCanvas.GetComponent<CanvasScaler>();
        brickManager.scoreText = scoreText;
        brickManager.groundBricks = Create("Ground Bricks", root);
        brickManager.parentOfBricks = Create("Bricks", root);
        // The brick template lies under the inactive Prefabs holder, so only the copies made from
        // it take part in the game.
        GameObject brick = Create("Brick", mPrefabs.transform, typeof(SpriteRenderer));
        brickManager.brickPrefab = brick.AddComponent<Brick>();
        brickManager.brickMaterial = new Material(Shader.Find("Sprites/Default"));
        brickManager.colors = new[] { new Color(0.95f, 0.3f, 0.3f), new Color(0.3f, 0.6f, 0.95f), new Color(0.4f, 0.9f, 0.4f) };

        brickManager.backgroundEffects = BuildBackgroundEffects(mainCanvas);
        brickManager.effectActionRotator = Create("Effect Rotator", root).AddComponent<ActionRotator>();
        brickManager.effectZoomScaleTarget = Create("Effect Zoom", root);

        screenshotDisplayer = BuildScreenshotDisplayer(mainCanvas);
        brickManager.screenshotDisplayer = screenshotDisplayer;
        Transform screenshotCameraParent = Create("Screenshot Camera Parent", root).transform;
        brickManager.screenshotCamera = Create("Screenshot Camera", screenshotCameraParent, typeof(Camera)).GetComponent<Camera>();
        // Only made orthographic here; its size and position are left to whatever code uses it.
        brickManager.screenshotCamera.orthographic = true;

        // The broken-line effect bursts over three child particle systems; the firework bursts
        // over one on the template itself.
        brokeLineEffectPool = BuildPool("Broke Line Effect", 3);
        fireworkPool = BuildPool("Firework", 1);
        brickManager.brokeLineEffectPool = brokeLineEffectPool;
        brickManager.fireworkPool = fireworkPool;

        GameObject audioPoolObject = Create("Audio Pool", root);
        GameObject audioPoolPrefab = Create("Audio Pool Object", mPrefabs.transform, typeof(AudioSource));
        audioPool = audioPoolObject.AddComponent<AudioPool>();
        audioPool.prefab = audioPoolPrefab.AddComponent<AudioPoolObject>();
        audioPool.prefab.audioSource = audioPoolPrefab.GetComponent<AudioSource>();
        // The number of audio objects asked to exist before the first sound.
        audioPool.preloadingInstanceCount = 4;
        // Silent clips of the given length; for example, three "stack" clips of 0.3 s each.
        brickManager.sounds = Clips("stack", 3, 0.3f);
        brickManager.clappingSounds = Clips("clapping", 2, 2);
        brickManager.fireworkSounds = Clips("firework", 2, 1);

        CameraColor cameraColor = Create("Camera Color", root).AddComponent<CameraColor>();
        cameraColor.color = new Color(0.1f, 0.1f, 0.2f);
        game = Create("Game", root).AddComponent<Game>();
        game.GameCamera = mainCamera;
        game.brickManager = brickManager;
        game.cameraColor = cameraColor;
        game.canvas = canvas;

        // The button is sized to the whole screen, so a tap anywhere lands on it.
        gameButton = CreateRect("Game Button", mainCanvas, screenSize, typeof(RectTransform), typeof(Button)).gameObject;
        brickManager.gameButton = gameButton.GetComponent<Button>();
        ClickHandler clickHandler = gameButton.AddComponent<ClickHandler>();
        // Pointer down starts a move through BrickManager.Click; pointer up hands control back
        // through SetGameButtonToClickableState.
        clickHandler.PointerDown.AddListener(brickManager.Click);
        clickHandler.PointerUp.AddListener(brickManager.SetGameButtonToClickableState);

        share = Create("Share", root).AddComponent<Share>();
        screenshoter = Create("Screenshoter", root).AddComponent<Screenshoter>();
        menuExit = Create("Menu Exit", root).AddComponent<MenuExit>();
    }

    private BackgroundEffects BuildBackgroundEffects(Transform mainCanvas)
    {
        // The effect camera sits under the effects object, while the effect image sits on the main
        // canvas at full screen size.
        BackgroundEffects effects = Create("Background Effects", mRoot.transform).AddComponent<BackgroundEffects>();
        effects.effectCamera = Create("Effect Camera", effects.transform, typeof(Camera)).GetComponent<Camera>();
        effects.effectCamera.orthographic = true;
        RectTransform image = CreateRect("Effect Image", mainCanvas, new Vector2(Screen.width, Screen.height), typeof(CanvasGroup), typeof(RawImage));
        effects.canvasGroup = image.GetComponent<CanvasGroup>();
        effects.rawImage = image.GetComponent<RawImage>();
        effects.imageRectTransform = image;
        return effects;
    }

    private ScreenshotDisplayer BuildScreenshotDisplayer(Transform mainCanvas)
    {
        // The three texts are children of the panel, so they share its CanvasGroup alpha, which
        // JumpInJumpOut animates and ScreenshotShown reads.
        RectTransform panel = CreateRect("Screenshot", mainCanvas, new Vector2(600, 600), typeof(CanvasGroup), typeof(RawImage));
        ScreenshotDisplayer displayer = panel.gameObject.AddComponent<ScreenshotDisplayer>();
        displayer.screeshot = panel.GetComponent<RawImage>();
        displayer.canvasGroup = panel.GetComponent<CanvasGroup>();
        displayer.captionText = CreateRect("Caption", panel, new Vector2(600, 100), typeof(Text)).GetComponent<Text>();
        displayer.scoreText = CreateRect("Score", panel, new Vector2(600, 100), typeof(Text)).GetComponent<Text>();
        displayer.underlineText = CreateRect("Underline", panel, new Vector2(600, 100), typeof(Text)).GetComponent<Text>();
        displayer.jumpInJumpOut = panel.gameObject.AddComponent<JumpInJumpOut>();
        displayer.jumpInJumpOut.canvasGroup = displayer.canvasGroup;
        return displayer;
    }

    // A pool whose template is a PoolObject with a lifetime, bursting over `systems` particle systems.
    private PoolMaster BuildPool(string name, int systems)
    {
        GameObject template = Create(name, mPrefabs.transform);
        PoolObject poolObject = template.AddComponent<PoolObject>();
        // With setLifetimeOnStart set, each copy taken from the pool is given its 3-second
        // lifetime when it starts.
        poolObject.setLifetimeOnStart = true;
        poolObject.lifetime = 3;
        ParticleEmitterSetting[] settings = new ParticleEmitterSetting[systems];
        for (int i = 0; i < systems; i++)
        {
            // With one system, the template itself carries the ParticleSystem; with more, each
            // system gets its own child, named with its index.
            GameObject system = systems == 1 ? template : Create(name + " " + i, template.transform);
            system.AddComponent<ParticleSystem>();
            settings[i] = system.AddComponent<ParticleEmitterSetting>();
            settings[i].targetParticleSystem = system.GetComponent<ParticleSystem>();
            // Each burst emits between 20 and 50 particles after a delay of 0.01 to 0.05 s.
            settings[i].emitVolume = new RangeInt(20, 50);
            settings[i].delayRange = new RangeFloat(0.01f, 0.05f);
        }
        // A group is added only for several systems, and it lists all of their settings.
        if (systems > 1) template.AddComponent<ParticleEmitterSettingsGroup>().particleEmitterSettingArray = settings;
        PoolMaster pool = Create(name + " Pool", mRoot.transform).AddComponent<PoolMaster>();
        pool.instancingObject = template;
        return pool;
    }

    private static AudioClip[] Clips(string name, int count, float seconds)
    {
        AudioClip[] clips = new AudioClip[count];
        // Mono clips at 44100 Hz named name plus index; for example, Clips("clapping", 2, 2) gives
        // clapping0 and clapping1 of 88200 samples each.
        for (int i = 0; i < count; i++) clips[i] = AudioClip.Create(name + i, (int)(seconds * 44100), 1, 44100, false);
        return clips;
    }

    // A tap as a phone gives it: the touch is reported for the next frame, the game button gets pointer down, then up.
    public void Tap()
    {
        // The centre of the screen, which lies inside the full-screen button.
        Vector2 position = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        // The stub clears touches at the end of each frame, so this touch is seen only during the
        // frame that Tap runs.
        EngineHost.SetTouches(new Touch { position = position, phase = TouchPhase.Began, tapCount = 1 });
        PointerEventData eventData = new PointerEventData(EventSystem.current) { position = position };
        // Down and up are both sent before the frame runs, so Click and the reset of the button
        // have already happened when Update first sees the touch.
        ExecuteEvents.Execute(gameButton, eventData, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(gameButton, eventData, ExecuteEvents.pointerUpHandler);
        // Advances one frame of 1 / targetFrameRate seconds.
        EngineHost.Frame(1f / Application.targetFrameRate);
    }

    /// <summary>
    /// A brick with no Rigidbody2D counts as standing. GetComponentsInChildren skips inactive
    /// objects, so templates under Prefabs are left out.
    /// </summary>
    public Brick[] StandingBricks()
    {
        System.Collections.Generic.List<Brick> bricks = new System.Collections.Generic.List<Brick>();
        foreach (Brick brick in mRoot.GetComponentsInChildren<Brick>())
        {
            if (brick.GetComponent<Rigidbody2D>() == null) bricks.Add(brick);
        }
        return bricks.ToArray();
    }

    /// <summary>
    /// A panel that is active but has faded to alpha 0 counts as hidden.
    /// </summary>
    public bool ScreenshotShown { get { return screenshotDisplayer.gameObject.activeInHierarchy && screenshotDisplayer.canvasGroup.alpha > 0; } }

    // One line of what a player would see.
    public string Status()
    {
        Brick[] bricks = StandingBricks();
        // Needs at least one standing brick; the top brick is the one with the highest world y.
        Brick top = bricks[0];
        foreach (Brick brick in bricks)
        {
            if (brick.transform.position.y > top.transform.position.y) top = brick;
        }
        // InvariantCulture keeps a point as the decimal mark, e.g. "t=1.50 score=3 bricks=4 top
        // x=0.25 width=2.10 screenshot=hidden".
        string line = string.Format(System.Globalization.CultureInfo.InvariantCulture, "t={0:0.00} score={1} bricks={2} top x={3:0.00} width={4:0.00} screenshot=",
            Time.time, scoreText.text, bricks.Length, top.transform.position.x, top.transform.localScale.x);
        // While shown, the caption, score and underline texts follow, each in quotes.
        return line + (ScreenshotShown ? "shown \"" + screenshotDisplayer.captionText.text + "\" \"" + screenshotDisplayer.scoreText.text + "\" \"" + screenshotDisplayer.underlineText.text + "\"" : "hidden");
    }
}
