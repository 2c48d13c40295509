/*
 * Animates a UISlider from its current value to a target over m_time seconds of real time, so
 * Time.timeScale does not slow it, and reports progress through IsUpdating and GetFraction.
 */
using System.Collections;
using UnityEngine;

public class UISliderTicker : MonoBehaviour
{
    public float m_time = 1f;  // in seconds

    private UISlider m_slider;
    private bool m_updating = false;
    private float m_currentStart = 0f;
    private float m_currentEnd = 0f;
    private float m_fraction = 0;

    private void Awake()
    {
        m_slider = GetComponent<UISlider>();
    }

	public void Set(float prop)
    {
        m_slider.sliderValue = prop;
    }

    public void Go(float newProp)
    {
        m_currentStart = m_slider.sliderValue;
        m_currentEnd = newProp;
        m_fraction = 0f;

        // A call while the coroutine runs only retargets it: the loop picks up the new start, end
        // and zero fraction on its next frame.
        if (!m_updating) { StartCoroutine(UpdateTicker()); }
    }

    public bool IsUpdating()
    {
        return m_updating;
    }

    public float GetFraction()
    {
        return m_fraction;
    }

    private IEnumerator UpdateTicker()
    {
        float previousTime = Time.realtimeSinceStartup;
        m_updating = true;
        float rate = 1f / m_time;
             
        m_fraction = 0f;
        while(m_fraction < 0.99f)
        {
            m_slider.sliderValue = Mathf.Lerp(m_currentStart, m_currentEnd, m_fraction);
            float dt = Time.realtimeSinceStartup - previousTime;
            previousTime = Time.realtimeSinceStartup;
            m_fraction += dt * rate;

            if (Input.GetMouseButton(0))
            {
                // Holding the left mouse button triples the fraction each frame, so the animation
                // finishes within a few frames.
                m_fraction *= 3;
            }
            
            yield return 0;
        }
        m_fraction = 1f;
        m_slider.sliderValue = m_currentEnd;
        m_updating = false;
    }
}
