using UnityEngine;

/** A simple component to allow individual audio clips to be played using the tactic of specifying a string index into a string array. Seems incredibly dull, but it does the job. 

 Note that one of these must be set up for each of the various possible clip sources. 
*/
public class GeneralAudioClipAnimationTool : MonoBehaviour
{
	public string[] m_IDs;
	public Transform m_source;
	
	public void PlayAudioClip(int index)
	{
		// One-shot: the proxy ID is dropped, so the sound cannot be stopped early. index must be
		// within m_IDs.
		AudioManager2D.Instance().CreateSource(m_IDs[index], m_source, false);
	}
}
