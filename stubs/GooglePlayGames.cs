// Stand-in for Google Play Games (GooglePlayGames), a sign-in and leaderboard service: sign-in
// succeeds unless the host is offline, each leaderboard keeps the player's best score.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		class Score : IScore
		{
			public int rank { get; set; }
			public string formattedValue { get; set; }
		}

		//ホストの設定（trueならサインインは失敗する）
		public static bool Offline;
		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		Dictionary<string, long> mBest = new Dictionary<string, long>();

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = !Offline;
			Console.WriteLine("[play games] sign-in " + (authenticated ? "succeeded" : "failed"));
			callback(authenticated);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (authenticated)
			{
				// Reported scores live only in this process and are lost on exit; the real service
				// stores them on its servers.
				mBest[board] = Math.Max(score, mBest.TryGetValue(board, out var best) ? best : long.MinValue);
				Console.WriteLine("[play games] score " + score + " reported to " + board);
			}
			callback(authenticated);
		}

		//プレイヤー一人だけの順位
		public void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			callback(mBest.TryGetValue(leaderboardID, out var best)
				? new IScore[] { new Score { rank = 1, formattedValue = best.ToString() } }
				: new IScore[0]);
		}

		public void ShowLeaderboardUI()
		{
			Console.WriteLine("[play games] leaderboards: " + string.Join(", ", mBest.Select(p => p.Key + " " + p.Value)));
		}
	}
}
