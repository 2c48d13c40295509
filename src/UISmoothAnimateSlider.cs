/*
 * Animates a UISlider towards values given to SetValue, either directly or, with m_shrinkThenGrow,
 * by shrinking to MIN_VALUE, waiting m_waitTime, then growing to the target. SetValue picks the
 * first phase and its duration; Update counts the remaining time down, eases the value with
 * SmoothStep and moves into later phases itself.
 */
using UnityEngine;
 
public class UISmoothAnimateSlider : MonoBehaviour
{
	public float m_shrinkTime = 1f;
	public float m_growTime = 1f;
	public float m_waitTime;
	public bool m_shrinkThenGrow;
	public bool m_scaleTimeByBarSize;

	private enum Operation { Shrink, Wait, Grow }
	/// <summary>
	/// Floor for targets passed to SetValue and SetValueInstant, and the level a shrink-then-grow
	/// bar drops to.
	/// </summary>
	private const float MIN_VALUE = 0.01f;

	private UISlider m_slider;
	private float m_startValue;
	private float m_targetValue;
	private Operation m_currentOperation;

	// Time for the current operation
	private float m_operationTime;
	// Remaining time for the current and any following operation
	private float m_remainingOperationTime = -1f;

	private void Awake()
	{
		m_slider = GetComponent<UISlider>();
	}
	
	// Sets the value instantly.
	public void SetValueInstant(float value)
	{
		m_slider.sliderValue = Mathf.Max(MIN_VALUE, value);
	}

	// Sets the target value; the bar animates towards it over the following frames.
	public void SetValue(float value)
	{
		m_startValue = m_slider.sliderValue;
		m_targetValue = Mathf.Max(MIN_VALUE, value);

		if (m_shrinkThenGrow)
		{
			if (m_startValue == MIN_VALUE)
			{
				m_currentOperation = Operation.Wait;
				m_operationTime = m_waitTime;
			}
			else
			{
				m_currentOperation = Operation.Shrink;
				m_operationTime = m_shrinkTime;
			}
		}
		else if (m_targetValue < m_slider.sliderValue)
		{
			m_currentOperation = Operation.Shrink;
			// With m_scaleTimeByBarSize the duration is proportional to the distance: shrinking
			// from 0.8 to 0.3 with m_shrinkTime 1 takes 0.5 seconds.
			m_operationTime = (m_scaleTimeByBarSize ? m_shrinkTime * (m_slider.sliderValue - m_targetValue) : m_shrinkTime);
		}
		else
		{
			m_currentOperation = Operation.Grow;
			m_operationTime = (m_scaleTimeByBarSize ? m_growTime * (m_targetValue - m_slider.sliderValue) : m_growTime);
		}

		m_remainingOperationTime = m_operationTime;
	}

	private void Update()
	{
		if (m_remainingOperationTime < 0)
		{
			return;
		}

		m_remainingOperationTime -= Time.deltaTime;
		// Despite its name this is the time left, clamped at 0; SmoothStep(target, start, left /
		// total) begins at the start value and lands exactly on the target on the frame the time
		// runs out.
		float elapsedTime = Mathf.Max(m_remainingOperationTime, 0f);

		switch (m_currentOperation)
		{
			case Operation.Wait:
			{
				if (m_remainingOperationTime < 0f)
				{
					m_currentOperation = Operation.Grow;
					m_operationTime = (m_scaleTimeByBarSize ? m_growTime * (m_targetValue - m_slider.sliderValue) : m_growTime);
					// Adding instead of assigning carries this frame's overshoot into the grow
					// phase.
					m_remainingOperationTime += m_operationTime;
				}			
				break;
			}
			case Operation.Shrink:
			{
				float target = (m_shrinkThenGrow ? MIN_VALUE : m_targetValue);
				m_slider.sliderValue = Mathf.SmoothStep(target, m_startValue, (m_operationTime > 0f ? elapsedTime / m_operationTime : 0f));

				if (m_shrinkThenGrow && m_remainingOperationTime < 0)
				{
					m_currentOperation = Operation.Wait;
					m_startValue = MIN_VALUE;
					m_remainingOperationTime += m_waitTime;

					// If one frame overshoots both the shrink and the wait, go straight into
					// growing.
					if (m_remainingOperationTime < 0)
					{
						m_currentOperation = Operation.Grow;
						m_operationTime = (m_scaleTimeByBarSize ? m_growTime * (m_targetValue - m_slider.sliderValue) : m_growTime);
						m_remainingOperationTime += m_operationTime;
					}
				}

				break;
			}
			case Operation.Grow:
			{
				m_slider.sliderValue = Mathf.SmoothStep(m_targetValue, m_startValue, (m_operationTime > 0f ? elapsedTime / m_operationTime : 0f));
				break;
			}
		}
	}
}
