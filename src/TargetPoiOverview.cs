/*
 * Shows a map point of interest before an AI battle: its title, a leaderboard area, reward slots
 * and an attack button driven by a state machine. Awake gathers the leaderboard rows. Each
 * transition start submits GetPOIAttackDataLogic, shows a loading message, hides the rewards and
 * puts the button into PleaseWait. Update counts down any immune time and switches the button to
 * Available when it runs out. Attacking hands the point to the TargetAiOverview screen and pushes
 * that screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetPoiOverview : MonoBehaviour
{
	public Color m_localPlayerColour = Color.white;
	public Color m_remotePlayerColour = Color.white;

	private const float TITLE_BACKGROUND_MARGIN = 80f;

	private TextWithResizableBackground m_title;
	public UILabel m_loadingLabel;
	public GameObject m_leaderboardObject;

	public UILabel m_rewardMedalsLabel;
	private GameObject m_rewardMedalsBackground;

	private SimpleStateMachine m_attackButtonState;
	private UILabel m_immuneTimeLabel;
	
	/// <summary>
	/// A negative value means no countdown, because Update acts only while the value is positive.
	/// </summary>
	private float m_immuneTime = -1;

	private UILabel m_powerupInfoLabel;
	public UISprite m_powerupIcon;
	
	private MapPOI m_poi;
	
	/// <summary>
	/// Holds the labels of one leaderboard row; the rank and hash labels stay null for rows without
	/// a PositionLabel child.
	/// </summary>
	private class RowObject
	{
		public GameObject gameObject;
		public UILabel playerNameLabel;
		public UILabel medalsLabel;
		public UILabel rankLabel;
		public UILabel hashLabel;		
	}
	private List<RowObject> m_rowObjects = new List<RowObject>();

	private void Awake()
	{
		m_rewardMedalsBackground = GameObjectUtils.FindChildGameObject(transform, "AwardBackground");
		m_title = GetComponentInChildren<TextWithResizableBackground>();

		int i = 0;
		// Rows are children named 0, 1, 2 and so on, and the loop stops at the first missing
		// number, so any rows after a gap are not collected.
		while (true)
		{
			GameObject rowGameObject = GameObjectUtils.FindChildGameObject(m_leaderboardObject.transform, i.ToString());
			if (rowGameObject == null)
			{
				break;
			}

			RowObject row = new RowObject();
			row.gameObject = rowGameObject;
			row.playerNameLabel = GameObjectUtils.FindChildGameObject(rowGameObject.transform, "NameLabel").GetComponent<UILabel>();
			row.medalsLabel = GameObjectUtils.FindChildGameObject(rowGameObject.transform, "MedalsLabel").GetComponent<UILabel>();


			GameObject rankLabelObj = GameObjectUtils.FindChildGameObject(rowGameObject.transform, "PositionLabel");
			if (rankLabelObj != null)
			{
				row.rankLabel = rankLabelObj.GetComponent<UILabel>();
				row.hashLabel = GameObjectUtils.FindChildGameObject(rowGameObject.transform, "Label").GetComponent<UILabel>();
			}

			m_rowObjects.Add(row);

			++i;
		}

		m_attackButtonState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "AttackButton");
		m_immuneTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(m_attackButtonState.GetStateObject("Immune").transform, "CODE_TimeLabel");

		m_powerupInfoLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_PowerupInfoLabel");
	}

	public void SetPoi(MapPOI poi)
	{
		m_poi = poi;
		
		m_title.SetText(poi.name);
	}

	private void OnTransitionToScreenStarted()
	{
		// Reset on every entry so that an earlier countdown cannot carry over.
		m_immuneTime = -1;

		GetPOIAttackDataLogic getAttackDataLogic = new GetPOIAttackDataLogic(m_poi);
        getAttackDataLogic.Submit(GetPOIAttackDataLogicFinished);

		m_attackButtonState.SetState("PleaseWait");
		
		m_rewardMedalsLabel.text = string.Empty;
		m_rewardMedalsBackground.SetActive(false);
		TankSpriteUtils.SetSpriteForSpriteName(m_powerupIcon, "POI_Reward_RANDOM");
		m_powerupInfoLabel.gameObject.SetActive(false);
		
		m_loadingLabel.gameObject.SetActive(true);
		m_loadingLabel.text = Localization.Get("TEXT_Retrieve_Leaderboard_Message");
		m_leaderboardObject.SetActive(false);
    }

	private void GetPOIAttackDataLogicFinished(TransactionLogic logic)
	{
		Debug.LogError("NOT IMPLEMENTED");
	}

    void Update()
	{
		if (m_immuneTime > 0)
		{
			m_immuneTime -= Time.deltaTime;
			// When the time crosses zero it is clamped to 0, which stops further updates, and the
			// button becomes Available.
			if (m_immuneTime < 0)
			{
				m_immuneTime = 0;
    			m_attackButtonState.SetState("Available");
			}
			else
			{
				m_immuneTimeLabel.text = TimeString.FormatSecondsAsTime(Mathf.CeilToInt(m_immuneTime));
			}
		}
	}

	private void OnAttackClicked()
	{
		GoToVersusScreen();
	}

	private void GoToVersusScreen()
	{
		// BattleController is set up for an AI point, with no defender name or base data and only
		// the POI.
		BattleController.Instance().m_defenderName = string.Empty;
		BattleController.Instance().m_baseData = null;
		BattleController.Instance().m_poi = m_poi;

		TargetAiOverviewScreen screen = FEScreenManager.Instance().FindScreenComponent<TargetAiOverviewScreen>("TargetAiOverview");
		// SetPoi must come before the push, because the AI screen reads its POI when its
		// transition starts.
		screen.SetPoi(m_poi);
		FEScreenManager.Instance().PushScreen("TargetAiOverview");
	}

    private void OnCancelClicked()
    {
        FEScreenManager.Instance().PopScreen();
    }
    
    public void OnEntryClicked(string playerName)
    {
	}
}
