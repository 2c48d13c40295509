// The start: does the host engine's part for the built game and runs its frames in real time.
using UnityEngine;

public static class Program
{
	// With no input device, the command line can tap one of LoginStartScreen's buttons:
	// create NAME PASSWORD, login NAME PASSWORD, recover NAME EMAIL, reset NAME PASSWORD NEWPASSWORD;
	// and then (or alone, for a signed-in player) ChooseBaseLocation's: base LATITUDE LONGITUDE;
	// and at the home base, the replay button of an attacker's row among the rivals: replay ATTACKER; or an attack:
	// attack PLAYER, quickmatch or poi NAME (BattleTap.cs), with retreat to leave the battle at once; or a round of the
	// base's actions: actions (ActionTap.cs); or the claims of the achievements reached: achievements (AchievementTap.cs); for a new account, the tutorial's
	// messages and the presses its lessons (and then its contextual hints) point at: tutorial (TutorialTap.cs).
	// Also the leaderboards down to the player's city, and the rivals list: leaderboard, rivals (LeaderboardTap.cs).
	// The gems shop's purchase of a pack: shop PACK; the Facebook screen's login: facebook (ShopTap.cs).
	// The region event's screens, from its standings to its rewards: war; the server's message read: read (EventTap.cs).
	// Before the base, the notices of an attack, a repair, a level-up and a gem sale are passed (NoticeTap.cs).
	public static void Main(string[] args)
	{
		GameHost.Register();
		GameHost.Boot();
		if (args.Length >= 3 && System.Array.IndexOf(new string[] { "create", "login", "recover", "reset" }, args[0]) >= 0)
		{
			new GameObject("LoginTap").AddComponent<LoginTap>().m_args = args;
		}
		BaseTap.FromArgs(args);
		ReplayTap.FromArgs(args);
		BattleTap.FromArgs(args);
		ActionTap.FromArgs(args);
		EventTap.FromArgs(args);
		LeaderboardTap.FromArgs(args);
		ShopTap.FromArgs(args);
		AchievementTap.FromArgs(args);
		TutorialTap.FromArgs(args);
		new GameObject("NoticeTap").AddComponent<NoticeTap>();
		PlayerLoop.Run(1f / 30f);
	}
}

// Stand-in for the user's tap on a LoginStartScreen button: types the inputs and sends the button's message once the screen is up.
public class LoginTap : MonoBehaviour
{
	public string[] m_args;

	private void Update()
	{
		FEScreenManager screens = FEScreenManager.Instance();
		if (screens == null || screens.IsTransitioning() || !screens.IsAtScreen("LoginStartScreen"))
		{
			return;
		}
		LoginStartScreen screen = screens.FindScreenComponent<LoginStartScreen>("LoginStartScreen");
		screen.m_playerName = m_args[1];
		screen.m_password = m_args[0] == "recover" ? string.Empty : m_args[2];
		screen.m_email = m_args[0] == "recover" ? m_args[2] : string.Empty;
		screen.m_newPassword = m_args.Length > 3 ? m_args[3] : string.Empty;
		string button = m_args[0] == "create" ? "OnCreateAccountClicked" : m_args[0] == "recover" ? "OnRecoverPasswordClicked" : m_args[0] == "reset" ? "OnResetPasswordClicked" : "OnLoginClicked";
		Debug.Log("LoginStartScreen: " + button + " for " + m_args[1]);
		screen.gameObject.SendMessage(button);
		Destroy(this);
	}
}
