// The jobs, each run as a user would: the host started as its own process, typed commands on its
// standard input, and what it prints read back.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class JobTests
{
	/// <summary>
	/// xUnit builds a new class instance for each test, so each test gets its own fresh data
	/// directory; it is passed to every host launch via --data, and a test that calls run twice
	/// reuses the same directory and so the same saved state.
	/// </summary>
	readonly string mData = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());

	/// <summary>
	/// Stdin is closed after all commands are written, so a host reading to end of input can
	/// finish. Stdout is read to the end before WaitForExit, because waiting first could block
	/// forever once a full pipe stalls the host. The whole transcript comes back as one string.
	/// </summary>
	string run(string commands, string args = "", string lang = "en_US.UTF-8")
	{
		var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "example.dll") + "\" --data " + mData + " " + args)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		start.Environment["LANG"] = lang;
		using (var host = Process.Start(start))
		{
			host.StandardInput.Write(commands);
			host.StandardInput.Close();
			var output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output;
		}
	}

	/// <summary>
	/// Collects capture group 1 of every match in output order, so patterns must hold exactly one
	/// group; no match gives an empty array.
	/// </summary>
	static string[] all(string output, string pattern)
	{
		return Regex.Matches(output, pattern).Select(m => m.Groups[1].Value).ToArray();
	}

	/// <summary>
	/// Starts a round, holds the stick right and runs 101 seconds, one more than the round's
	/// hundred, so the result screen is up afterwards.
	/// </summary>
	const string Round = "click OnClick_Start\naxis 1 0\nrun 101\n";

	[Fact]
	public void TitleSignsInShowsStartPhraseAndRankingAndObstaclesPatrol()
	{
		var output = run("screen\nrun 3\nscreen\n");
		Assert.Contains("[play games] sign-in succeeded", output);
		Assert.Contains("[ad] banner YOUR_BANNER_AD_UNIT_ID loaded", output);
		Assert.Contains("  TutorialStartText [32]: Tap to start", output);
		Assert.Contains("  RankText [32]: Loading ranking...", output);
		// The two screen dumps are three seconds apart, so differing Person positions show the
		// walker moved.
		var walker = all(output, "obstacles: \\d+ active, Person at (.*)");
		Assert.NotEqual(walker[0], walker[1]);

		// A fresh offline launch has no ranking to load, so the text changes.
		Assert.Contains("  RankText [32]: No ranking data", run("screen\n", "--offline"));
	}

	[Fact]
	public void RoundCatchesObjectsGrowsThePlayerAndEndsAfterHundredSeconds()
	{
		// Elapsed round time at the second screen is 0.02+2+2+4+4+5.5 = 17.52 s, shown as 83;
		// after run 73 it is 90.52 s with the countdown at 10; after run 11 it is 101.52 s and the
		// result panel is up.
		var output = run("click OnClick_Start\nrun 0.02\nscreen\naxis 1 0\nrun 2\naxis 0 1\nrun 2\naxis -1 0\nrun 4\naxis 0 -1\nrun 4\naxis 1 0\nrun 5.5\n"
			+ "screen\nrun 73\nscreen\nrun 11\nscreen\n");
		// Index 0 is text before the first dump, so screens[i] is the i-th screen command.
		var screens = output.Split("panel: ");
		Assert.StartsWith("Game", screens[1]);
		Assert.Contains("  TipsText [32]: Catch things smaller than you to grow", screens[1]);
		Assert.Contains("player: level 0", screens[1]);
		Assert.Matches("CurrentPointText \\[32\\]: [1-9]\\d* pt", screens[2]);
		Assert.Matches("player: level [1-9]", screens[2]);
		Assert.Contains("  TimeText [32]: 83", screens[2]);
		Assert.Contains("  CountDownText [120]: 10", screens[3]);
		Assert.StartsWith("Result", screens[4]);
	}

	[Fact]
	public void ResultShowsCountsReportsScoresKeepsCumulativeAndShowsAnAdEverySecondTime()
	{
		// Two rounds end here, giving ten score reports, two interstitial loads and only one shown
		// ad.
		var output = run(Round + "screen\nclick OnClick_Retry\nrun 101\nclick OnClick_Retry\n", lang: "ja_JP.UTF-8");
		var totals = all(output, "score (\\d+) reported to LEADERBOARD_ID_TOTAL_POINTS").Select(int.Parse).ToArray();
		Assert.Contains("  PointText [32]: " + totals[0] + " pt", output);
		Assert.Contains("  CumulativeText [32]: " + totals[0] + " pt", output);
		Assert.Matches("PeopleText \\[32\\]: \\d+ 人\n  VehicleText \\[32\\]: \\d+ 台\n  SignText \\[32\\]: \\d+ 個", output);
		Assert.Equal(10, all(output, "(score \\d+ reported to)").Length);
		Assert.Equal(new[] { "shown" }, all(output, "interstitial \\S+ (shown)"));
		Assert.Equal(2, all(output, "interstitial \\S+ (loaded)").Length);

		// A second process on the same data directory makes a third round, so its cumulative total
		// sums all three.
		var next = run(Round + "screen\n");
		var total = int.Parse(all(next, "score (\\d+) reported to LEADERBOARD_ID_TOTAL_POINTS")[0]);
		Assert.Contains("  CumulativeText [32]: " + (totals[0] + totals[1] + total) + " pt", next);
	}

	[Fact]
	public void RetryPlaysAgainAndBackToTitleShowsRankAndHighScore()
	{
		var output = run(Round + "click OnClick_Retry\nrun 1\nscreen\nrun 100\nclick OnClick_BackToTitle\nscreen\n");
		var totals = all(output, "score (\\d+) reported to LEADERBOARD_ID_TOTAL_POINTS").Select(int.Parse).ToArray();
		// screens[1] is the dump one second after retry; screens[2] follows BackToTitle.
		var screens = output.Split("panel: ");
		Assert.StartsWith("Game", screens[1]);
		Assert.StartsWith("Title", screens[2]);
		Assert.Contains("  RankText [32]: Current ranking: No. 1", screens[2]);
		Assert.Contains("  HighScoreText [32]: " + totals.Max(), screens[2]);
	}

	[Fact]
	public void ShareHandsTheNewScreenshotToTheShareSheet()
	{
		// run 0.05 lets the screenshot be written before the share line is checked.
		var output = run("click OnClick_Share\nrun 0.05\n");
		var file = Path.Combine(mData, "screenshot.png");
		var text = "Roll up the whole city! https://app-share.example/app";
		Assert.Contains("[share] file=" + file + " subject=" + text + " text=" + text, output);
		// 0x89 is the first byte of the PNG file signature.
		Assert.Equal(0x89, File.ReadAllBytes(file)[0]);
	}

	[Fact]
	public void RankingShowsEachLeaderboardsBest()
	{
		var output = run(Round + "click OnClick_Ranking\n");
		var total = all(output, "score (\\d+) reported to LEADERBOARD_ID_TOTAL_POINTS")[0];
		Assert.Matches("leaderboards: LEADERBOARD_ID_CUMULATIVE_POINTS \\d+, LEADERBOARD_ID_TOTAL_POINTS " + total + ", LEADERBOARD_ID_PEOPLE \\d+", output);
	}

	[Fact]
	public void StoreButtonsOpenTheirPages()
	{
		var output = run("click OnClick_Review\nclick OnClick_MoreApps\nclick OnClick_AppIconButton 0\nclick OnClick_AppIconButton 4\nclick OnClick_AppIconButton 5\n");
		Assert.Equal(new[] { "details?id=com.example.citysphere", "search?q=pub:Daltevo%20Pelvozo", "details?id=jp.daltevo_pelvozo.bowlingpuzzle",
			"details?id=jp.daltevoosawa.IceSoccer" }, all(output, "\\[url\\] market://(.*)"));
	}

	[Fact]
	public void TitleSceneStartGameLoadsGameScene()
	{
		// The extra "Title" argument starts a different scene, where no panel shows until
		// StartGame loads GameScene.
		var output = run("screen\nclick StartGame\nrun 0.02\nscreen\n", "Title");
		Assert.Contains("panel: none\n> click StartGame\n> run 0.02\n[scene] GameScene loaded", output);
		Assert.Contains("panel: Title", output);
	}

	[Fact]
	public void LocalizedTextIsEnglishOnlyOffAJapaneseSystem()
	{
		// The same text uses a different font size under each locale.
		Assert.Contains("  CatchText [40]: Catch the whole city", run("screen\n"));
		Assert.Contains("  CatchText [48]: 街ごと集めよう", run("screen\n", lang: "ja_JP.UTF-8"));
	}
}
