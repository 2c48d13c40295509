using System.Collections;
using System.Linq;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// The shop and the device's services from the home base, as the user taps them (Player's ShopTap), against the server
// stand-in and the store, push and Facebook stand-ins.
public class ShopTests : GameRun
{
	static void Taps(params string[] args)
	{
		ShopTap tap = ShopTap.FromArgs(args);
		RunUntil(() => tap == null);
	}

	// The gems shop lists the segment's gem packs at the store's prices; a pack bought is recorded as pending on the server
	// and ends unpaid, as the store takes no payment, so the gems stay as they were.
	[Fact]
	public void AGemPackBoughtIsRecordedPendingAndEndsUnpaid()
	{
		EnterNewBase("phone", "Ada");
		Taps("shop", "gem_pack_3");
		GemsPackIAP[] packs = FEScreenManager.Instance().FindScreen("ShopGems").GetComponentsInChildren<GemsPackIAP>(true);
		Assert.Equal(6, packs.Count(p => p.gameObject.activeSelf));
		Assert.Equal("$19.99", packs[2].transform.Find("Price").GetComponent<UILabel>().text);
		Hashtable purchase = (Hashtable)Assert.Single((ArrayList)m_server.Reported("ADA")["pendingPurchases"]);
		Assert.Equal(("gem_pack_3", "pending"), ((string)purchase["productId"], (string)purchase["state"]));
		Assert.Equal(500, PlayerData.GetResourceInventory().GetGems());
		Assert.True(FEScreenManager.Instance().IsAtScreen("ViewBase"));
	}

	// Each sign-in registers the device's push id with the server, and the Facebook screen links the Facebook login.
	[Fact]
	public void ThePushIdAndTheFacebookIdReachTheServer()
	{
		EnterNewBase("phone", "Bea");
		Taps("facebook");
		Hashtable reported = m_server.Reported("BEA");
		Assert.NotEmpty((string)reported["gcmID"]);
		Assert.NotEmpty((string)reported["facebookID"]);
	}
}
