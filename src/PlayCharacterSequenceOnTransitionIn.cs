using UnityEngine;

// Starts the front end character's sequence, wearing the given hat, as the screen comes in.
public class PlayCharacterSequenceOnTransitionIn : MonoBehaviour
{
	public string m_sequenceCategory = string.Empty;
	public int m_hatIndex;

	private void OnTransitionToScreenStarted()
	{
		TanksCharacterController character = TanksCharacterController.Instance();
		if (character != null && !string.IsNullOrEmpty(m_sequenceCategory))
		{
			character.SetHat(m_hatIndex);
			character.CrossFadeSequence(m_sequenceCategory);
		}
	}
}
