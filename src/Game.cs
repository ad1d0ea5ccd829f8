/*
 * Scene-wide singleton that starts each round, tracks total play time across sessions, and reports
 * game starts and ends to Unity Analytics and Fabric Answers. Awake publishes the instance, sets
 * the frame rate, loads the saved play time and calls BrickManager.PrepareGame. Start then calls
 * InitializeGame and begins the first round. Accumulated play time also gates ads through ShowAds.
 * The class further holds leaderboard data (score lists, profile pictures, events) that other
 * components fill and read.
 */
using System;
using System.Collections.Generic;
using Fabric.Answers;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;

public class Game : MonoBehaviour
{
    [Serializable]
    public class ScoresReadyEvent : UnityEngine.Events.UnityEvent<IScore[]>
    {
    }

    [Serializable]
    public class UserRankLoaded : UnityEngine.Events.UnityEvent<int>
    {
    }

    /// <summary>
    /// Set in Awake; Instance is null before then, and with several Game objects it points to the
    /// last one to wake.
    /// </summary>
    private static Game kInstance;

    public Camera GameCamera;
    public BrickManager brickManager;
    public CameraColor cameraColor;

    public GameObject adBlockButton;
    public GameObject shopButton;

    public ScoresReadyEvent onScoresReady;
    public UserRankLoaded onUserRankLoaded;
    public UnityEngine.Events.UnityEvent onScoresLoaded;
    public UnityEngine.Events.UnityEvent scoresPrepared;

    public RectTransform canvas;

    public bool testingMode;
    public string crypt;

    private float mGameTime;
    private float mLastSavedGameTime;
    private DateTime mLastReceivedCoinsDate;

    [Header("SocialMedia")] public string twitterLink;

    public string appRatingLink;

    [Header("Ads")] public float minTimeBeforeAds = 300;

    private float mAverageScore;

    [Header("Performance")] public int targetFramerate = 60;

    private Dictionary<string, Texture> mProfilePictureDictionary =
        new Dictionary<string, Texture>();

    private Dictionary<int, List<IScore>> mScoreDictionary = new Dictionary<int, List<IScore>>();
    public float scoreboardsRefreshInterval = 60;
    public float maxSignInTime = 5f;
    private IScore mUserScore;
    private IScore[] mScores;

    public static Game Instance => kInstance;

    public float GameTime => mGameTime;

    /// <summary>
    /// Ads are allowed only after minTimeBeforeAds seconds of play, 300 by default, counted across
    /// sessions because mGameTime is saved in PlayerPrefs.
    /// </summary>
    public bool ShowAds => mGameTime > minTimeBeforeAds;

    public IScore UserScore => mUserScore;

    public Dictionary<string, Texture> ProfilePictureDictionary => mProfilePictureDictionary;

    public Dictionary<int, List<IScore>> ScoresDictionary => mScoreDictionary;

    public void RegisterLoadedProfilePicture(IUserProfile userProfile, Texture texture)
    {
        // Dictionary.Add throws ArgumentException on a duplicate id, so each profile may be
        // registered only once.
        mProfilePictureDictionary.Add(userProfile.id, texture);
    }

    private void Awake()
    {
        kInstance = this;

        Application.targetFrameRate = targetFramerate;

        // Defaults to 0 on first launch.
        mGameTime = PlayerPrefs.GetFloat("gameTime", 0);
        // BrickManager.Instance must already be set when this Awake runs; PrepareGame here comes
        // before InitializeGame in Start.
        BrickManager.Instance.PrepareGame();
    }

    public void SaveGameTime()
    {
        // Adds unscaled seconds since the previous save: a save at 100 s then one at 160 s adds 60
        // s. mLastSavedGameTime starts at 0, so the first call adds all time since startup.
        mGameTime += Time.unscaledTime - mLastSavedGameTime;
        mLastSavedGameTime = Time.unscaledTime;
        PlayerPrefs.SetFloat("gameTime", mGameTime);
        PlayerPrefs.Save();
    }

    private void Start()
    {
        BrickManager.Instance.InitializeGame();
        StartNewGame();
        Analytics.CustomEvent("GameStarted",
            new Dictionary<string, object>
            {
                {"sessionTime", Time.time},
                {"current", BrickManager.Instance.Score},
                {"gameTime", mGameTime}
            });
    }

    /// <summary>
    /// IScore built by setting fields directly; ReportScore throws NotImplementedException, so
    /// instances can be read but not submitted.
    /// </summary>
    public class ScoreTest : IScore
    {
        public string leaderBoardID;
        public long rawValue;
        public DateTime date;
        public string formattedValue;
        public string userID;
        public int rank;

        public ScoreTest(long value)
        {
            rawValue = value;
        }

        string IScore.leaderboardID
        {
            get => leaderBoardID;
            set => leaderBoardID = value;
        }

        long IScore.value
        {
            get => rawValue;
            set => rawValue = value;
        }

        DateTime IScore.date => date;
        string IScore.formattedValue => formattedValue;
        string IScore.userID => userID;
        int IScore.rank => rank;

        public void ReportScore(Action<bool> callback)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Each round begins by asking brickManager to fly in the next player brick, setting the camera
    /// color and logging the start.
    /// </summary>
    public void StartNewGame()
    {
        brickManager.FlyInNextPlayerBrick(1);
        cameraColor.SetColor();
        AnalyticsGameStart();
    }

    public void AnalyticsGameStart()
    {
        // lastScore is BrickManager's score at the moment the new round is logged.
        Answers.LogLevelStart("StackStart",
            new Dictionary<string, object>
            {
                {"sessionTime", Time.time},
                {"gameTime", mGameTime},
                {"lastScore", BrickManager.Instance.Score}
            });
    }

    public void AnalyticsGameEnd(int score)
    {
        // The final score is passed as its own argument and success is always reported as true;
        // lastScore still reads BrickManager.Instance.Score at call time.
        Answers.LogLevelEnd("StackEnd", score, true, new Dictionary<string, object>
        {
            {"sessionTime", Time.time},
            {"gameTime", mGameTime},
            {"lastScore", BrickManager.Instance.Score}
        });
    }
}
