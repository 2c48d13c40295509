/*
 * Announces a newly unlocked unit in two steps driven by a GOStateMachine. Init fills the name and
 * short flavour text, swaps in the unit's model and switches all states off. When the transition
 * in finishes, the "UnitUnlock" state shows; the first Next click switches to "Info" and the
 * following one sets "Exit" and pops the screen by its GameObject name.
 */
using UnityEngine;

public class UnitUnlockScreen : MonoBehaviour
{
    private GOStateMachine m_stateMachine;
    private eState m_state;

    private enum eState
    {
        SHOWING_TANK,
        SHOWING_INFO,
        EXITING,
    }

    private GameObject m_unitModel;
    private Transform m_unitNode;

    private void Awake()
    {
        m_unitNode = GameObjectUtils.FindChildTransform(transform, "CODE_UnitNode");
        m_stateMachine = gameObject.GetComponent<GOStateMachine>();
    }

    public void Init(TankDefinition definition)
    {
        UIDataDictionary dataDictionary = gameObject.GetComponent<UIDataDictionary>();
        dataDictionary.Set("unit_name", definition.m_niceName);
        // The key comes from the type's enum name, as in UnitStatsScreen but with the Short
        // suffix.
        dataDictionary.Set("unit_info", Localization.Get("TEXT_UnitFlavourTextShort_" + definition.m_type));
        dataDictionary.UpdateWidgets();

        if (m_unitModel != null)
            Destroy(m_unitModel);

        m_unitModel = GameObjectUtils.InstanitateUnderParent(m_unitNode, "Frontend/Vehicles/" + definition.ID);
        // States stay off until the transition ends, when OnTransitionToScreenFinished starts the
        // first one.
        m_stateMachine.DisableAllStates();
    }

    private void OnTransitionToScreenFinished()
    {
        m_stateMachine.SetState("UnitUnlock");
        m_state = eState.SHOWING_TANK;
    }

    private void OnNextClicked()
    {
        if (m_state == eState.SHOWING_TANK)
        {
            m_stateMachine.SetState("Info");
            m_state = eState.SHOWING_INFO;
        }
        else
        {
            m_stateMachine.SetState("Exit");
            m_state = eState.EXITING;

            FEScreenManager.Instance().PopScreen(name);
        }
    }
}
