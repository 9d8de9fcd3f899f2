// The rules that a round rests on, and the turning title text, through the game as the host builds
// and runs it in this process (one class, so these never run side by side).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests
{
	static Player startRound()
	{
		// Each call starts the host on a new temp data directory, so saved totals never carry
		// between tests.
		Host.Start("GameScene", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid()));
		Host.Execute("click OnClick_Start");
		Host.Execute("run 0.02");
		//ステージができたらすぐ街から離れて、テストが運んだものだけに触れる
		var player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		player.SetStartPosition(new Vector3(50, 0, 50));
		Host.Execute("run 0.1");
		return player;
	}

	/// <summary>
	/// Moves the named object onto the player and returns its Rigidbody; the catch then shows as
	/// isKinematic turning false.
	/// </summary>
	static Rigidbody bring(string name, Player player)
	{
		var go = GameObject.Find(name);
		go.transform.position = player.Pos;
		return go.GetComponent<Rigidbody>();
	}

	static string text(string name)
	{
		return GameObject.Find(name).GetComponent<Text>().text;
	}

	[Fact]
	public void OnlyObjectsNoWiderThanThePlayerAreCaught()
	{
		var player = startRound();
		var person = bring("Person", player);
		var car = bring("Car", player);
		Host.Execute("run 0.02");
		Assert.False(person.isKinematic);
		Assert.True(car.isKinematic);

		// Ten xp lifts the player to level 1 (see the xp test); the car is moved away and brought
		// back so a fresh contact is judged at the new size.
		player.AddXp(10);
		car.transform.position = new Vector3(0, 0, 0);
		Host.Execute("run 0.02");
		bring("Car", player);
		Host.Execute("run 0.02");
		Assert.False(car.isKinematic);
	}

	[Fact]
	public void XpCarriesOverOneLevelACallAndTheLevelGrowsThePlayer()
	{
		var player = startRound();
		// 8+5 = 13 passes the level-0 threshold of 10, leaving 3; the slider's 0.1 is 3 of the 30
		// needed for level 1.
		player.AddXp(8);
		player.AddXp(5);
		Assert.Equal(1, player.Level);
		Assert.Equal(3, player.CurrentXp);
		Assert.Equal(0.1f, GameObject.Find("XpSlider").GetComponent<Slider>().value, 3);
		// 3+100 = 103 minus 30 leaves 73 at level 2: one level per call even though 73 could cover
		// more.
		player.AddXp(100);
		Assert.Equal(2, player.Level);
		Assert.Equal(73, player.CurrentXp);
		// run 1 lets the new size, speed and camera height settle before they are read.
		Host.Execute("run 1");
		Assert.Equal(1.28f, GameObject.Find("PlayerControlTarget").GetComponent<PlayerControl>().PlayerSpeed);
		Assert.Equal(0.72f, GameObject.Find("Sphere").transform.localScale.x);
		Assert.Equal(2.65f, player.playerCamera.transform.localPosition.y);
		// Nine more calls would give eleven at one level each, so level 10 is the cap.
		for (var i = 0; i < 9; i++)
			player.AddXp(3000);
		Assert.Equal(10, player.Level);
	}

	[Fact]
	public void ACaughtObjectIsCollectedAboveTheSphereAndCountedInItsCategory()
	{
		var player = startRound();
		var person = bring("Person", player);
		bring("Sign", player);
		Host.Execute("run 0.1");
		Assert.True(person.gameObject.activeSelf);
		Host.Execute("run 0.5");
		Assert.False(person.gameObject.activeSelf);
		// Person and sign count once each in their own category and together make Total 2.
		Assert.Equal((2, 1, 0, 1), (ScoreManager.Total, ScoreManager.People, ScoreManager.Vehicle, ScoreManager.Sign));
		Assert.Equal(2, player.TotalXp);
		Assert.Equal("2 pt", text("CurrentPointText"));
		Assert.Equal("+1", text("PointText"));
		Host.Execute("run 1");
		// The +1 popup is removed within a second.
		Assert.Null(GameObject.Find("PointText"));

		// With the 2 from the catches, 8 more reaches the level-up that lets the car be caught.
		player.AddXp(8);
		bring("Car", player);
		Host.Execute("run 1");
		Assert.Equal((13, 1), (player.TotalXp, ScoreManager.Vehicle));
	}

	[Fact]
	public void CountdownShowsFromTenAndTheRoundEndsAtZero()
	{
		startRound();
		var countDown = GameObject.Find("CountDownText").GetComponent<Text>();
		// Stepping one frame at a time finds the exact moment TimeText changes, so the countdown's
		// visibility is checked at the boundary.
		while (text("TimeText") != "11") { Engine.Step(); }
		Assert.Equal(0f, countDown.color.a);
		while (text("TimeText") != "10") { Engine.Step(); }
		Assert.Equal((1f, "10"), (countDown.color.a, countDown.text));
		// 9.9 s after showing 10 the round is still on; one more second ends it.
		Host.Execute("run 9.9");
		Assert.NotNull(GameObject.Find("Game"));
		Host.Execute("run 1");
		Assert.Equal("0", countDown.text);
		Assert.NotNull(GameObject.Find("Result"));
	}

	//一文字目の回転角（中心は動かない）
	static float glyphAngle(Text text)
	{
		var v = text.Vertices;
		// Vertices 0 and 3 are opposite corners of the first glyph, so their midpoint is its
		// centre, which must stay at half the font size on both axes.
		var centre = Vector2.Lerp(v[0].position, v[3].position, 0.5f);
		Assert.Equal(text.fontSize / 2f, centre.x, 3);
		Assert.Equal(text.fontSize / 2f, centre.y, 3);
		// Adding 135 reads a corner at -135 degrees from the centre as 0; the result is folded
		// into [0, 360).
		var angle = Math.Atan2(v[0].position.y - centre.y, v[0].position.x - centre.x) * 180 / Math.PI + 135;
		return (float)((angle + 360) % 360);
	}

	[Fact]
	public void TitleTextTurnsFastThenSlowlyNearUpright()
	{
		Host.Start("GameScene", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid()));
		var logo = GameObject.Find("LogoText").GetComponent<Text>();
		// Right after start the glyph is at 50 + 800/60, about 63.33 degrees.
		Assert.Equal(50 + 800 / 60f, glyphAngle(logo), 2);
		Host.Execute("run 0.5");
		var slow = glyphAngle(logo);
		Assert.InRange(slow, 350, 360);
		Host.Execute("run 0.1");
		// Near upright the turn slows to one degree per 0.1 s.
		Assert.Equal(slow + 1, glyphAngle(logo), 2);
	}
}
