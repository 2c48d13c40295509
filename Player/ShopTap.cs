// Stand-in for the user's taps at the home base for the shop and Facebook: `shop PACK` opens the gems shop from the base's shop
// and buys the gem pack PACK; `facebook` opens the Facebook screen, which links the Facebook login, and goes back. Each tap
// is sent once its screen is on top and the game has nothing in hand; when they are done the program ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class ShopTap : MonoBehaviour
{
	// "Screen:Handler", "Screen/Button" (its OnClick), "~seconds" (a wait), "?" (the gems shop's packs, logged).
	public List<string> m_steps = new List<string>();

	private float m_waitUntil;

	public static ShopTap FromArgs(string[] args)
	{
		ShopTap tap = new GameObject("ShopTap").AddComponent<ShopTap>();
		int at = Array.IndexOf(args, "shop");
		if (at >= 0 && at + 1 < args.Length)
		{
			tap.m_steps.AddRange(new string[] { "ViewBase:OnShopClicked", "ShopTopLevel/JewelsButton", "?", "ShopGems/Packs/" + args[at + 1], "ShopGems:OnBackButton" });
		}
		if (Array.IndexOf(args, "facebook") >= 0)
		{
			tap.m_steps.AddRange(new string[] { "ViewBase:OnFacebookClicked", "~1", "FBMain:OnBackButton" });
		}
		if (tap.m_steps.Count == 0)
		{
			Destroy(tap.gameObject);
			return null;
		}
		return tap;
	}

	private void Update()
	{
		GameStateController game = GameStateController.Instance();
		FEScreenManager screens = FEScreenManager.Instance();
		if (game == null || game.GetTargetState() != GameStateController.eState.LocalBase || game.IsStateSwitchInProgress() || screens.IsTransitioning()
			|| ServerTransactionController.Instance().IsBusy() || Time.realtimeSinceStartup < m_waitUntil || TutorialController.Instance().IsInLesson())
		{
			return;
		}
		if (m_steps.Count == 0)
		{
			Debug.Log("ShopTap: done; gems " + PlayerData.GetResourceInventory().GetGems());
			Destroy(gameObject);
			Application.Quit();
			return;
		}
		string step = m_steps[0];
		string screen = step == "?" ? "ShopGems" : step.Split(':', '/')[0];
		if (step[0] == '~')
		{
			m_waitUntil = Time.realtimeSinceStartup + float.Parse(step.Substring(1), CultureInfo.InvariantCulture);
		}
		else if (!screens.IsAtScreen(screen))
		{
			return;
		}
		else if (step == "?")
		{
			Debug.Log("ShopTap: the gems shop lists " + string.Join(", ", screens.FindScreen(screen).GetComponentsInChildren<GemsPackIAP>().Select(p => p.m_productId + " " + p.transform.Find("Title").GetComponent<UILabel>().text + " " + p.transform.Find("Price").GetComponent<UILabel>().text)));
		}
		else
		{
			ActionTap.Send(screens, step);
			Debug.Log("ShopTap: " + step);
		}
		m_steps.RemoveAt(0);
	}
}
