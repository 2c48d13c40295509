using System.Collections;
using UnityEngine;

// The "LoginStartScreen" screen, shown by BootScreen when there is no stored login that signs in: a new
// account, signing in, and recovering or resetting a password, with what was typed into its inputs.
// Failures and the outcome of a recovery are shown in the MessageDialog; a sign-in goes on as BootScreen does.
public class LoginStartScreen : MonoBehaviour
{
	public string m_playerName = string.Empty;
	public string m_password = string.Empty;
	public string m_email = string.Empty;
	public string m_newPassword = string.Empty;

	private bool m_busy;

	private void OnCreateAccountClicked()
	{
		Run(CreateAccount());
	}

	private void OnLoginClicked()
	{
		Run(Login(m_password));
	}

	private void OnRecoverPasswordClicked()
	{
		Run(RecoverPassword());
	}

	private void OnResetPasswordClicked()
	{
		Run(ResetPassword());
	}

	// One request at a time: a second tap while one is out is ignored.
	private void Run(IEnumerator routine)
	{
		if (!m_busy)
		{
			m_busy = true;
			StartCoroutine(Finish(routine));
		}
	}

	private IEnumerator Finish(IEnumerator routine)
	{
		yield return StartCoroutine(routine);
		m_busy = false;
	}

	// Put away, the screen's coroutines end with it.
	private void OnDisable()
	{
		m_busy = false;
	}

	// Passwords are not case sensitive and go only as their hash, as CreateAccountLogic sends them.
	private static string Hash(string password)
	{
		return PlayerData.HashPlayerPassword(password.ToLower());
	}

	private static IEnumerator Wait(TransactionLogic logic)
	{
		logic.Submit(null);
		while (!logic.IsFinished())
		{
			yield return 0;
		}
	}

	// The outcome's text is looked up by the result's name.
	private static void Tell(string what, TransactionLogic logic, object result)
	{
		MessageDialog.Show(Localization.Get(logic.HasSucceded() ? "TEXT_" + what + "_" + result : "TEXT_Server_Unavailable"));
	}

	// An account names the player a token belongs to, so a new player first signs in as a guest.
	private IEnumerator CreateAccount()
	{
		PlayerData.Instance().ClearLoginData();
		LoginLogic guest = new LoginLogic(string.Empty, Hash(m_password));
		yield return StartCoroutine(Wait(guest));
		if (!guest.HasSucceded() || guest.GetResult() != LoginLogic.eResult.SUCCESS)
		{
			Tell("Login", guest, guest.GetResult());
			yield break;
		}
		CreateAccountLogic create = new CreateAccountLogic(m_playerName, m_password);
		yield return StartCoroutine(Wait(create));
		if (!create.HasSucceded() || create.GetResult() != CreateAccountLogic.eResult.CREATED)
		{
			Tell("CreateAccount", create, create.GetResult());
			yield break;
		}
		yield return StartCoroutine(Login(m_password));
	}

	private IEnumerator Login(string password)
	{
		LoginLogic logic = new LoginLogic(m_playerName, Hash(password));
		yield return StartCoroutine(Wait(logic));
		if (!logic.HasSucceded() || logic.GetResult() != LoginLogic.eResult.SUCCESS)
		{
			Tell("Login", logic, logic.GetResult());
			yield break;
		}
		GameStateController.Instance().SetPlayerData(logic.GetPlayerData(), logic.GetMedals());
		GameStateController.Instance().SwitchToState(GameStateController.eState.ChooseTutorial);
	}

	private IEnumerator RecoverPassword()
	{
		RecoverPasswordLogic logic = new RecoverPasswordLogic(m_playerName, m_email);
		yield return StartCoroutine(Wait(logic));
		Tell("RecoverPassword", logic, logic.GetResult());
	}

	// Signs in with the old password (or a recovery code), then sets the new one.
	private IEnumerator ResetPassword()
	{
		LoginLogic login = new LoginLogic(m_playerName, Hash(m_password));
		yield return StartCoroutine(Wait(login));
		if (!login.HasSucceded() || login.GetResult() != LoginLogic.eResult.SUCCESS)
		{
			Tell("Login", login, login.GetResult());
			yield break;
		}
		string newHash = Hash(m_newPassword);
		// The request names the player, so their data is taken in first.
		PlayerData.Instance().SetPlayerData(login.GetPlayerData(), login.GetMedals());
		ResetPasswordLogic reset = new ResetPasswordLogic(Hash(m_password), newHash);
		yield return StartCoroutine(Wait(reset));
		if (!reset.HasSucceded() || reset.GetResult() != ResetPasswordLogic.eResult.SUCCESS)
		{
			Tell("ResetPassword", reset, reset.GetResult());
			yield break;
		}
		// The stored login must carry the new password for the next start to sign in by itself.
		PlayerData.Instance().SetLogin(PlayerData.GetPlayerToken(), PlayerData.GetDbID(), newHash);
		GameStateController.Instance().SetPlayerData(login.GetPlayerData(), login.GetMedals());
		GameStateController.Instance().SwitchToState(GameStateController.eState.ChooseTutorial);
	}
}
