public static class Constants
{
	public const int SECONDS_IN_A_MIN = 60;

	public static class BattleResults
	{
		// Share of the defender's resources an attacker must loot to earn the resource star.
		public const float RESOURCE_THRESHOLD_PCT = 0.5f;
	}
}
