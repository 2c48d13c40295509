// Stand-in for the user's taps while choosing a base spot: Next on WelcomeChooseLocation, then on ChooseBaseLocation the map
// dragged so the spot lies under the pointer, a click there, and Yes once the screen has found a place on the roads.
using System.Globalization;
using UnityEngine;

public class BaseTap : MonoBehaviour
{
	public float m_latitude;
	public float m_longitude;

	private bool m_recentred;
	private bool m_clicked;
	private bool m_confirmed;

	// `base LAT LON` anywhere in the command line.
	public static void FromArgs(string[] args)
	{
		int at = System.Array.IndexOf(args, "base");
		if (at >= 0 && at + 2 < args.Length)
		{
			BaseTap tap = new GameObject("BaseTap").AddComponent<BaseTap>();
			tap.m_latitude = float.Parse(args[at + 1], CultureInfo.InvariantCulture);
			tap.m_longitude = float.Parse(args[at + 2], CultureInfo.InvariantCulture);
		}
	}

	private void Update()
	{
		FEScreenManager screens = FEScreenManager.Instance();
		GameStateController game = GameStateController.Instance();
		if (screens == null || game == null || screens.IsTransitioning() || game.IsStateSwitchInProgress())
		{
			return;
		}
		// A new player's tutorial plays at a base of its own until the lesson that chooses the place.
		if (game.GetTargetState() == GameStateController.eState.LocalBase && (m_confirmed || !TutorialController.Instance().IsInLesson()))
		{
			Destroy(this);
			return;
		}
		if (screens.IsAtScreen("WelcomeChooseLocation") && m_confirmed)
		{
			// Back from a refused base: the game has said why, the user stops.
			Debug.Log("ChooseBaseLocation: the base at " + m_latitude + ", " + m_longitude + " was not created");
			Destroy(this);
		}
		else if (screens.IsAtScreen("WelcomeChooseLocation"))
		{
			Debug.Log("WelcomeChooseLocation: OnNextClicked");
			m_recentred = m_clicked = false;
			screens.FindScreen("WelcomeChooseLocation").SendMessage("OnNextClicked");
		}
		else if (screens.IsAtScreen("ChooseBaseLocation"))
		{
			ChooseBaseScreen chooseBase = screens.FindScreenComponent<ChooseBaseScreen>("ChooseBaseLocation");
			if (!m_recentred)
			{
				// The screen's own re-centring, on its next Update.
				m_recentred = true;
				chooseBase.startLatitude = m_latitude;
				chooseBase.startLongitude = m_longitude;
				chooseBase.repos = true;
			}
			else if (!m_clicked && !chooseBase.repos)
			{
				m_clicked = true;
				DragSpotUnderPointer();
				Debug.Log("ChooseBaseLocation: OnClick at " + m_latitude + ", " + m_longitude);
				chooseBase.SendMessage("OnClick");
			}
			else if (m_clicked && !m_confirmed && Find("ChooseBaseLocation/YesNoPrompt").activeSelf)
			{
				Debug.Log("ChooseBaseLocation: BaseConfirmed for the place found near " + m_latitude + ", " + m_longitude);
				chooseBase.SendMessage("BaseConfirmed");
				m_confirmed = true;
			}
		}
		else if (screens.IsAtScreen("MessageDialog") && m_clicked && !m_confirmed && !Find("ChooseBaseLocation/UpdatingCogs").activeSelf)
		{
			// The screen found no place there and said so; the user gives up.
			Debug.Log("ChooseBaseLocation: no base placed at " + m_latitude + ", " + m_longitude);
			Destroy(this);
		}
	}

	private static GameObject Find(string path)
	{
		return FEScreenManager.Instance().transform.Find(path).gameObject;
	}

	// As ScrollMapOnDrag does for a finger: the ground point under the pointer is found with the camera's ray and the map
	// scrolled by the move that brings the spot (now the map's centre) there.
	private void DragSpotUnderPointer()
	{
		Plane ground = new Plane(MapController.Instance().transform.forward * -1f, Vector3.zero);
		Ray ray = Camera.main.ScreenPointToRay(FEScreenManagerInput.Instance().GetActionPosition());
		float enter;
		ground.Raycast(ray, out enter);
		Vector3 spot = MapUtils.MapToWorldPos(new MapCoord(m_latitude, m_longitude));
		MapController.Instance().Scroll(ray.GetPoint(enter) - spot);
	}
}
