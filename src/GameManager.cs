/*
 * Drives each round from the title screen through a timed stage to the result screen, and wires up
 * banner and interstitial ads, Google Play Games leaderboards and store links. Start finds the
 * player, control target and UI in the scene, builds the LevelManager and runs TitleLoop, which
 * ticks obstacles until startGame sets mIsFinishTitle. startGame runs GameLoop: StageStarting
 * builds the stage, StagePlaying ticks control, player, obstacles and XP every frame until the
 * clear or cancel flag is set or the timer runs out, and showResult records and uploads the
 * scores. Points travel from obstacles through GameState's buffer into the player's XP once per
 * frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SocialPlatforms;
using GoogleMobileAds.Api;
using GooglePlayGames;
using Lean.Localization;

/// <summary>
/// Order 1 runs this Start after default-order scripts such as Player, whose Start caches the
/// transform that TitleLoop reads through mPlayer.Pos on its very first tick.
/// </summary>
[DefaultExecutionOrder(1)]
public class GameManager : MonoBehaviour
{
    Player mPlayer;
    PlayerControl mPlayerControl;
    UIManager mUIManager;
    LevelManager mLevelManager;
    /// <summary>
    /// Seconds left in the stage: loadStage sets it to LimitTime and StagePlaying subtracts each
    /// frame's deltaTime.
    /// </summary>
    float mTime;
    /// <summary>
    /// Set false by StageStarting; when true it ends StagePlaying, triggers the complete effect and
    /// obstacle Finish, and adds 0.3 s before the result.
    /// </summary>
    bool mIsClear;
    /// <summary>
    /// When true it ends StagePlaying and makes GameLoop return before showResult, so no result
    /// screen, score upload or clear count happens.
    /// </summary>
    bool mIsCancelGame;
    /// <summary>
    /// TitleLoop keeps ticking obstacles while this is false; startGame sets it true to end that
    /// loop.
    /// </summary>
    bool mIsFinishTitle;
    BannerView mBannerView;
    InterstitialAd mInterstitial;
    /// <summary>
    /// Set when showResult displays the interstitial, so the next startGame builds and loads a
    /// fresh one.
    /// </summary>
    bool mIsShowInterstitialAd;

    string rankingTotalID = GPGSIds.leaderboard_total_points;
    string rankingCumulativeID = GPGSIds.leaderboard_cumulative_points;
    string rankingPeopleID = GPGSIds.leaderboard_people;
    string rankingVehiclesID = GPGSIds.leaderboard_vehicle;
    string rankingSignID = GPGSIds.leaderboard_sign;

    void Awake()
    {

    }

    void Start()
    {
        // Play Games is activated before setupTitle checks Social.localUser, so that check and the
        // later score calls go through it.
        setupRanking();
        setupAd();

        mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        mPlayerControl = GameObject.Find("PlayerControlTarget").GetComponent<PlayerControl>();
        mUIManager = GameObject.Find("UIManager").GetComponent<UIManager>();
        var satoRootGO = GameObject.Find("SatoRoot");
        var stageRootGO = GameObject.Find("StageRoot");

        // LevelManager is a plain class, not a component, so it is created here and handed the two
        // roots whose children ClearStage destroys.
        mLevelManager = new LevelManager();
        mLevelManager.Init(stageRootGO, satoRootGO);

        mUIManager.ShowUI(Step.Title);

        // Runs after mLevelManager exists because setupTitle collects obstacles and starts
        // TitleLoop, which updates them at once.
        setupTitle();
    }

    void setupAd()
    {
        var android_appID = "YOUR_ADMOB_APP_ID";

        var banner_id = "YOUR_BANNER_AD_UNIT_ID";

        MobileAds.Initialize(android_appID);
        // バナー作成
        mBannerView = new BannerView(banner_id, AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID_1")
                                                   .AddTestDevice("YOUR_TEST_DEVICE_ID_2")
                                                   .Build();
        // バナー読み込み
        mBannerView.LoadAd(request);

        // Creates the first interstitial; later ones are rebuilt in startGame after each showing.
        setupInterstitialAd();
    }

    void setupRanking()
    {
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        // The result of this first sign-in is ignored; setupTitle checks authenticated itself and
        // retries sign-in when needed.
        Social.localUser.Authenticate((bool success) =>
        {

        });
    }

    void setupTitle()
    {
        mIsFinishTitle = false;
        // NavMesh source objects are activated so BuildNavMesh includes them, then only their
        // renderers are turned off, leaving them active but invisible.
        var rootGO = GameObject.Find("NavMeshObjects");
        var objectRootTransform = rootGO.transform;
        for (int i = 0; i < objectRootTransform.childCount; i++)
        {
            objectRootTransform.GetChild(i).gameObject.SetActive(true);
        }
        var surface = rootGO.GetComponent<UnityEngine.AI.NavMeshSurface>();
        surface.BuildNavMesh();
        for (int i = 0; i < objectRootTransform.childCount; i++)
        {
            objectRootTransform.GetChild(i).gameObject.GetComponent<MeshRenderer>().enabled = false;
        }

        // Placeholder until updateRanking's callback fills the texts; a failed sign-in replaces it
        // with the no-data message.
        GameObject.Find("RankText").GetComponent<UnityEngine.UI.Text>().text = "Loading ranking...";
        GameObject.Find("HighScoreText").GetComponent<UnityEngine.UI.Text>().text = string.Empty;
        if (Social.localUser.authenticated)
        {
            updateRanking();
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    updateRanking();
                }
                else
                {
                    var text = "No ranking data";
                    GameObject.Find("RankText").GetComponent<UnityEngine.UI.Text>().text = text;
                    GameObject.Find("HighScoreText").GetComponent<UnityEngine.UI.Text>().text = string.Empty;
                }
            });
        }

        // Collects the obstacles present on the title screen so TitleLoop can move them before any
        // stage is loaded.
        mLevelManager.setupObstacles();
        StartCoroutine(TitleLoop());
    }

    /// <summary>
    /// Ticks every collected obstacle once per frame with the player's level and position; the flag
    /// is checked after the yield, so at least one tick always runs.
    /// </summary>
    IEnumerator TitleLoop()
    {
        do
        {
            mLevelManager.UpdateObstacles(mPlayer.Level, mPlayer.Pos);

            yield return null;
        } while (!mIsFinishTitle);
    }

    void updateRanking()
    {
        // Only scores[0] is used for rank and formatted value; with an empty array both texts keep
        // what they showed before.
        Social.LoadScores(rankingTotalID, (IScore[] scores) =>
        {
            if (scores.Length > 0)
            {
                var rankingText = string.Format(LeanLocalization.GetTranslationText("CurrentRanking"), scores[0].rank);
                GameObject.Find("RankText").GetComponent<UnityEngine.UI.Text>().text = rankingText;
                var highScoreText = scores[0].formattedValue;
                GameObject.Find("HighScoreText").GetComponent<UnityEngine.UI.Text>().text = highScoreText;
            }
        });
    }

    /// <summary>
    /// Both buttons call this with the defaults, so play starts at level 0; flags and shared score
    /// state are cleared before GameLoop begins.
    /// </summary>
    void startGame(int iLevel = 0, int iStage = 0)
    {
        mIsFinishTitle = true;
        mIsCancelGame = false;
        GameState.IsFalledSato = false;
        ScoreManager.Reset();
        mUIManager.ShowUI(Step.Game);

        // The stage argument is ignored for a random yaw among 45, 135, 225 and 315 degrees,
        // e.g. Random.Range 2 gives 2*90+45 = 225.
        var stage = Random.Range(0, 4) * 90 + 45;

        if (mIsShowInterstitialAd)
        {
            setupInterstitialAd();
            mIsShowInterstitialAd = false;
        }

        StartCoroutine(GameLoop(iLevel, stage));
    }

    void setupInterstitialAd()
    {
        var adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        // 初期化
        this.mInterstitial = new InterstitialAd(adUnitId);

        // 読み込み開始
        var request = new AdRequest.Builder().Build();
        this.mInterstitial.LoadAd(request);
    }

    /// <summary>
    /// Waits one frame, builds the stage, then plays it. After play ends it waits 0.5 s, and on a
    /// clear another 0.3 s, so a clear reaches showResult 0.8 s after the last played frame.
    /// </summary>
    IEnumerator GameLoop(int iLevel, int iStage)
    {
        yield return null;

        yield return StartCoroutine(StageStarting(iLevel, iStage));
        mUIManager.StartLoading();
        yield return StartCoroutine(StagePlaying());

        if (mIsClear)
        {
            mPlayer.ShowCompleteEffect();
        }
        yield return new WaitForSeconds(0.5f);
        if (mIsCancelGame)
        {
            yield break;
        }
        if (mIsClear)
        {
            yield return new WaitForSeconds(0.3f);
        }

        showResult();
    }

    /// <summary>
    /// mIsClear and the player's XP and level are reset before loadStage positions the player and
    /// sets mTime.
    /// </summary>
    IEnumerator StageStarting(int iLevel, int iStage)
    {
        mIsClear = false;
        mPlayer.Setup();
        loadStage(iLevel, iStage);

        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// Per-frame order matters: the control target moves first, the player copies its position,
    /// obstacles test against that position, and their buffered points then become XP.
    /// </summary>
    IEnumerator StagePlaying()
    {
        do
        {
            mPlayerControl.ManualUpdate();
            mPlayer.ManualUpdate();
            mLevelManager.UpdateObstacles(mPlayer.Level, mPlayer.Pos);
            updatePlayerLevel();

            mUIManager.UpdateXp(mPlayer.TotalXp, mLevelManager.ClearTargetXp);
            mTime -= Time.deltaTime;
            // The display rounds up and the bar gets the remaining fraction, e.g. 99.2 s left of
            // 100 shows 100 with 0.992.
            mUIManager.UpdateTime(Mathf.CeilToInt(mTime), mTime / mLevelManager.LimitTime);

            yield return null;
        } while (!mIsClear && !mIsCancelGame && (mTime > 0));

        if (mIsClear)
        {
            // Cleared obstacles get their NavMesh agents disabled so they stop patrolling.
            mLevelManager.FinishObstacles();
        }
    }

    void showResult()
    {
        // The round's total is added before sendRanking, which reports this cumulative value.
        UserData.CumulativeScore += ScoreManager.Total;

        mUIManager.ShowUI(Step.Result);
        sendRanking();

        // ClearCount rises on every result, so a loaded interstitial shows on the 2nd, 4th, 6th
        // result and so on.
        GameState.ClearCount += 1;
        if (mInterstitial.IsLoaded() && GameState.ClearCount % 2 == 0)
        {
            mInterstitial.Show();
            mIsShowInterstitialAd = true;
        }
    }

    void loadStage(int iLevel, int iStage)
    {
        mLevelManager.SetupStage(iLevel, iStage);
        mTime = mLevelManager.LimitTime;

        var playerStartPointsParent = GameObject.Find("PlayerStartPoints");
        // Random.Range with ints excludes the upper bound, so with 3 start points the index is 0,
        // 1 or 2.
        var randomIndex = Random.Range(0, playerStartPointsParent.transform.childCount);
        var playerStartPoint = playerStartPointsParent.transform.GetChild(randomIndex);
        mPlayer.SetStartPosition(playerStartPoint.position);
    }

    void updatePlayerLevel()
    {
        // Points are copied and then the buffer is cleared, so each obstacle's point becomes XP
        // exactly once.
        var points = GameState.Instance.GetAllPoints();
        GameState.Instance.ClearPoints();
        foreach (var point in points)
        {
            mPlayer.AddXp(point);
        }
    }

    #region event
    public void OnClick_Start()
    {
        startGame();
    }

    public void OnClick_BackToTitle()
    {
        mUIManager.ShowUI(Step.Title);
        // Reloads the rank texts after showResult reported new scores; the rest of setupTitle is
        // not rerun.
        updateRanking();
    }

    public void OnClick_Retry()
    {
        startGame();
    }

    public void OnClick_Share()
    {
        StartCoroutine(shareScreenshot());
    }

    /// <summary>
    /// The old file is deleted first so the polling loop below only stops once the new capture
    /// exists; CaptureScreenshot writes it later, so the file is checked once per frame.
    /// </summary>
    private IEnumerator shareScreenshot()
    {
        var fileName = "screenshot.png";
        var imgPath = Application.persistentDataPath + "/" + fileName;
        System.IO.File.Delete(imgPath);

        ScreenCapture.CaptureScreenshot(fileName);

        while (true)
        {
            if (System.IO.File.Exists(imgPath))
            {
                break;
            }

            yield return null;
        }

        var title = LeanLocalization.GetTranslationText("Title") + " https://app-share.example/app";
        new NativeShare().AddFile(imgPath, null).SetSubject(title).SetText(title).Share();
    }

    public void OnClick_Ranking()
    {
        showRanking();
    }

    public void OnClick_Review()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public void OnClick_MoreApps()
    {
        Application.OpenURL("market://search?q=pub:Daltevo%20Pelvozo");
    }

    public void OnClick_AppIconButton(int iAppIndex)
    {
        // Indexes 0 to 4 open fixed store listings; any other index does nothing.
        switch (iAppIndex)
        {
            case 0:
                Application.OpenURL("market://details?id=jp.daltevo_pelvozo.bowlingpuzzle");
                break;
            case 1:
                Application.OpenURL("market://details?id=jp.daltevoosawa.CityBowling");
                break;
            case 2:
                Application.OpenURL("market://details?id=jp.daltevoosawa.CityGolf");
                break;
            case 3:
                Application.OpenURL("market://details?id=jp.daltevoosawa.YamadaOtoshi");
                break;
            case 4:
                Application.OpenURL("market://details?id=jp.daltevoosawa.IceSoccer");
                break;
            default:
                break;
        }
    }
    #endregion event

    void sendRanking()
    {
        StartCoroutine(sendRankingInternal());
    }

    /// <summary>
    /// Five reports, one per frame; every callback ignores success, so a failed upload is not
    /// retried.
    /// </summary>
    IEnumerator sendRankingInternal()
    {
        Social.ReportScore(UserData.CumulativeScore, rankingCumulativeID, (bool success) => { });
        yield return null;
        Social.ReportScore(ScoreManager.Total, rankingTotalID, (bool success) => { });
        yield return null;
        Social.ReportScore(ScoreManager.People, rankingPeopleID, (bool success) => { });
        yield return null;
        Social.ReportScore(ScoreManager.Vehicle, rankingVehiclesID, (bool success) => { });
        yield return null;
        Social.ReportScore(ScoreManager.Sign, rankingSignID, (bool success) => { });

        yield return null;
    }

    void showRanking()
    {
        Social.ShowLeaderboardUI();
    }
}
