/*
 * Alternates two transforms with a flip. After m_flipTime seconds the shown one scales down to
 * m_hiddenScale, then the hidden one scales back up to one. The two then swap roles and the cycle
 * repeats. Each enable restarts the cycle with A shown, and disabling stops it.
 */
using UnityEngine;
using System.Collections;

public class UIFlippingTransform : MonoBehaviour
{
	public Transform m_transformA = null;
	public Transform m_transformB = null;
	public float m_flipTime = 3f;
	public float m_flipSpeed = 2f;
	public Vector3 m_hiddenScale = new Vector3( 1f, 0f, 1f );
	
	void OnEnable()
	{
		StartCoroutine( UpdateLabel() );
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	private IEnumerator UpdateLabel()
	{
		Transform showing = m_transformA;
		Transform hidden = m_transformB;
		
		showing.localScale = Vector3.one;
		hidden.localScale = m_hiddenScale;
		
		while(true)
		{
			yield return new WaitForSeconds( m_flipTime );
			
			float t = 0f;
			
			while(t < 1f)
			{
				showing.localScale = Vector3.Lerp(Vector3.one, m_hiddenScale, t);
			
				// Each half of the flip takes 1/m_flipSpeed seconds, 0.5 s at the default of 2;
				// the loop exits before lerping at t = 1, so the final scale is set after it.
				t = Mathf.MoveTowards( t, 1f, Time.deltaTime * m_flipSpeed );
				yield return 0;
			}
			
			showing.localScale = m_hiddenScale;
			t = 0f;
			
			while(t < 1f)
			{
				hidden.localScale = Vector3.Lerp(m_hiddenScale, Vector3.one, t);
			
				t = Mathf.MoveTowards( t, 1f, Time.deltaTime * m_flipSpeed );
				yield return 0;
			}
			
			hidden.localScale = Vector3.one;
			
			Transform temp = hidden;
			hidden = showing;
			showing = temp;
		}
	}
}
