using System.Collections.Generic;
using UnityEngine;

// The front end's character. A sequence category is a clip of its Animation, faded into; the hats it
// wears are the numbered children of its "Hats" child.
public class TanksCharacterController : MonoBehaviour
{
	public float m_crossFadeTime = 0.3f;
	public string m_transitionOutAnimation = "TransitionOut";

	private static TanksCharacterController g_instance = null;

	private Animation m_animation;
	private bool m_active;
	private bool m_leaving;

	public static TanksCharacterController Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		m_animation = GameObjectUtils.GetComponentInChildren<Animation>(gameObject, true);
		GameObjectUtils.EnableChildren(transform, false, false);
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public bool IsActive()
	{
		return m_active;
	}

	public void CrossFadeSequence(string category)
	{
		Debug.Log("TanksCharacterController: sequence " + category);
		m_active = true;
		m_leaving = false;
		GameObjectUtils.EnableChildren(transform, true, false);
		if (m_animation != null)
		{
			m_animation.CrossFade(category, m_crossFadeTime);
		}
	}

	// Plays the way out, then hides the character.
	public void TransitionOut()
	{
		m_active = false;
		m_leaving = m_animation != null && m_animation.Play(m_transitionOutAnimation);
		if (!m_leaving)
		{
			GameObjectUtils.EnableChildren(transform, false, false);
		}
	}

	// Index past the last hat wears the last one.
	public void SetHat(int index)
	{
		Transform hats = GameObjectUtils.FindChildTransform(transform, "Hats");
		if (hats == null)
		{
			return;
		}
		List<Transform> hat = GameObjectUtils.GetNumberedChildren<Transform>(hats);
		for (int i = 0; i < hat.Count; i++)
		{
			hat[i].gameObject.SetActive(i == Mathf.Min(index, hat.Count - 1));
		}
	}

	private void Update()
	{
		if (m_leaving && !m_animation.isPlaying)
		{
			m_leaving = false;
			GameObjectUtils.EnableChildren(transform, false, false);
		}
	}
}
