/*
 * Runs a brick-stacking game: each new brick slides sideways above the tower, and a click either
 * snaps it on within a tolerance, trims it and drops the offcut on a partial overlap, or ends the
 * run on a miss. The bricks list holds ground bricks first, up to mLastRealGroundBrick, then
 * player bricks, and its last two entries are read as the moving brick and its support. Control
 * runs InitializeGame, FlyInNextPlayerBrick, a self-repeating Move tween, then Click and
 * StopMoving. A lost run goes through Restart, or through FastRestart when clicked during
 * Destroying, and both end in OnRestart.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Lifecycle methods also run in the editor, so Awake rescales the ground and effects outside play
/// mode too; PrepareGame returns early there.
/// </summary>
[ExecuteInEditMode]
public class BrickManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it stays null until then, and the most recent Awake overwrites it.
    /// </summary>
    private static BrickManager kInstance;

    public static BrickManager Instance
    {
        get
        {
            return kInstance;
        }
    }

    /// <summary>
    /// State of the game.
    /// </summary>
    enum State
    {
        Destroying,
        Playing,
        Finished,
        Tutorial,
    }

    [Header("Physics")]
    public float gravityScale = 1;

    [Header("Animation")]
    public float resizeDuration = 1;

    [Header("Movement")]
    public Ease flyInEase = Ease.InOutQuad;
    public Ease movementEase = Ease.InOutQuad;
    public float movingDuration = 2;
    public float flyInDuration = 2;
    /// <summary>
    /// The moving brick ping-pongs between local x of -movingDistance/2 and +movingDistance/2; with
    /// 3 that is -1.5 to 1.5.
    /// </summary>
    public float movingDistance = 3;
    /// <summary>
    /// Added to mCurrentSpeedMultiplicator on each fly-in, and every move duration is divided by
    /// that multiplier; after 10 bricks it is 1.1, so a movingDuration of 2 becomes about 1.82 s.
    /// </summary>
    public float movingSpeedIncreaseStep = 0.01f;

    [Header("Camera")]
    public float zoomOutTime = 1.5f;
    public float zoomOutFactor = 1f; // tower size * factor / scale of the camera object
    public Ease zoomOutEase = Ease.OutQuad;
    public float cameraMoveTime = 1.5f;
    public Ease cameraMoveEase = Ease.OutQuad;
    /// <summary>
    /// Lower bound for the zoom-out size and the reference for the canvas scale factor (this value
    /// / current orthographic size); it also sets how far off-centre a new brick starts.
    /// </summary>
    public float minOrthographicZoomSize = 10;
    /// <summary>
    /// Only y is checked: a taller screen is scaled down keeping its aspect, so 1080x2400 renders
    /// at 864x1920.
    /// </summary>
    public Vector2 maxScreenshotResolution = new Vector2(1920, 1920);
    /// <summary>
    /// Multiplies waitTimeBeforeRestart for the wait before the screenshot in RestartRoutine, and
    /// (1 - this) gives the wait after it.
    /// </summary>
    public float screenshotwaitTimeFraction = 2f;

    [Header("Restart")]
    public float waitTimeBeforeRestart = 2;
    public float dissolveSpeed = 1;
    /// <summary>
    /// Total time over which removal is spread; each step waits removeTime divided by the list's
    /// count.
    /// </summary>
    public float removeTime = 2;

    /// <summary>
    /// Ground bricks come first and player bricks follow, so indices above mLastRealGroundBrick are
    /// the player's tower.
    /// </summary>
    List<Brick> bricks = new List<Brick>();
    /// <summary>
    /// Offcuts cut from trimmed bricks; they are dissolved separately from the tower on restart.
    /// </summary>
    List<Brick> brokeBricks = new List<Brick>();
    /// <summary>
    /// Maps a trimmed tower brick to its offcut so SetBrickColors can keep both the same colour;
    /// cleared at the end of RemoveBricksRoutine.
    /// </summary>
    Dictionary<Brick, Brick> mBrickToBrokeBrickConnection = new Dictionary<Brick,Brick>();

    /// <summary>
    /// Side the next brick flies in from; FlyInNextPlayerBrick flips it after each brick.
    /// </summary>
    bool lastStartDirectionLeft = true;
    /// <summary>
    /// Direction of the next Move tween; Move flips it after each leg.
    /// </summary>
    bool lastMoveDirectionLeft = true;

    public UnityEngine.Events.UnityEvent OnLoose;
    public UnityEngine.Events.UnityEvent OnWin;

    State mState = State.Playing;

    public Material brickMaterial;
    public GameObject parentOfBricks;
    public GameObject groundBricks;
    public Brick brickPrefab;
    public Camera mainCamera;

    public Color[] colors;
    public Color customBrickColor = Color.white;
    public int stepsBetweenColors = 5;
    [Header("Effects")]
    public int minHeightForFireworkAtFinish = 15;

    public float brickHeight = 1;
    public float startBrickWidth = 1.4f;
    public float snappingTolerance = 0.2f;
    public int stepsToWin = 15;
    public bool showDieAnimation = true;
    public float pitchStep = 0.01f;
    public float maxPitch = 2;
    public RangeFloat collectedCoinSoundPitchRange = new RangeFloat(0.9f, 1.1f);
    public RangeFloat coinIntoBucketSoundsPitchRange = new RangeFloat(0.75f, 1.25f);
    public RangeFloat dispenseSoundsPitchRange = new RangeFloat(0.75f, 1.25f);
    public RangeFloat dispenseSoundsVolumehRange = new RangeFloat(0.5f, 1);
    public RangeFloat fireworkSoundVolume = new RangeFloat(0.2f, 1);
    public RangeFloat fireworkSoundPitch = new RangeFloat(0.75f, 1.25f);
    /// <summary>
    /// Rises by pitchStep per snapped placement up to maxPitch and is reset to 1 by BreakFlow.
    /// </summary>
    float mPitch = 1;
    /// <summary>
    /// Copy of canvasScaler.scaleFactor made in UpdateUI; OnScaleCamera uses its inverse.
    /// </summary>
    float mCameraScaleFactor = 1;

    public RectTransform powerUpMenuRectTransform;
    public UnityEngine.UI.ScrollRect powerUpMenuScrollRect;
    public UnityEngine.UI.Button gameButton;

    /// <summary>
    /// Coins still pending; they are popped and the list cleared on a full FastRestart, and
    /// SetCoinNotWaiting drops one early.
    /// </summary>
    private List<PoolObject> mWaitingCollectableCoins = new List<PoolObject>();

    /// <summary>
    /// Screen half-width in world units, computed in Awake and used as the ground width before
    /// canvas scaling.
    /// </summary>
    float calculatedGroundBrickSize;

    [Header("BackgroundEffects")]
    public BackgroundEffects backgroundEffects;
    public ActionRotator effectActionRotator;
    public GameObject effectZoomScaleTarget;
    public RangeFloat visibilityPropabilityRange = new RangeFloat(0.1f, 1f);
    public RangeFloat visibilityPropabilityHeightRange = new RangeFloat(5, 100);

    [Header("UI")]
    public RectTransform relativeScale;
    public RectTransform relativePosition;
    public RectTransform canvas;
    public RectTransform mainCanvas;
    public UnityEngine.UI.CanvasScaler canvasScaler;

    public int minCoinsBeforeColorTutorial = 10;
    [Header("Gameplay")]
    public UnityEngine.UI.Text scoreText;
    int mScore;
    public int Score
    {
        get
        {
            return mScore;
        }
    }

    int mPerfectInRow;
    /// <summary>
    /// Reset on a snapped placement and raised by BreakFlow.
    /// </summary>
    int mMissplacedInRow;
    /// <summary>
    /// Sum of the starting widths of player bricks, added in CreateNextBrick and reset in
    /// OnRestart.
    /// </summary>
    float mBrickWidthSum;

    Brick lastBrick;
    /// <summary>
    /// Index of the topmost ground brick; removal loops stop above it so the ground survives a
    /// restart.
    /// </summary>
    int mLastRealGroundBrick;
    /// <summary>
    /// The running movement tween of the moving brick, killed when the brick is placed or the level
    /// ends.
    /// </summary>
    Tweener actualRunningTween;
    /// <summary>
    /// Incremented for each player brick created and decremented for each one removed.
    /// </summary>
    int playerBrickCounter = 0;
    float mLastBestScore = 0;
    float mCurrentSpeedMultiplicator = 1;
    /// <summary>
    /// When nonzero, the restart paths keep bricks below mSavedStateBrickIndex and skip the
    /// screenshot, the effect reset and OnRestart, only clearing this value.
    /// </summary>
    float mSavedStateAtScore = 0;
    int mSavedStateBrickIndex;

    bool mPlayerIsBelowBest = false;

    [Header("Screenshot Camera")]
    public Camera screenshotCamera;
    public ScreenshotDisplayer screenshotDisplayer;
    public UnityEngine.UI.CanvasScaler screenshotCanvasScaler;

    [Header("UserScoreLines")]
    public PoolMaster userScoreLinesPool;

    /// <summary>
    /// World y two brick heights above the latest placed brick, updated after each placement and in
    /// OnRestart.
    /// </summary>
    float towerHeight;
    float maxLevelWidth;
    /// <summary>
    /// World y of the top edge of the last ground brick; score 0 sits here.
    /// </summary>
    float mGroundLevel;
    Coroutine mRestartCoroutine;
    Coroutine mRemoveBrokeBricksCoRoutine;

    Coroutine mColorTutorialRoutine;
    bool mColorTutorialDone;
    bool mSlowDownTutorialDone;
    bool mCompressTutorialDone;
    bool mSaveStateTutorialDone;
    bool mExtendTutorialDone;
    Coroutine mTutorialRoutine;

    bool mPowerUpMenuMoveTutorialDone;

    /// <summary>
    /// True only while the tutorial coroutine field holds a running routine.
    /// </summary>
    public bool IsInsideTutorial
    {
        get
        {
            return mTutorialRoutine != null;
        }
    }

    public bool ColorTutorialDone
    {
        get
        {
            return mColorTutorialDone;
        }
        set
        {
            // Writes PlayerPrefs only when the value changes, so repeated sets do not touch
            // storage.
            if(mColorTutorialDone != value)
            {
                mColorTutorialDone = value;
                PlayerPrefs.SetInt("colorTutorialDone", mColorTutorialDone.ToInt());
            }
        }
    }

    public bool PowerUpMenuMovementTutorialDone
    {
        get
        {
            return mPowerUpMenuMoveTutorialDone;
        }
        set
        {
            if (mPowerUpMenuMoveTutorialDone != value)
            {
                mPowerUpMenuMoveTutorialDone = value;
                PlayerPrefs.SetInt("powerUpMenuMoveTutorialDone", mPowerUpMenuMoveTutorialDone.ToInt());
            }
        }
    }

    public bool SlowDownTutorialDone
    {
        get
        {
            return mSlowDownTutorialDone;
        }
        set
        {
            if (mSlowDownTutorialDone != value)
            {
                mSlowDownTutorialDone = value;
                PlayerPrefs.SetInt("slowDownTutorialDone", mSlowDownTutorialDone.ToInt());
            }
        }
    }

    public PoolMaster brokeLineEffectPool;
    public PoolMaster fireworkPool;
    public ParticleSystem groundFireParticleSystem;

    [Header("Sounds")]
    public AudioClip[] sounds;
    public AudioClip[] collectedCoinSounds;
    public AudioClip[] coinIntoBucketSounds;
    public AudioClip[] dispenceSounds;
    public AudioClip expandSound;
    public AudioClip collapseSound;
    public AudioClip clickSound;
    public AudioClip[] clappingSounds;
    public AudioClip[] fireworkSounds;

    AudioClip lastBrickStackSound;

    [Header("Tutorial")]
    public GameObject moveableItemsButtonPosition;
    public UnityEngine.UI.Button powerUpMenuButton;
    public string[] powerUpMenuTutorialText;
    public string powerUpTutorialText;
    public string powerUpMovementTutorialText;
    public string powerUpMenuTutorialFinishedText;

    public UnityEngine.UI.Button slowDownButton;
    public string slowDownTutorialText;

    public UnityEngine.UI.Button compressButton;
    public string compressTutorialText;

    public UnityEngine.UI.Button saveStateButton;
    public string saveStateTutorialText;

    public UnityEngine.UI.Button extendButton;
    public string extendTutorialText;

    public GameObject ColorPaletteButton;
    public string[] entranceTutorialText;
    public string changeColorTutorialText;
    public UnityEngine.UI.Button changeColorMenuButton;
    public string changeColorTutorialFinishedText;

    [Header("Message Texts")]
    public JumpInJumpOut messageJumpInJumpOut;
    public string[] wowMessage;
    public string[] beatBestMessage;
    public string[] beatAverageMessage;
    public string[] beatPlayerMessage;
    public string[] welcomeText;

    [Header("Useable")]
    public CollapsablePanel useableCollapsePanel;

    [Header("Collapse Panel")]
    public UnityEngine.UI.ScrollRect collapsePanelScrollRect;
    public UnityEngine.UI.Toggle autoCloseToggle;

    [Header("Testing")]
    public int blocksBuiltOnStart = 0;
    public int coinsOnStart = 0;
    public bool resetAchievementsOnStart = false;
    public bool testingBackgroundEffects = false;

    # region "Properties"

    /// <summary>
    /// The brick being placed, i.e. the last entry; null when the list is empty.
    /// </summary>
    private Brick ActualBrick
    {
        get
        {
            if(bricks.Count > 0)
                return bricks[bricks.Count - 1];
            return null;
        }
    }

    /// <summary>
    /// The supporting brick, i.e. the second-to-last entry; null with fewer than two bricks.
    /// </summary>
    private Brick LastBrick
    {
        get
        {
            if (bricks.Count > 1)
                return bricks[bricks.Count - 2];
            return null;
        }
    }

    # endregion

    /// <summary>
    /// Only these three flags are read from PlayerPrefs; the other done flags start false each
    /// session.
    /// </summary>
    void LoadTutorialStates()
    {
        mColorTutorialDone = PlayerPrefs.GetInt("colorTutorialDone", 0).ToBool();
        mPowerUpMenuMoveTutorialDone = PlayerPrefs.GetInt("powerUpMenuMoveTutorialDone", 0).ToBool();
        mSlowDownTutorialDone = PlayerPrefs.GetInt("slowDownTutorialDone", 0).ToBool();
    }

    /// <summary>
    /// Click clears this flag on every accepted click, so this must be called before the next click
    /// is handled.
    /// </summary>
    public void SetGameButtonToClickableState()
    {
        mGameButtonClickable = true;
    }

    /// <summary>
    /// Recolours every brick by its index in the list, giving bricks marked custom the
    /// complementary colour, and copies the result to any offcut mapped to that brick.
    /// </summary>
    public void SetBrickColors(Color[] colors, int stepsBetweenColors)
    {
        this.colors = colors;
        this.stepsBetweenColors = stepsBetweenColors;

        for (int i = 0; i < bricks.Count; i++)
        {
            if (bricks[i].customColorBrick)
                bricks[i].SpriteRenderer.color = GetColorByBrickNumber(i).ComplementaryColor();
            else
                bricks[i].SpriteRenderer.color = GetColorByBrickNumber(i);

            if(mBrickToBrokeBrickConnection.ContainsKey(bricks[i]) && mBrickToBrokeBrickConnection[bricks[i]] != null)
                mBrickToBrokeBrickConnection[bricks[i]].SpriteRenderer.color = bricks[i].SpriteRenderer.color;
        }
    }

    bool mGameButtonClickable = true;

    /// <summary>
    /// Renders the current view only when the state is Destroying: the screenshot camera copies the
    /// main camera's position and size, and its transform is scaled by size /
    /// minOrthographicZoomSize, so a size of 20 with a minimum of 10 gives scale 2.
    /// </summary>
    public IEnumerator TakeScreenshotRoutine()
    {
        screenshotDisplayer.SetSettings("I scored", mScore.ToString(), mScore > 1 ? "can you beat this?" : "yeah i know, i suck!");

        screenshotCamera.transform.parent.gameObject.SetActive(true);

        if (mState == State.Destroying)
        {
            screenshotCamera.gameObject.SetActive(true);

            screenshotCamera.transform.position = mainCamera.transform.position;
            screenshotCamera.orthographicSize = mainCamera.orthographicSize;

            screenshotCamera.transform.localScale = (screenshotCamera.orthographicSize / minOrthographicZoomSize).FillVector3();

            // Waits one frame so the copied camera settings and scale take effect before
            // rendering.
            yield return null;

            float aspectRatio = (float)Screen.width / Screen.height;

            Point renderingResolution = new Point(Screen.width, Screen.height);

            if (Screen.height > maxScreenshotResolution.y)
            {
                renderingResolution = new Point(((int)((maxScreenshotResolution.y / Screen.height) * Screen.width)), ((int)maxScreenshotResolution.y));
            }
            
            screenshotCamera.targetTexture = new RenderTexture(renderingResolution.x, renderingResolution.y, 24);

            // Renders into the texture and hands the resulting Texture2D to the displayer.
            TookScreenshot(screenshotCamera.targetTexture.ToTexture2D(screenshotCamera, new Point(0, 0), new Point(renderingResolution.x, renderingResolution.y)));

            // The RenderTexture is only needed for the copy, so it is destroyed right after.
            Destroy(screenshotCamera.targetTexture);

            screenshotCamera.transform.parent.gameObject.SetActive(false);
        }
    }

    private void TookScreenshot(Texture texture)
    {
        screenshotDisplayer.ShowScreenshot(texture);
    }

    /// <summary>
    /// Inverse of GetCurrentScore; with brickHeight 1 and ground level -4, score 5 maps to height
    /// 1.
    /// </summary>
    public float GetHeightByScore(float score)
    {
        return score * brickHeight + mGroundLevel;
    }

    /// <summary>
    /// Converts the canvas's bottom and top screen rows to world y and then to brick counts above
    /// the ground, adding one to the lower result when lower.y lies above its truncated value.
    /// </summary>
    private RangeInt GetVisibleScoreValueRange()
    {
        var canvasHeightHalf = canvas.rect.height * 0.5f;
        var lower = mainCamera.ScreenToWorldPoint(new Vector3(0, canvas.pivot.y - canvas.rect.height, 0));
        var upper = mainCamera.ScreenToWorldPoint(new Vector3(0, canvas.rect.height, 0));
        var lowerResult = (int)((lower.y / brickHeight) - mGroundLevel);
        var upperResult = (int)((upper.y / brickHeight) - mGroundLevel);
        return new RangeInt(lower.y > (int)lower.y ? lowerResult + 1 : lowerResult, upperResult);
    }

    /// <summary>
    /// Runs on every update of the zoom tween; dividing by the canvas scale factor keeps the ground
    /// and effects matched to the canvas, so a factor of 0.5 doubles the ground width.
    /// </summary>
    private void OnScaleCamera()
    {
        UpdateUI();
        float newScale = 1f / mCameraScaleFactor;
        groundBricks.transform.localScale = groundBricks.transform.localScale.SetX(calculatedGroundBrickSize * newScale);
        effectZoomScaleTarget.transform.localScale = newScale.FillVector3();
    }

    /// <summary>
    /// Starts a new run: with only ground bricks on top, CreateNextBrick builds a static base at
    /// startBrickWidth, then a moving brick flies in and every run counter is reset.
    /// </summary>
    private void OnRestart()
    {
        CreateNextBrick(false, false);
        // Reset before SetLastAttemptLine so the score text shows 0.
        mScore = 0;
        SetLastAttemptLine(mScore);
        towerHeight = ActualBrick.transform.position.y + brickHeight * 2;
        mCurrentSpeedMultiplicator = 1;
        FlyInNextPlayerBrick(towerHeight * zoomOutFactor / transform.localScale.y * 0.5f);
        StartCoroutine(CameraZoomOut());

        // With score 0 this takes the bottom end of the height range, unless testing forces full
        // visibility.
        backgroundEffects.visibilityPropability = testingBackgroundEffects ? 1f : visibilityPropabilityRange.ValueFromPercent(visibilityPropabilityHeightRange.PercentFromValue(mScore, true, true));
        backgroundEffects.effectIntensity = backgroundEffects.visibilityPropability;
        backgroundEffects.StartEffectLoop();

        mState = State.Playing;

        mPlayerIsBelowBest = false;
        mLastBestScore = 0;

        mBrickWidthSum = 0;
        mPerfectInRow = 0;
        mMissplacedInRow = 0;

        mSavedStateAtScore = 0;

        Game.Instance.AnalyticsGameStart();
    }

    /// <summary>
    /// Stacks one ground brick per whole brick height in the camera's orthographic size, so a size
    /// of 10 and a brickHeight of 1 gives 10 ground bricks, then adds the testing bricks and one
    /// static base brick; the first moving brick comes later from FlyInNextPlayerBrick.
    /// </summary>
    public void InitializeGame()
    {
        float counter = mainCamera.orthographicSize / brickHeight;
        float rest = brickHeight * (counter - (int)counter) + brickHeight * 0.5f;
        maxLevelWidth = calculatedGroundBrickSize;
        for (int i = 0; i < (int)counter; i++)
        {
            CreateNextBrick(true);
        }
        mLastRealGroundBrick = bricks.Count - 1;
        // Top edge of the last ground brick, the zero point for scores and heights.
        mGroundLevel = ActualBrick.transform.position.y + brickHeight * 0.5f;

        if(blocksBuiltOnStart > 0)
        {
            for (int i = 0; i < blocksBuiltOnStart; i++)
            {
                CreateNextBrick(false);
            }
        }
        CreateNextBrick(false);
    }

    public void PrepareGame()
    {
        if (!Application.isPlaying)
            return;

        // Chooses the side the first brick flies in from.
        lastStartDirectionLeft = Random.Range(0, 2) == 0;
    }

    private void Awake()
    {
        kInstance = this;

        LoadTutorialStates();

        // Negates the world x of the screen point that
        // CommonFunction.GetPositionSnappedOnRectangleBorders returns for the left side at half
        // the canvas size, giving a positive width when that point lies left of the origin.
        calculatedGroundBrickSize = -mainCamera.ScreenToWorldPoint(CommonFunction.GetPositionSnappedOnRectangleBorders(RectangleSides.LEFT, mainCanvas.rect.size * 0.5f)).x;

        float inverseCanvasScaleFactor = 1f / canvasScaler.scaleFactor;

        // Divided by the canvas scale factor, as OnScaleCamera does later, so the ground matches
        // the canvas's scaling.
        groundBricks.transform.localScale = groundBricks.transform.localScale.SetX(calculatedGroundBrickSize * inverseCanvasScaleFactor);
        
        effectZoomScaleTarget.transform.localScale = inverseCanvasScaleFactor.FillVector3();
    }

    /// <summary>
    /// Builds one brick on top of the current topmost brick (one brickHeight higher), or at the
    /// bottom of the camera view when the list is empty. Player bricks copy the width of the top
    /// brick when it is a player brick, else startBrickWidth. The colour index is the count before
    /// insertion, and insertIndex -1 appends.
    /// </summary>
    private Brick CreateNextBrick(bool ground = false, bool customBrickColor = false, int insertIndex = -1)
    {
        Brick brick = Instantiate(brickPrefab);

        if (ground)
            brick.transform.SetParent(groundBricks.transform);
        else
            brick.transform.SetParent(parentOfBricks.transform);

        if(ground)
        {
            brick.transform.localScale = new Vector3(1, brickHeight, 1);
        }
        else
        {
            playerBrickCounter++;
            if (ActualBrick != null && !ActualBrick.groundBrick)
                brick.transform.localScale = new Vector3(ActualBrick.transform.localScale.x, brickHeight, 1);
            else
                brick.transform.localScale = new Vector3(startBrickWidth, brickHeight, 1);

            int testCounter = playerBrickCounter - 1;

            mBrickWidthSum += brick.transform.localScale.x;
        }

        if (bricks.Count != 0)
            brick.transform.localPosition = new Vector3(0, ActualBrick.transform.localPosition.y + brickHeight, 0);
        else
            brick.transform.localPosition = new Vector3(0, -mainCamera.orthographicSize + brickHeight / 2, 0);

        brick.groundBrick = ground;
        brick.customColorBrick = customBrickColor;
        brick.SpriteRenderer.material = brickMaterial;

        if (customBrickColor)
            brick.SpriteRenderer.color = this.customBrickColor;
        else
            brick.SpriteRenderer.color = GetColorByBrickNumber(bricks.Count);

        if (insertIndex == -1)
            bricks.Add(brick);
        else
            bricks.Insert(insertIndex, brick);

        return brick;
    }

    /// <summary>
    /// Adds a moving brick just outside minOrthographicZoomSize on the current side and tweens it
    /// to the far end of its range, and Move takes over from there. With lastStartDirectionLeft
    /// true, a width of 1.4 and a minimum of 10, it starts at x 10.7 and flies to
    /// -movingDistance/2. The camera follows the new brick's height over one second.
    /// </summary>
    public void FlyInNextPlayerBrick(float scale = 1)
    {
        mState = State.Playing;
        Brick flyInObject = CreateNextBrick();

        mCurrentSpeedMultiplicator += movingSpeedIncreaseStep;

        mainCamera.transform.DOMoveY(ActualBrick.transform.position.y, 1).OnUpdate(UpdateUI);
        float flyBrickSize = flyInObject.transform.localScale.x;
        float newX;
        
        if (lastStartDirectionLeft)
            newX = minOrthographicZoomSize + flyBrickSize / 2;
        else
            newX = -minOrthographicZoomSize - flyBrickSize / 2;

        flyInObject.transform.localPosition = new Vector3(newX, flyInObject.transform.localPosition.y, flyInObject.transform.localPosition.z);

        float currentHeight = GetCurrentHeight();

        float currentScore = GetCurrentScore(currentHeight);

        if (lastStartDirectionLeft)
        {
            actualRunningTween = flyInObject.transform.DOLocalMoveX(-movingDistance / 2, flyInDuration / mCurrentSpeedMultiplicator).SetEase(flyInEase).OnComplete(Move);
        }
        else
        {
            actualRunningTween = flyInObject.transform.DOLocalMoveX(movingDistance / 2, flyInDuration / mCurrentSpeedMultiplicator).SetEase(flyInEase).OnComplete(Move);
        }

        // After the flip, lastMoveDirectionLeft takes the new value, so the first Move leg heads
        // back toward the start side.
        lastStartDirectionLeft = !lastStartDirectionLeft;

        lastMoveDirectionLeft = lastStartDirectionLeft;
    }

    /// <summary>
    /// Each leg's OnComplete calls Move again, so the brick ping-pongs until StopMoving or LevelEnd
    /// kills actualRunningTween.
    /// </summary>
    void Move()
    {
        float currentHeight = GetCurrentHeight();
        float currentScore = GetCurrentScore(currentHeight);

        if (lastMoveDirectionLeft)
        {
            actualRunningTween = ActualBrick.transform.DOLocalMoveX(-movingDistance / 2, movingDuration / mCurrentSpeedMultiplicator).SetEase(movementEase).OnComplete(Move);
        }
        else
        {
            actualRunningTween = ActualBrick.transform.DOLocalMoveX(movingDistance / 2, movingDuration / mCurrentSpeedMultiplicator).SetEase(movementEase).OnComplete(Move);
        }
        
        lastMoveDirectionLeft = !lastMoveDirectionLeft;
    }

    void UpdateUI()
    {
        float score = (mainCamera.transform.position.y - mGroundLevel) / brickHeight - brickHeight * 0.5f;

        float uielementHeight = mainCamera.WorldToScreenPoint(new Vector3(0, mainCamera.transform.position.y, 0)).y;
        float calculatedlength = mainCamera.WorldToScreenPoint(new Vector3(0, 0, 0)).y;
        
        // Scales the UI inversely to the zoom: an orthographic size of 20 with a minimum of 10
        // gives 0.5.
        canvasScaler.scaleFactor = minOrthographicZoomSize / mainCamera.orthographicSize;
        mCameraScaleFactor = canvasScaler.scaleFactor;
    }

    private void ShootFirework()
    {
        // Fires from a quarter of the canvas's world height below the camera centre.
        ShootFirework(mainCamera.transform.position.y - canvas.rect.height * 0.25f * canvas.transform.localScale.y);
    }

    private void ShootFirework(float fromHeightPos)
    {
        PoolObject obj = fireworkPool.Pop(true);
        obj.transform.position = new Vector3(0, fromHeightPos, 0);
        obj.transform.rotation = fireworkPool.instancingObject.transform.rotation;
        ParticleEmitterSetting particleEmitterSetting = obj.GetComponent<ParticleEmitterSetting>();
        // Listeners are cleared first because the pooled object is reused and would otherwise play
        // the sound once per earlier use.
        particleEmitterSetting.onBurstIteration.RemoveAllListeners();
        particleEmitterSetting.onBurstIteration.AddListener(PlayFireworkSound);
        particleEmitterSetting.Burst();
    }

    public void PlayFireworkSound()
    {
        AudioPoolHelper.Play(fireworkSounds.Random(), fireworkSoundVolume.Random(0), fireworkSoundPitch.Random(0.1f));
    }

    /// <summary>
    /// A new random clip is chosen only when mPerfectInRow is 1, i.e. at the first snap of a streak
    /// or right after BreakFlow, and then repeats with a rising pitch.
    /// </summary>
    private void PlayBrickStackSound()
    {
        if(mPerfectInRow == 1)
            lastBrickStackSound = sounds.Random();
        AudioPool.Instance.Play(lastBrickStackSound, 1, mPitch);
    }

    private void BreakFlow()
    {
        mMissplacedInRow++;
        // Set to 1 rather than 0, so a snap right after a miss starts counting from 2.
        mPerfectInRow = 1;
        mPitch = 1;
    }

    private void IncreasePitch()
    {
        if (mPitch < maxPitch)
            mPitch += pitchStep;
    }

    /// <summary>
    /// Places the moving brick against its support. The click is ignored when the support's width
    /// around the brick's centre lies fully outside the canvas. It is accepted when the centre is
    /// within one full support width of the support's centre, and is then snapped or trimmed.
    /// Otherwise the run is lost.
    /// </summary>
    public void StopMoving()
    {
        float canvasWidth = canvas.rect.width * canvas.transform.localScale.x;
        if (canvas.transform.position.x - canvasWidth * 0.5f >= ActualBrick.transform.localPosition.x + LastBrick.transform.localScale.x * 0.5f ||
            canvas.transform.position.x + canvasWidth * 0.5f <= ActualBrick.transform.localPosition.x - LastBrick.transform.localScale.x * 0.5f)
        {
            return;
        }

        if (ActualBrick.transform.localPosition.x <= LastBrick.transform.localPosition.x + LastBrick.transform.localScale.x)
        {
            if (ActualBrick.transform.localPosition.x >= LastBrick.transform.localPosition.x - LastBrick.transform.localScale.x)
            {
                // The score rises for every accepted brick, including trimmed ones.
                SetLastAttemptLine(mScore += 1);

                effectActionRotator.Rotate(-1);

                Vector3 restLocalPosition = ActualBrick.transform.localPosition;
                if (actualRunningTween != null)
                    actualRunningTween.Kill();
                
                float leftBrickHalfWidth = ActualBrick.transform.localScale.x / 2;
                float dif = ActualBrick.transform.localPosition.x - LastBrick.transform.localPosition.x;
                float dif2 = LastBrick.transform.localPosition.x - ActualBrick.transform.localPosition.x;
                // Beyond snappingTolerance the brick is cut to the overlap. With the support at 0,
                // both 1.4 wide, and the brick at 0.5: dif 0.5, the brick moves to 0.25 with width
                // 0.9, and an offcut 0.5 wide sits at 0.95, covering 0.7 to 1.2.
                if (dif != 0 && Mathf.Abs(dif) > snappingTolerance)
                {
                    BreakFlow();

                    PlayBrickStackSound();

                    Brick brokeUpBrick = Instantiate(brickPrefab);
                    brokeBricks.Add(brokeUpBrick);
                    // Dictionary.Add throws if this brick already has an offcut; each brick is
                    // trimmed at most once because it stops being ActualBrick here.
                    mBrickToBrokeBrickConnection.Add(ActualBrick, brokeUpBrick);

                    brokeUpBrick.transform.SetParent(parentOfBricks.transform);

                    float halfDif = dif / 2;
                    ActualBrick.transform.localPosition -= new Vector3(halfDif, 0);

                    if (dif < 0)
                    {
                        ActualBrick.transform.localScale = new Vector3(LastBrick.transform.localScale.x + dif, ActualBrick.transform.localScale.y, ActualBrick.transform.localScale.z);
                        brokeUpBrick.transform.localPosition = new Vector3(ActualBrick.transform.localPosition.x - ActualBrick.transform.localScale.x / 2 + halfDif, ActualBrick.transform.localPosition.y, ActualBrick.transform.localPosition.z);
                    }
                    else
                    {
                        ActualBrick.transform.localScale = new Vector3(LastBrick.transform.localScale.x - dif, ActualBrick.transform.localScale.y, ActualBrick.transform.localScale.z);
                        brokeUpBrick.transform.localPosition = new Vector3(ActualBrick.transform.localPosition.x + ActualBrick.transform.localScale.x / 2 + halfDif, ActualBrick.transform.localPosition.y, ActualBrick.transform.localPosition.z);
                    }

                    brokeUpBrick.transform.localScale = new Vector3(Mathf.Abs(dif), ActualBrick.transform.localScale.y, ActualBrick.transform.localScale.z);

                    SpriteRenderer renderer = brokeUpBrick.SpriteRenderer;
                    renderer.material = brickMaterial;
                    renderer.color = ActualBrick.SpriteRenderer.color;

                    Rigidbody2D rigidBody = brokeUpBrick.gameObject.AddComponent<Rigidbody2D>();
                    rigidBody.gravityScale = gravityScale;

                    // When the die animation is off, the offcut stays until the restart routines
                    // dissolve it.
                    if(showDieAnimation)
                        brokeUpBrick.transform.DOScale(0, resizeDuration).OnComplete(()=> { Destroy(brokeUpBrick.gameObject); });
                }
                else
                {
                    mPerfectInRow++;
                    mMissplacedInRow = 0;

                    PlayBrickStackSound();

                    // Within tolerance the brick copies the support's x exactly, so widths do not
                    // shrink.
                    ActualBrick.transform.localPosition = new Vector3(LastBrick.transform.localPosition.x, ActualBrick.transform.localPosition.y, ActualBrick.transform.localPosition.z);

                    IncreasePitch();
                }

                towerHeight = ActualBrick.transform.position.y + brickHeight * 2;

                backgroundEffects.visibilityPropability = testingBackgroundEffects ? 1f : visibilityPropabilityRange.ValueFromPercent(visibilityPropabilityHeightRange.PercentFromValue(mScore, true, true));
                backgroundEffects.effectIntensity = backgroundEffects.visibilityPropability;

                // This appends the next brick, so below this line LastBrick is the brick just
                // placed.
                FlyInNextPlayerBrick();

                PoolObject brokeLineEffectsParent = brokeLineEffectPool.Pop(true);
                ParticleEmitterSettingsGroup brokeLineEffects = brokeLineEffectsParent.GetComponent<ParticleEmitterSettingsGroup>();

                for (int i = 0; i < brokeLineEffects.particleEmitterSettingArray.Length; i++)
                {
                    ParticleSystem.ShapeModule shape = brokeLineEffects.particleEmitterSettingArray[i].targetParticleSystem.shape;
                    shape.radius = LastBrick.transform.localScale.x * 0.5f;
                    // The line effect sits at the bottom edge of the placed brick, with a radius
                    // of half its width.
                    brokeLineEffects.transform.position = new Vector3(LastBrick.transform.position.x, LastBrick.transform.position.y - brickHeight * 0.5f, brokeLineEffects.transform.position.z);
                }
                brokeLineEffects.Burst();
                screenshotDisplayer.Hide();
                // Returning here skips the loss handling below.
                return;
            }
        }
        // A miss: the brick gets physics and falls, the tween stops, and fireworks play when the
        // score is at least minHeightForFireworkAtFinish.
        Rigidbody2D rigidBody2 = ActualBrick.gameObject.AddComponent<Rigidbody2D>();
        rigidBody2.gravityScale = gravityScale;
        LevelEnd();
        int shootCount = 10;
        if (minHeightForFireworkAtFinish <= mScore)
        {
            AudioPoolHelper.Play(clappingSounds.Random(), 1, 1);
            // Ten shots spread evenly over cameraMoveTime.
            StartCoroutine(CommonFunction.ExecuteLoop(ShootFirework, shootCount, cameraMoveTime / shootCount));
        }
        OnLoose.Invoke();
        // Restart runs before the analytics calls, which still see the final mScore because
        // OnRestart only runs after the coroutine yields.
        Restart();

        const string looseEventMessage = "GameLost";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add("gameTime", Time.time);
        eventValues.Add("current", mScore);
        Analytics.CustomEvent(looseEventMessage, eventValues);

        Game.Instance.AnalyticsGameEnd(mScore);
        Game.Instance.SaveGameTime();
    }

    /// <summary>
    /// Top edge of the support brick; it needs at least two bricks in the list.
    /// </summary>
    public float GetCurrentHeight()
    {
        return LastBrick.transform.position.y + brickHeight * 0.5f;
    }

    /// <summary>
    /// Bricks above the ground: with height 5, ground -4 and brickHeight 1, this gives 9.
    /// </summary>
    public float GetCurrentScore(float currentHeight)
    {
        return (currentHeight - mGroundLevel) / brickHeight;
    }

    public float GetBrickCountByDistance(float distance)
    {
        return distance / brickHeight;
    }

    public float GetScoreByHeight(float distance)
    {
        return distance / brickHeight;
    }

    public void SetLastAttemptLine(int score)
    {
        scoreText.text = score.ToString();
    }

    #region "Restart"

    /// <summary>
    /// Kept so FastRestart can stop this slow, timed restart.
    /// </summary>
    public void Restart()
    {
        mRestartCoroutine = StartCoroutine(RestartRoutine());
    }

    /// <summary>
    /// Skips the timed restart when the player clicks during Destroying. On a full restart it zooms
    /// out, takes a screenshot only if the displayer is hidden, stops both removal routines and
    /// dissolves the offcuts. It then removes player bricks at once, top down.
    /// </summary>
    private void FastRestart()
    {
        if (mSavedStateAtScore == 0)
        {
            StartCoroutine(CameraZoomOut());

            if (screenshotDisplayer.canvasGroup.alpha == 0)
                StartCoroutine(TakeScreenshotRoutine());

            if (mRestartCoroutine != null)
                StopCoroutine(mRestartCoroutine);

            if (mRemoveBrokeBricksCoRoutine != null)
                StopCoroutine(mRemoveBrokeBricksCoRoutine);
            
            for (int i = brokeBricks.Count - 1; i >= 0; i--)
            {
                brokeBricks[i].Dissolve();
            }

            backgroundEffects.End();
        }
        
        for (int i = bricks.Count - 1; i > mLastRealGroundBrick; i--)
        {
            bricks[i].Dissolve();
            bricks.RemoveAt(i);
            playerBrickCounter--;

            // With a saved state, removal stops after the brick at mSavedStateBrickIndex has been
            // removed.
            if (mSavedStateAtScore > 0 && mSavedStateBrickIndex >= i)
                break;
        }

        if (mSavedStateAtScore == 0)
        {
            PopWaitingCoins();
        }

        // A saved-state restart only clears the saved score and leaves the remaining tower as it
        // is.
        if (mSavedStateAtScore == 0)
            OnRestart();
        else
            mSavedStateAtScore = 0;
    }

    public void SetCoinNotWaiting(PoolObject poolObject)
    {
        mWaitingCollectableCoins.Remove(poolObject);
    }

    /// <summary>
    /// Each waiting coin is popped, then the whole list is cleared at once.
    /// </summary>
    private void PopWaitingCoins()
    {
        for (int i = 0; i < mWaitingCollectableCoins.Count; i++)
        {
            mWaitingCollectableCoins[i].Pop();
        }
        mWaitingCollectableCoins.Clear();
    }

    /// <summary>
    /// Timed loss sequence: switch to Destroying so clicks trigger FastRestart, zoom out, take the
    /// screenshot (with waits around it above the firework height), then dissolve offcuts alongside
    /// the tower and finally start a new run.
    /// </summary>
    public IEnumerator RestartRoutine()
    {
        if (mSavedStateAtScore == 0)
        {
            mState = State.Destroying;

            StartCoroutine(CameraZoomOut());

            if (mScore > minHeightForFireworkAtFinish)
            {
                yield return new WaitForSeconds(waitTimeBeforeRestart * screenshotwaitTimeFraction);
                yield return TakeScreenshotRoutine();
                yield return new WaitForSeconds(waitTimeBeforeRestart * (1f - screenshotwaitTimeFraction));
            }
            else
            {
                yield return TakeScreenshotRoutine();
            }

            // Not awaited, so the offcuts dissolve while RemoveBricksRoutine runs.
            mRemoveBrokeBricksCoRoutine = StartCoroutine(RemoveBrokeBricksRoutine());
            
            backgroundEffects.DimOut();
        }
        
        yield return RemoveBricksRoutine();
        OnRestart();
    }

    /// <summary>
    /// Dissolves offcuts from the top of the list at even intervals over removeTime; 4 offcuts with
    /// removeTime 2 go one every 0.5 s.
    /// </summary>
    IEnumerator RemoveBrokeBricksRoutine()
    {
        float timeStep = removeTime / brokeBricks.Count;
        for (int i = brokeBricks.Count - 1; i >= 0; i--)
        {
            brokeBricks[i].Dissolve();
            brokeBricks.RemoveAt(i);
            yield return new WaitForSeconds(timeStep);
        }
        while (brokeBricks.Count > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        brokeBricks.Clear();
    }

    IEnumerator RemoveBricksRoutine()
    {
        // The step divides by the whole list, ground included, so player bricks take less than
        // removeTime in total: 10 ground and 5 player bricks with removeTime 2 go one every 0.133
        // s, about 0.67 s overall.
        float timeStep = removeTime / bricks.Count;
        for (int i = bricks.Count - 1; i > mLastRealGroundBrick; i--)
        {
            bricks[i].Dissolve();
            bricks.RemoveAt(i);
            playerBrickCounter--;

            if (mSavedStateAtScore > 0 && mSavedStateBrickIndex >= i)
                break;

            yield return new WaitForSeconds(timeStep);
        }

        // Cleared after removal so the removed bricks no longer map to offcuts.
        mBrickToBrokeBrickConnection.Clear();
    }

    #endregion

    /// <summary>
    /// Fits the tower in view: height is the top of the support plus one brick, the size is half of
    /// height * zoomOutFactor / this object's y scale, clamped to the minimum. With height 30,
    /// factor 1 and scale 1 this gives 15. The camera moves to height / 2 - brickHeight.
    /// </summary>
    private IEnumerator CameraZoomOut()
    {
        float height = GetCurrentHeight();
        height += brickHeight;

        float zoom = height * zoomOutFactor / transform.localScale.y * 0.5f;

        if (zoom < minOrthographicZoomSize)
            zoom = minOrthographicZoomSize;

        mainCamera.DOOrthoSize(zoom, zoomOutTime).SetEase(zoomOutEase).OnUpdate(OnScaleCamera);

        // Only the move tween is awaited; the size tween runs alongside it and calls
        // OnScaleCamera.
        yield return mainCamera.transform.DOMoveY(height / 2 - brickHeight, cameraMoveTime).SetEase(cameraMoveEase).OnUpdate(() => { UpdateUI(); }).WaitForCompletion();
    }

    /// <summary>
    /// The position is read before Kill and written back after it, so the brick stays where it was
    /// when clicked; Finished makes Click ignore input until the restart switches to Destroying.
    /// </summary>
    public void LevelEnd()
    {
        Vector3 restPosition = ActualBrick.transform.localPosition;
        actualRunningTween.Kill();
        mState = State.Finished;
        ActualBrick.transform.localPosition = restPosition;
    }

    private Color GetColorByBrickNumber(int index)
    {
        // The list index picks the colour, so a brick's colour depends only on its height in the
        // tower.
        return CommonFunction.GetColorByInterpolation(colors, stepsBetweenColors, index);
    }

    /// <summary>
    /// Accepts one click and then locks until SetGameButtonToClickableState; outside the editor the
    /// first touch position is read.
    /// </summary>
    public void Click()
    {
        if (!mGameButtonClickable)
            return;

        mGameButtonClickable = false;

        switch (mState)
        {
            case State.Playing:
                Ray ray = mainCamera.ScreenPointToRay(Application.isEditor ? Input.mousePosition : new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0));
                StopMoving();

                break;
            case State.Finished:
                break;
            case State.Destroying:
                ray = mainCamera.ScreenPointToRay(Application.isEditor ? Input.mousePosition : new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0));
                FastRestart();
                break;
            case State.Tutorial:
                break;
        }
    }
}
