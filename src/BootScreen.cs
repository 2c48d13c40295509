/*
 * When the screen finishes transitioning in, a coroutine starts the connection error tests and
 * waits frame by frame until player data exists. It then tries a login with the stored password
 * hash; success stores the returned player data and medals and switches to the ChooseTutorial
 * state.
 */
using System.Collections;
using UnityEngine;

public class BootScreen : MonoBehaviour
{
	private void OnTransitionToScreenFinished()
	{
		StartCoroutine(TryLoggingIn());
	}

	private IEnumerator TryLoggingIn()
	{
		GameStateController.Instance().StartConnectionErrorTests();
		while (PlayerData.Instance() == null)
		{
			yield return 0;
		}
		string dbID = PlayerData.GetDbID();
		string password = PlayerData.GetPlayerPasswordHash();
		// Both stored values must be non-empty to attempt a login. A skipped login, a failed one
		// or a non-SUCCESS result all push LoginStartScreen.
		if (!string.IsNullOrEmpty(dbID) && !string.IsNullOrEmpty(password))
		{
			LoginLogic logic = new LoginLogic(string.Empty, password);
			logic.Submit(null);
			while (!logic.IsFinished())
			{
				yield return 0;
			}
			if (logic.HasSucceded() && logic.GetResult() == LoginLogic.eResult.SUCCESS)
			{
				GameStateController.Instance().SetPlayerData(logic.GetPlayerData(), logic.GetMedals());
				GameStateController.Instance().SwitchToState(GameStateController.eState.ChooseTutorial);
				yield break;
			}
		}
		FEScreenManager.Instance().PushScreen("LoginStartScreen");
	}
}
