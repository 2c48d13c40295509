/*
 * Shows one leaderboard's scores as rows. The first three rows sit in a top grid and the rest in a
 * lower grid, and all are cloned from a template child the first time any entry point needs them.
 * SetLeaderboard hides every row, fills as many as there are scores, finds the local player's row
 * to set the starting scroll, and labels the region button for the level. The buttons route back
 * through the map screen, to the base or into the quick match flow.
 */
using UnityEngine;

public class PlayerLeaderboardScreen : MonoBehaviour
{
    private const int NUM_TOP_PLAYERS = 3;
    private PlayerListItem[] m_players;

    private SRUIGrid m_topPlayersGrid;
    private SRUIGrid m_lowerPlayersGrid;

    private SRDraggableGrid m_draggablePlayers;

    private UILabel m_regionButtonLabel;

    GameObject m_globalButtons;

    bool m_initialised = false;

    private void Awake()
    {
        m_draggablePlayers = gameObject.GetComponentInChildren<SRDraggableGrid>();
        m_regionButtonLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_RegionButton");
        m_globalButtons = GameObjectUtils.FindChildGameObject(transform, "BottomLeft");
    }

    private void Init()
    {

        //Multiple avatars is doing my head in as
        //the container size ugly.
        //Instead dynamically add in rows as required

        GameObject prefab = GameObjectUtils.FindChildGameObject(transform, "PlayerItem");
        // Fixed at 50 rows; SetLeaderboard drops any scores beyond that.
        m_players = new PlayerListItem[50]; //A bit of a hack

        Transform top = GameObjectUtils.FindChildTransform(transform, "CODE_TopGrid");
        for (int i = 0; i < NUM_TOP_PLAYERS; i++)
        {
            GameObject go = GameObjectUtils.InstanitateUnderParent(top, prefab);
            go.name = i.ToString();

            m_players[i] = go.GetComponent<PlayerListItem>();
        }

        Transform bottom = GameObjectUtils.FindChildTransform(transform, "CODE_PlayersGrid");
        for (int i = NUM_TOP_PLAYERS; i < m_players.Length; i++)
        {
            GameObject go = GameObjectUtils.InstanitateUnderParent(bottom, prefab);
            go.name = i.ToString();

            m_players[i] = go.GetComponent<PlayerListItem>();
        }

        // The template is removed once every row has been cloned from it.
        Destroy(prefab);

        m_topPlayersGrid = top.GetComponent<SRUIGrid>();
        m_lowerPlayersGrid = bottom.GetComponent<SRUIGrid>();

        m_initialised = true;
    }

    void OnTransitionToScreenStarted()
    {
        if (!m_initialised)
        {
            Init();
        }

        LeaderboardScreenTracker.Instance().EnterPlayerLeaderboard();
    }

    void OnTransitionToScreenFinished()
    {
        if (!m_initialised)
        {
            Init();
        }
    }

    public void SetLeaderboard(GetLeaderboardLogic getLeaderboardLogic, eLeaderboardLevel level)
    {
        // OnPlayersRecieved calls this before pushing the screen, so rows may be built here before
        // either transition handler has run.
        if (!m_initialised)
        {
            Init();
        }
        
        m_globalButtons.SetActive(level == eLeaderboardLevel.GLOBAL);

        //Reset the display.
        foreach (var player in m_players)
        {
            player.gameObject.SetActive(false);
        }

        // On a failed request every row stays hidden, while the global buttons have still been
        // updated.
        if (!getLeaderboardLogic.HasSucceded())
        {
            return;
        }

        int playerIndex = 0;

        LeaderboardScoreEntry[] scores = getLeaderboardLogic.GetScores();
        int numScoresToUse = Mathf.Min(scores.Length, m_players.Length);
        for (int i = 0; i < numScoresToUse; i++)
        {
            m_players[i].Init(scores[i]);
            m_players[i].gameObject.SetActive(true);

            // If the player is not in the list, playerIndex stays 0.
            if (scores[i].m_playerID == PlayerData.GetPlayerID())
                playerIndex = i;
        }

        m_topPlayersGrid.Reposition();
        m_lowerPlayersGrid.Reposition();

        // Worked case: the player at index 10 gives 10 - 2 - 3 = 5, and a player not found gives
        // -5.
        m_draggablePlayers.Init((playerIndex - 2) - 3);

        //Hook up button labels
        switch (level)
        {
            // Level CITY has no case, so the label keeps whatever text it last had.
            case eLeaderboardLevel.GLOBAL:
                m_regionButtonLabel.text = Localization.Get("TEXT_Countries");
                break;
            case eLeaderboardLevel.COUNTRY:
                m_regionButtonLabel.text = Localization.Get("TEXT_Regions");
                break;
            case eLeaderboardLevel.REGION:
                m_regionButtonLabel.text = Localization.Get("TEXT_Cities");
                break;
        }
    }

    void OnTravelClicked()
    {
        LeaderboardMapScreen.Instance().ShowRegions();
    }

    void OnHqClicked()
    {
        GameStateController.Instance().SwitchToState(GameStateController.eState.LocalBase);
    }

    void OnBackButton()
    {
        // Below global, back shows the region list for the current stack top; at global it returns
        // to the base.
        if (LeaderboardMapScreen.Instance().HasParentRegion())
        {
            OnTravelClicked();
        }
        else
        {
            OnHqClicked();
        }
    }

    void OnRandomAttackButton()
    {
        TargetBaseOverviewScreen screen = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
        screen.StartQuickMatchFlow("quick_match");
    }
}
