using UnityEngine;

/// <summary>
/// Keeps the last drag delta after release and replays it as OnDrag messages on this object,
/// reduced by friction each frame.
/// </summary>
public class DragMomentum : MonoBehaviour
{
	public float m_minMomentumAmount = 0.1f;
	public float m_friction = 0.005f;

	private Vector2 m_momentum = Vector2.zero;
	private bool m_pressed = false;
	private int m_framesUntilCancelMomentum = 0;

	private void OnPress(bool press)
	{
		m_pressed = press;
	}

	private void OnDrag(Vector2 delta)
	{
		if (m_pressed)
		{
			m_momentum = delta;
			// If we get a big slow down in the game's framerate, our first few
			// frames registering drag may appear to be really small. I'd rather
			// use the same number for each frame so it feels smooth and on par.
			// We still need actual velocity for the momentum when utilizing it tho.
			m_framesUntilCancelMomentum = 1;
		}
	}

	private void Update()
	{
		if (m_pressed)
		{
			if (m_framesUntilCancelMomentum > 0)
			{
				--m_framesUntilCancelMomentum;
			}
			else
			{
				m_momentum = Vector3.zero;
			}
		}
		else if (Mathf.Abs(m_momentum.SqrMagnitude()) > m_minMomentumAmount * m_minMomentumAmount)
		{
			// m_friction is the fraction kept per second; with 0.005, half a second leaves about
			// 7% of the speed.
			m_momentum *= Mathf.Pow(m_friction, Time.deltaTime);
			gameObject.SendMessage("OnDrag", m_momentum);
		}
	}
}
