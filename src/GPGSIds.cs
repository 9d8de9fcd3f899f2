/// <summary>
/// Holds five leaderboard identifier strings as constants: vehicle, total points, sign, people and
/// cumulative points.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_vehicle = "LEADERBOARD_ID_VEHICLE";
	public const string leaderboard_total_points = "LEADERBOARD_ID_TOTAL_POINTS";
	public const string leaderboard_sign = "LEADERBOARD_ID_SIGN";
	public const string leaderboard_people = "LEADERBOARD_ID_PEOPLE";
	public const string leaderboard_cumulative_points = "LEADERBOARD_ID_CUMULATIVE_POINTS";
}
