/*
 * Builds a transaction that claims an achievement at a given level. Apply marks it claimed, looks
 * up its reward, awards the medals and adds the gems.
 */
using System.Collections;

public class ClaimAchievementLogic : TransactionLogic
{
	private AchievementType m_achievement;

	private int m_level;

	public ClaimAchievementLogic(AchievementType achievementType, int level)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_achievement = achievementType;
		m_level = level;
	}

	public override string GetHandlerID()
	{
		return "claimAchievement";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["aType"] = m_achievement.ToString();
		ht["level"] = m_level;
	}

	protected override void Apply()
	{
		AchievementId id = GameParams.Instance().m_achievementParams.GetId(m_achievement, m_level);
		PlayerData.GetAchievements().ClaimedAchievement(id);
		// The reward is looked up from the same ID that was just marked claimed, so the type and
		// level decide both.
		GameParams.Instance().m_achievementParams.GetAchievementReward(id, out int premium, out int medals);
		PlayerData.AwardMedals(medals);
		PlayerData.GetResourceInventory().AddGems(premium);
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
