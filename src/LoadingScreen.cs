using UnityEngine;
using System.Collections;

// This code is for loading things! You can replace it with whatever is relevant to you!
class LoadingScreen : MonoBehaviour
{
	// Called when the ready
	public delegate void FinishedFadeInCallback();

    GameObject  m_widgetGO;
	Animation	m_animation;

	void Awake()
	{
	}

	/// <summary>
	/// Plays the fade-in from its start and blocks front-end input until Hide runs; the callback
	/// fires once the fade has finished.
	/// </summary>
	public void Show(FinishedFadeInCallback callback)
	{
		m_animation = m_widgetGO.GetComponent< Animation >();

		m_animation.Rewind("MasterFadeIn");
		
		m_animation.Play("MasterFadeIn");

		if( FEScreenManagerInput.Instance() != null )
			FEScreenManagerInput.Instance().DisableInput();

		if (callback != null)
		{
			StartCoroutine(CallbackWhenFinished(callback));
		}
	}

	IEnumerator CallbackWhenFinished(FinishedFadeInCallback callback)
	{
		// A 15 second real-time limit ensures the callback runs even if the animation never stops;
		// real time is used so a zero timescale cannot stall it.
		float timeout = Time.realtimeSinceStartup + 15.0f;

		while ((m_animation.isPlaying || !AreTickersFinished()) && (Time.realtimeSinceStartup < timeout))
		{
            Time.timeScale = 1.0f; // Might need to fix the timescale for the animation, but we aren't going to use this page, really for booting...
   			yield return 0;
		}

		// Two more frames pass before the callback so the last faded frame is drawn first.
		yield return 0;
		yield return 0;

		callback();
	}

	public void Hide()
	{
		StartCoroutine( SaveAndHide() );
	}

	/// <summary>
	/// Fades out, if Show ever ran, and only then gives input back.
	/// </summary>
	IEnumerator SaveAndHide()
	{
		if ( m_animation != null )
		{
			m_animation.Rewind( "MasterFadeOut" );
			m_animation.Play( "MasterFadeOut" );
		}

		while ( m_animation != null && m_animation.isPlaying )
		{
			Time.timeScale = 1.0f; // Might need to fix the timescale for the animation, but we aren't going to use this page, really for booting...
			yield return 0;
		}

		if( FEScreenManagerInput.Instance() != null )
			FEScreenManagerInput.Instance().EnableInput();
	}
	
	bool AreTickersFinished()
	{
		return true;
	}
}
