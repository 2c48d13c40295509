/*
 * Builds a transaction that claims the region event rewards passed in at construction. Apply
 * grants medals and gems, ends the event state and clears the leaderboard and rival caches.
 */
using System;
using System.Collections;

public class ClaimRegionEventRewardsLogic : TransactionLogic
{
	private int m_medals;

	private int m_gems;

	public ClaimRegionEventRewardsLogic(int medals, int gems)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_medals = medals;
		m_gems = gems;
	}

	public override string GetHandlerID()
	{
		return "claimRegionEventRewards";
	}

	protected override void GetData(Hashtable ht)
	{
		RegionEventData regionEventData = PlayerData.GetRegionEventData();
		// The request is only expected while RegionEventData reports an event.
		Assert.Test(regionEventData.IsInEvent(), "PLAYER NOT IN AN EVENT", null);
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
	}

	protected override void Apply()
	{
		PlayerData.AwardMedals(m_medals);
		PlayerData.GetResourceInventory().AddGems(m_gems);
		PlayerData.GetRegionEventData().OnRewardsClaimed();
		// The caches are cleared once the event has ended locally, so they can be fetched again.
		PlayerLeaderboardCache.Instance().Clear();
		PlayerRivalCache.Instance().Clear();
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
