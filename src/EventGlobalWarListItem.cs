/*
 * One row of the global war leaderboard. Init copies a player's score entry into the labels, flag
 * and points icon. It also picks the row's button state from who the player is, their team, client
 * version, immunity and whether they can be attacked. The click handlers for those states either
 * show a message or start the attack flow. Start finds the enclosing EventGlobalWarScreen, which
 * is asked to update this player when the attack flow reports immunity.
 */
using UnityEngine;

public class EventGlobalWarListItem : MonoBehaviour
{
    private string m_playerID;
    /// <summary>
    /// Server time in seconds until which the player cannot be attacked; compared with
    /// ServerTime.GetCurrentTimeInSeconds.
    /// </summary>
    private double m_immuneTime = -1;
    private bool m_isClientVersionOk = true;

    private UILabel m_playerLabel;
    private UILabel m_rankLabel;
    private UILabel m_medalsLabel;
    private UILabel m_baseLabel;
    private PlayerFlag m_playerFlag;

    private GameObject m_playerMarker;
    private GameObject m_homeBackground;
    private GameObject m_awayBackground;

    private SimpleStateMachine m_attackButtonState;

    EventGlobalWarScreen m_screen;

    private void Awake()
    {
        m_playerLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_NameLabel");
        m_rankLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Rank");
        m_medalsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Points");
        m_baseLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_BaseLevel");
        m_playerFlag = GameObjectUtils.GetChildComponent<PlayerFlag>(transform, "CODE_Flag");

        m_playerMarker = GameObjectUtils.FindChildGameObject(transform, "CODE_PlayerMarker");
        m_homeBackground = GameObjectUtils.FindChildGameObject(transform, "CODE_HomeBackground");
        m_awayBackground = GameObjectUtils.FindChildGameObject(transform, "CODE_AwayBackground");

        m_attackButtonState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "CODE_State");
    }

    private void Start()
    {
        m_screen = GameObjectUtils.FindComponentInParents<EventGlobalWarScreen>(transform);
        Assert.Test(m_screen != null, this);
    }

    public void Init(GetRegionEventDataLogic.PlayerEventScore score, int homeIndex, string flag, string pointsIconUrl)
    {
        m_playerID = score.m_playerID;
        m_immuneTime = score.m_immuneTime;

        m_playerLabel.text = m_playerID;
        // Rank and base level are shown one higher than stored, so rank 0 displays as "#1".
        m_rankLabel.text = "#" + (score.m_rank + 1);
        m_medalsLabel.text = NGUIUtils.GetNiceNumber(score.m_score);
        m_baseLabel.text = (score.m_baseLevel + 1).ToString();

        bool isMe = score.m_playerID == PlayerData.GetPlayerID();

        // A player on a newer client version than this one is treated like an immune player.
        m_isClientVersionOk = BuildSettings.ClientVersion >= score.m_clientVersion;
        // The first matching case wins: own row, then a teammate (empty state), then immune or
        // incompatible, then attackable because allowed or because revenge is owed, otherwise too
        // low.
        if (isMe)
        {
            m_attackButtonState.SetState("Player");
        }
        else if (score.m_team == homeIndex)
        {
            m_attackButtonState.SetState(string.Empty);
        }
        else if (!m_isClientVersionOk || m_immuneTime > ServerTime.GetCurrentTimeInSeconds())
        {
            m_attackButtonState.SetState("Immune");
        }
        else if (score.m_canAttack || PlayerData.GetBattleData().IsRevengeNeeded(score.m_playerID))
        {
            m_attackButtonState.SetState("Attack");
        }
        else
        {
            m_attackButtonState.SetState("TooLow");
        }

        m_playerFlag.Init(flag);

        m_playerMarker.SetActive(isMe);

        m_homeBackground.SetActive(score.m_team == homeIndex);
        m_awayBackground.SetActive(score.m_team != homeIndex);

        DownloadableUITexture medalIcon = GameObjectUtils.GetChildComponent<DownloadableUITexture>(transform, "CODE_Points_Icon");
        medalIcon.Init(pointsIconUrl);
    }

    private void OnAttackClicked()
    {
        if (m_playerID == PlayerData.GetPlayerID())
        {
            ConfirmationScreen.ShowDialog("TEXT_Return_To_Base_Title", "TEXT_Return_To_Base_Text", ConfirmationScreen.ReturnToBase);
        }
        else if (!m_isClientVersionOk)
        {
            // An incompatible version gets the plain immune message, with no remaining time.
            MessageDialog.Show(Localization.Get("TEXT_Player_Immune", m_playerID, null, null, null, null, null, null), 0, true, null);
        }
        else
        {
            // Immunity is rechecked at click time, and the remaining seconds are truncated for
            // display, so 90.7 shows as 90. If immunity has run out since Init, the click goes
            // straight to the attack flow.
            double remainingImmuneTime = m_immuneTime - ServerTime.GetCurrentTimeInSeconds();
            if (remainingImmuneTime > 0)
            {
                MessageDialog.Show(Localization.Get("TEXT_Player_Immune_For", m_playerID, TimeString.FormatSecondsAsTime((int)remainingImmuneTime), null, null, null, null, null), 0, true, null);
            }
            else
            {
                TargetBaseOverviewScreen screen = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
                screen.StartPreAttackFlow(m_playerID, true, "war_leaderboard", PlayerImmuneCallback);
            }
        }
    }

    private void PlayerImmuneCallback(GetAttackDataLogic logic)
    {
        // Lets the leaderboard screen refresh this player before the default immune handling runs.
        m_screen.UpdatePlayer(m_playerID);

        TargetBaseOverviewScreen.DefaultPlayerImmuneCallback(logic);
    }

    private void OnImmuneClicked()
    {
        // The immune button runs the same checks as attack, so it reports how long immunity lasts.
        OnAttackClicked();
    }

    private void OnTooLowClicked()
    {
        MessageDialog.Show(Localization.Get("TEXT_Player_Base_Too_Low"), 0, true, null);
    }

    public string GetPlayerID()
    {
        return m_playerID;
    }
}
