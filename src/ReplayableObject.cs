using UnityEngine;




public class ReplayableObject : MonoBehaviour
{
	public int m_id = -1;
	
	
	
	
	
	private void Awake()
	{
		// find a unique ID for this object: from the name's MD5, as string.GetHashCode differs from run to run here
		m_id = System.Convert.ToInt32(R2Signature.Md5Sum(name).Substring(0, 7), 16);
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
