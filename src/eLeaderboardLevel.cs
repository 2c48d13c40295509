// The levels a player's leaderboards nest in, widest first; callers walk them by value 0..3 and the
// names are used as keys (ranks, RegionData) and in localisation keys.
public enum eLeaderboardLevel
{
	GLOBAL,
	COUNTRY,
	REGION,
	CITY,
}
