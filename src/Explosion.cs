/*
 * Shows a child state machine in a chosen state and, when given a positive lifetime, hands the
 * object to GameObjectPoolController.Destroy once that time runs out.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {	
	public float timeBeforeDestroy;
	private SimpleStateMachine m_state;

	private void Awake()
	{
		m_state = GetComponentInChildren<SimpleStateMachine>();
		m_state.gameObject.SetActive(false);
	}

	private void OnEnable() {
	}

	public void Init(string state)
	{
		// Set the state and show it
		m_state.SetState( state );
		m_state.gameObject.SetActive(true);
	}
	
	private void OnDisable()
	{
		m_state.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		// Zero or less means no timer, and the object stays until it is removed elsewhere.
		if( timeBeforeDestroy <= 0 ){
			return;
		}
		timeBeforeDestroy -= Time.deltaTime;
		if(timeBeforeDestroy <= 0){
			GameObjectPoolController.Instance().Destroy(gameObject);
		}
	}

	public bool HasMultipleBuildingStates()
	{
		return m_state.GetStateObject("Building_High") != null;
	}
}
