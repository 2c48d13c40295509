/*
 * Shows another player's base on the map: name, 1-based rank, medals and flag. A GOStateMachine
 * shows one of four state groups (immune, shield, active or hidden), each visible group with
 * focused and unfocused variants. Init fills the labels and calls SetHidden; SetHidden and
 * OnFocusChanged both call CheckState, which picks the state. Focused immune and shield states run
 * per-frame countdown coroutines, which call CheckState again when their time runs out. A click
 * returns to the player's own base, reports shield or immune time, or creates a POI and starts the
 * pre-attack flow.
 */
using UnityEngine;
using System.Collections;

public class PlayerBaseMapWidget : MonoBehaviour
{
    /// <summary>
    /// Set in Init; CheckState and OnClick read it, so Init must run before SetHidden or
    /// OnFocusChanged is called.
    /// </summary>
    private LiteBaseData m_base = null;
    private GOStateMachine m_stateMachine = null;
    private UILabel m_nameLabelFocused = null;
    private UILabel m_nameLabelUnFocused = null;
    private UILabel m_rankLabelFocused = null;
    private UILabel m_rankLabelUnFocused = null;
    private UILabel m_rankLabelShadowFocused = null;
    private UILabel m_rankLabelShadowUnFocused = null;
    private UILabel m_medals = null;
    private UILabel m_immuneLabel = null;
    private UILabel m_shieldLabel = null;
	private PlayerFlag m_flag = null;
    private AttackMapWidget m_attackWidget = null;

    private bool m_focused = false;
    private bool m_hidden = false;

    /// <summary>
    /// Tracks the current state group; HIDDEN means the machine already shows "Hidden", which lets
    /// PreChangeState skip the extra transition.
    /// </summary>
    private eState m_state = eState.ACTIVE;
    private enum eState
    {
        IMMUNE,
        SHIELD,
        ACTIVE,
        HIDDEN
    }

    /// <summary>
    /// The focused and unfocused groups contain children with the same names, so each lookup is
    /// scoped to its group transform.
    /// </summary>
    private void Awake()
    {
        m_immuneLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_CooldownLabel");
        m_shieldLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_ShieldTimeLabel");
        m_medals      = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_MedalLabel");

        Transform t = GameObjectUtils.FindChildTransform(transform, "UI_FocusedCommon");
        m_nameLabelFocused        = GameObjectUtils.GetChildComponent<UILabel>(t,"CODE_PlayerNameLabel");
        m_rankLabelFocused        = GameObjectUtils.GetChildComponent<UILabel>(t,"CODE_RankLabel");
        m_rankLabelShadowFocused  = GameObjectUtils.GetChildComponent<UILabel>(t,"CODE_RankLabelShadow");

        t = GameObjectUtils.FindChildTransform(transform, "UI_UnFocusedCommon");
        m_nameLabelUnFocused      = GameObjectUtils.GetChildComponent<UILabel>(t, "CODE_PlayerNameLabel");
        m_rankLabelUnFocused      = GameObjectUtils.GetChildComponent<UILabel>(t, "CODE_RankLabel");
        m_rankLabelShadowUnFocused= GameObjectUtils.GetChildComponent<UILabel>(t, "CODE_RankLabelShadow");

		m_flag        = gameObject.GetComponentInChildren<PlayerFlag>();
        m_attackWidget= gameObject.GetComponent<AttackMapWidget>();
        m_stateMachine= gameObject.GetComponent<GOStateMachine>();
    }

    public void Init(LiteBaseData playerBase, bool hide)
    {
        m_base = playerBase;

        m_immuneLabel.text = string.Empty;
        m_shieldLabel.text = string.Empty;
        m_medals.text = playerBase.m_medals.ToString();

        m_nameLabelFocused.text                 = playerBase.m_playerID;                
        // m_rank is 0-based, so rank 0 shows as "#1".
        m_rankLabelFocused.text                 = "#" + (playerBase.m_rank+1);
        m_rankLabelShadowFocused.text           = "#" + (playerBase.m_rank+1);

        m_nameLabelUnFocused.text               = playerBase.m_playerID; 
        m_rankLabelUnFocused.text               = "#" + (playerBase.m_rank+1);
        m_rankLabelShadowUnFocused.text         = "#" + (playerBase.m_rank+1);

        m_flag.Init(playerBase.m_countryCode);

        m_focused = false;
        m_attackWidget.GetTransformer().m_viewportOffset = Vector3.zero;
        // Starts from "Hidden" and records HIDDEN, so the first visible state is entered straight
        // from Hidden.
        m_stateMachine.SetState("Hidden");
        m_state = eState.HIDDEN;
        SetHidden(hide);

    }

    /// <summary>
    /// When the group changes away from a visible state, it passes through "Hidden" first: SHIELD
    /// to ACTIVE sets "Hidden" then "Active". A focus change within the same group, such as
    /// ActiveUnfocused to Active, skips that step.
    /// </summary>
    private void PreChangeState(eState newState)
    {
        if(m_state != newState && m_state != eState.HIDDEN)
        {
            m_stateMachine.SetState("Hidden");
        }
        m_state = newState;
    }

