// Stand-in for the user's taps on the notices HomeScreen puts before the base, so that the other taps find the base: the
// attacked screen left (unless `replay` is to press its ReplayButton), the repair made, a level claimed, a gem sale's
// packs looked at in the gems shop and left. Each after a second's look, while no tutorial message or hint is up; the log
// says what each notice showed, the button pressed, and what the player holds before and after.
using UnityEngine;

public class NoticeTap : MonoBehaviour
{
	private string m_top;
	private float m_since;
	private string m_pressed;
	private bool m_sale;

	private void Update()
	{
		GameStateController game = GameStateController.Instance();
		FEScreenManager screens = FEScreenManager.Instance();
		if (m_pressed != null && screens != null && !screens.IsScreenOnStack(m_pressed))
		{
			Debug.Log("NoticeTap: " + m_pressed + " left; " + Held());
			m_pressed = null;
		}
		if (game == null || game.GetTargetState() != GameStateController.eState.LocalBase || game.IsStateSwitchInProgress() || screens.IsTransitioning()
			|| ServerTransactionController.Instance().IsBusy() || screens.IsScreenOnStack("TutorialOverlay") || TutorialController.Instance().IsInLesson())
		{
			m_top = null;
			return;
		}
		string top = screens.GetCurrentScreen().name;
		if (top != m_top)
		{
			m_top = top;
			m_since = Time.realtimeSinceStartup;
		}
		if (Time.realtimeSinceStartup - m_since < 1f)
		{
			return;
		}
		Transform screen = screens.GetCurrentScreen().transform;
		string shown = null;
		string button = null;
		switch (top)
		{
		case "YouHaveBeenAttackedV2":
			shown = Label(screen, "CODE_PlayerName") + " attacked and took " + Label(screen, "CODE_OilLabel") + " oil, " + Label(screen, "CODE_MetalLabel") + " metal, "
				+ Label(screen, "CODE_MedalLabel") + " medals";
			button = FindObjectOfType<ReplayTap>() == null ? "CloseButton" : null;
			break;
		case "RepairBase":
			shown = "the repair takes off " + Label(screen, "CODE_OilLabel") + " oil, " + Label(screen, "CODE_MetalLabel") + " metal";
			button = "RepairButton";
			break;
		case "LevelUp":
			shown = "level " + Label(screen, "CODE_Level") + " reached, reward " + Label(screen, "CODE_OilLabel") + " oil, " + Label(screen, "CODE_MetalLabel") + " metal, "
				+ Label(screen, "CODE_GemsLabel") + " gems";
			button = "ClaimButton";
			break;
		case "SaleIntro":
			shown = "a gem sale";
			button = "ShopButton";
			m_sale = true;
			break;
		case "ShopGems":
			// Back to the base from the sale's packs.
			if (m_sale)
			{
				m_sale = false;
				Debug.Log("NoticeTap: the gems shop from the sale; OnBackButton");
				screen.SendMessage("OnBackButton");
			}
			return;
		}
		if (shown == null || (button == null && m_pressed == top))
		{
			return;
		}
		Debug.Log("NoticeTap: " + top + ": " + shown + "; " + (button ?? "ReplayButton, by the replay tap,") + " pressed; " + Held());
		m_pressed = top;
		if (button != null)
		{
			m_top = null;
			screen.Find(button).SendMessage("OnClick");
		}
	}

	private static string Label(Transform screen, string name)
	{
		return screen.Find(name).GetComponent<UILabel>().text;
	}

	private static string Held()
	{
		ResourceInventory held = PlayerData.GetResourceInventory();
		return PlayerData.GetPlayerID() + " holds " + held.GetOil() + " oil, " + held.GetMetal() + " metal, " + held.GetGems() + " gems";
	}
}
