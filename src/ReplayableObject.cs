using UnityEngine;




public class ReplayableObject : MonoBehaviour
{
	public int m_id = -1;
	
	
	
	
	
	private void Awake()
	{
		// find a unique ID for this object
		m_id = name.GetHashCode();
	}
	
	
	public void OnEnable()
	{
		ReplayUtils.AddReplayableObject(this);
	}
	
	
	public void OnDisable()
	{
		ReplayUtils.RemoveReplayableObject(this);
	}
}
