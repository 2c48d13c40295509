/*
 * Displays one leaderboard row. Init copies a score entry into the labels, flag and marker and
 * picks the attack button state. The click handlers test the player, version and shield conditions
 * again at click time before offering a return to base, showing why the player can't be attacked,
 * or starting the pre-attack flow.
 */
using UnityEngine;

public class PlayerListItem : MonoBehaviour
{
    private string m_playerID;

    private UILabel m_playerLabel;
    private UILabel m_rankLabel;
    private UILabel m_medalsLabel;

    private UILabel m_baseLabel;

    private PlayerFlag m_playerFlag;

    private GameObject m_playerMarker;

    private SimpleStateMachine m_attackButtonState;

    /// <summary>
    /// -1 counts as no shield until Init copies the entry's value.
    /// </summary>
    private double m_immuneTime = -1f;
    private bool m_isClientVersionOk = true;

    private void Awake()
    {
        m_playerLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_NameLabel");
        m_rankLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Rank");
        m_medalsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Medals");
        m_baseLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_BaseLevel");

        m_playerFlag = GameObjectUtils.GetChildComponent<PlayerFlag>(transform, "CODE_Flag");

        m_playerMarker = GameObjectUtils.FindChildGameObject(transform, "CODE_PlayerMarker");

        m_attackButtonState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "CODE_State");
    }

    public void Init(LeaderboardScoreEntry score)
    {
        m_playerID = score.m_playerID;
        m_immuneTime = score.m_immuneTime;

        m_playerLabel.text = m_playerID;
        // Rank and base level are stored zero-based, so rank 0 shows as "#1".
        m_rankLabel.text = "#" + (score.m_rank + 1);
        m_medalsLabel.text = NGUIUtils.GetNiceNumber(score.m_score);
        m_baseLabel.text = (score.m_baseLevel + 1).ToString();
        // An entry from a newer client version than this build is treated like a shielded player.
        m_isClientVersionOk = (BuildSettings.ClientVersion >= score.m_clientVersion);

        bool thisPlayer = score.m_playerID == PlayerData.GetPlayerID();
        bool nullPlayer = string.IsNullOrEmpty(score.m_playerID);

        // States are chosen in priority order: own or blank row, then immune (version or shield),
        // then attackable (allowed or revenge owed), otherwise too low.
        if (thisPlayer || nullPlayer)
        {
            //This player or blank
            m_attackButtonState.SetState("Player");
        }
        else if (!m_isClientVersionOk || m_immuneTime > ServerTime.GetCurrentTimeInSeconds())
        {
            //Player is on a newer client version or shielded
            m_attackButtonState.SetState("Immune");
        }
        else if (score.m_canAttack || PlayerData.GetBattleData().IsRevengeNeeded(score.m_playerID))
        {
            //Can attack this player
            m_attackButtonState.SetState("Attack");
        }
        else
        {
            //Player is too low
            m_attackButtonState.SetState("TooLow");
        }

        m_playerFlag.Init(score.m_countryCode);
        m_playerMarker.SetActive(thisPlayer);
    }

    void OnAttackClicked()
    {
        if (m_playerID == PlayerData.GetPlayerID())
        {
            //Offer to return to this player's base
            ConfirmationScreen.ShowDialog("TEXT_Return_To_Base_Title", "TEXT_Return_To_Base_Text", ConfirmationScreen.ReturnToBase);
        }
        else if (!m_isClientVersionOk)
        {
            MessageDialog.Show(Localization.Get("TEXT_Player_Immune", m_playerID), 0f, true, null);
        }
        else
        {
            // check whether the target has shield
            double diff = m_immuneTime - ServerTime.GetCurrentTimeInSeconds();
            if (diff > 0)
            {
                MessageDialog.Show(Localization.Get("TEXT_Player_Immune_For", m_playerID, TimeString.FormatSecondsAsTime((int)diff)), 0f, true, null);
            }
            else
            {
                LeaderboardScreenTracker.Instance().AttackPlayer(m_playerID, LeaderboardMapScreen.Instance().GetCurrentLeaderboard());
                TargetBaseOverviewScreen overviewScreen = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
                overviewScreen.StartPreAttackFlow(m_playerID, true, "leaderboard");
            }
        }
    }

    void OnImmuneClicked()
    {
        // The immune button reuses the attack path, which explains the immunity or proceeds if the
        // shield has since expired.
        OnAttackClicked();
    }

    void OnTooLowClicked()
    {
        MessageDialog.Show(Localization.Get("TEXT_Player_Base_Too_Low"), 0f, true, null);
    }
}
