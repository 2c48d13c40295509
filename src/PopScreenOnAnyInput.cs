using UnityEngine;




/*
 * 
 *	This allows a "Tap universe to continue" effect for mobile.
 *	Attach to a screen, on transition to that screen this listens for *any* input and pops the screen off if there is any.
 *	
 */
public class PopScreenOnAnyInput : MonoBehaviour
{	
	/// <summary>
	/// Set once a pop is requested, so input held over several frames pops only one screen. Cleared
	/// on each transition to this screen.
	/// </summary>
	private bool	m_pooped	= false;
	
	
	
	private void OnTransitionToScreenStarted()
	{
		m_pooped = false;	
	}
	
	private void Update()
	{
		// Is there key text input this frame, or is the mouse button / a finger down right now
		
		if( m_pooped )
		{
			return;
		}
		
		if((! string.IsNullOrEmpty( Input.inputString ) ) || Input.GetMouseButton( 0 ) )
		{
			// Pops only while this GameObject's name is the current screen.
			if( FEScreenManager.Instance().IsAtScreen( this.name ) == true ) 
			{
				FEScreenManager.Instance().PopScreen();
				m_pooped = true;
			}
		}
	}
}
