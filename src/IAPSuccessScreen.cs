using UnityEngine;

public class IAPSuccessScreen : MonoBehaviour
{
    private GOStateMachine m_stateMachine;

    private UILabel m_gemsLabel;

    private PlayCharacterSequenceOnTransitionIn m_characterSequence;

    private void Awake()
    {
        m_stateMachine = gameObject.GetComponent<GOStateMachine>();
        m_gemsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NumGemsLabel");
        m_characterSequence = gameObject.GetComponent<PlayCharacterSequenceOnTransitionIn>();
    }

    private void OnEnable()
    {
        // Number of completed IAPs needs to change before we enter 'this'
        // e.g. 0 IAP -> 1st say No -> 0 IAP completed
        // e.g. 0 IAP -> 2nd say No -> 1 IAP completed
        m_characterSequence.m_hatIndex = PlayerData.GetNumIAP();
    }

    void OnTransitionToScreenStarted()
    {
        m_stateMachine.DisableAllStates();
        m_stateMachine.SetState("IAPSuccess");
    }

    public void Init(int gems)
    {
        // The gem count is only shown if Init is called before the screen is displayed.
        m_gemsLabel.text = NGUIUtils.GetNiceNumber(gems);
    }

    void OnNextClicked()
    {
        // Exit state first so its animation starts while the screen is popped.
        m_stateMachine.SetState("Exit");
        FEScreenManager.Instance().PopScreen();
    }
}