    private void CheckState()
    {
        // Stops any running countdown, so at most one countdown coroutine is active and an
        // unfocused state never keeps updating.
        StopAllCoroutines();

        // The attack widget only works while the base is visible.
        m_attackWidget.enabled = !m_hidden;

        if(m_hidden)
        {
            m_stateMachine.SetState("Hidden");
            m_state = eState.HIDDEN;
        }
        else 
        {
            // Immune time counts only for damaged bases and is checked before shield, so a damaged
            // base with both timers shows the immune state.
            if(m_base.m_damaged && m_base.GetRemainingImmuneTime() > 0 )
            {
                PreChangeState(eState.IMMUNE);
                // Only the focused variant runs a countdown; the unfocused variant leaves the
                // timer label as it was.
                if(m_focused)
                {
                    m_stateMachine.SetState("Cooldown");
                    StartCoroutine(UpdateImmune());
                }
                else
                    m_stateMachine.SetState("CooldownUnfocused");
            }
            else if(m_base.GetRemainingShieldTime() > 0)
            {
                PreChangeState(eState.SHIELD);
                if(m_focused)
                {
                    m_stateMachine.SetState("Shield");
                    StartCoroutine(UpdateShield());
                }
                else
                    m_stateMachine.SetState("ShieldUnfocused");
            }
            else // active
            {
                PreChangeState(eState.ACTIVE); 
                if(m_focused)
                    m_stateMachine.SetState("Active");
                else
                    m_stateMachine.SetState("ActiveUnfocused");
            }
        }
    }

    /// <summary>
    /// Refreshes the label each frame with seconds rounded up (59.2 s shows 60). When the time
    /// reaches zero, CheckState picks the next state.
    /// </summary>
    private IEnumerator UpdateShield()
    {
        float shieldTime = m_base.GetRemainingShieldTime();
        while(shieldTime > 0)
        {
            m_shieldLabel.text = TimeString.FormatSecondsAsTime(Mathf.CeilToInt(shieldTime));
            // Waits one frame before reading the remaining time again.
            yield return 0;
            shieldTime = m_base.GetRemainingShieldTime();
        }
        CheckState();
    }

    private IEnumerator UpdateImmune()
    {
        // Same per-frame countdown as UpdateShield, applied to the immune timer and label.
        float immuneTime = m_base.GetRemainingImmuneTime();
        while(immuneTime > 0)
        {
            m_immuneLabel.text = TimeString.FormatSecondsAsTime(Mathf.CeilToInt(immuneTime));
            yield return 0;
            immuneTime = m_base.GetRemainingImmuneTime();
        }
        CheckState();
    }

    public LiteBaseData GetBaseData()
    {
        return m_base;
    }

    public void Reposition()
    {
        // Places the widget at the world position for the base's map coordinates.
        transform.position = MapUtils.MapToWorldPos(m_base.m_coords);
    }

    public void SetHidden(bool hide)
    {
        m_hidden = hide;
        CheckState();
    }

    private void OnFocusChanged(bool focused)
    {
        m_focused = focused;
        CheckState();
    }

    private void Hide()
    {
    }

    /// <summary>
    /// Checks are ordered: own base, then shield, then immune, and only then attack. Message times
    /// are truncated, so 59.8 s shows 59, unlike the rounded-up labels.
    /// </summary>
    private void OnClick()
    {
        if (PlayerData.GetPlayerID() == m_base.m_playerID)
        {
            ConfirmationScreen.ShowDialog("TEXT_Return_To_Base_Title", "TEXT_Return_To_Base_Text", ConfirmationScreen.ReturnToBase);
            return;
        }

        float shieldTime = m_base.GetRemainingShieldTime();
        if ( shieldTime > 0 )
        {
            MessageDialog.Show( Localization.Get( "TEXT_Player_Has_Shield_Immune_For", m_base.m_playerID, TimeString.FormatSecondsAsTime( (int)shieldTime ) ) );
            return;
        }

        float immuneTime = m_base.GetRemainingImmuneTime();
        if (m_base.GetRemainingImmuneTime() > 0)
        {
            MessageDialog.Show(Localization.Get("TEXT_Player_Damaged_Immune_For", m_base.m_playerID, TimeString.FormatSecondsAsTime((int)immuneTime)));
            return;
        }

        // A POI is created at the base's coordinates and focused before the overview screen starts
        // the pre-attack flow, tagged with "map_base_widget".
        MapPOI poi = MapController.Instance().CreatePOI(m_base.m_coords, m_base.m_playerID, true);
        MapController.Instance().SetPoiFocus(poi);

        TargetBaseOverviewScreen overviewScreen = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
        overviewScreen.StartPreAttackFlow( m_base.m_playerID, true, "map_base_widget" );
    }
}
