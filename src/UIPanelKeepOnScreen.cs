using UnityEngine;

/// <summary>
/// UI script that keeps the attached UIPanel localed within the bounds of the screen.
/// </summary>
public class UIPanelKeepOnScreen : MonoBehaviour
{
	/// <summary>
	/// Width of the border to keep the object from.
	/// </summary>
	public float m_borderWidth = 0.5f;

	/// <summary>
	/// The UIPanel.
	/// </summary>
	private UIPanel m_panel;

	/// <summary>
	/// Camera used to render this object.
	/// </summary>
	private Camera mCam;
	
	/// <summary>
	/// Animation component to check to see if we're animating
	/// </summary>
	private Animation mAnim;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		m_panel = gameObject.GetComponent<UIPanel>();
		
		//... the logic copied from NGUITools.AddWidget...
		int layer = gameObject.layer;
		UICamera cam = UICamera.FindCameraForLayer(layer);
		// A UI camera is preferred, with a plain camera on the same layer as the fallback.
		mCam = (cam != null) ? cam.cachedCamera : NGUITools.FindCameraForLayer(layer);

		mAnim = GameObjectUtils.FindComponentInParents(transform, typeof(Animation)) as Animation;
	}
	
	/// <summary>
	/// Enable this instance.
	/// </summary>
	void OnEnable()
	{
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		if((m_panel != null) && (mCam != null))
		{
			//...no need to do anything if we're animating the alpha-in effect...
			if(!((mAnim != null) && mAnim.isPlaying))
			{
				Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform);

				Vector3 screenMin = mCam.WorldToScreenPoint(bounds.min);
				Vector3 screenMax = mCam.WorldToScreenPoint(bounds.max);

				// Only x is corrected, so the offset's y always stays 0.
				float minScreenX = Screen.width * m_borderWidth;
				float maxScreenX = Screen.width * (1- m_borderWidth);

				Vector3 offset = Vector3.zero;
				// The left edge is checked first, so when both tests fail only the left one is
				// acted on.
				if (screenMin.x > minScreenX)
				{
					offset.x = minScreenX - screenMin.x;
				}
				else if (screenMax.x < maxScreenX)
				{
					offset.x = maxScreenX - screenMax.x;
				}

				if (offset.magnitude > 0.001f)
				{
					transform.localPosition = transform.localPosition + offset;

					Vector4 clipRange = m_panel.clipRange;        
					// The clip range is moved the other way so the clipped contents stay put on
					// screen while the panel moves.
					clipRange.x -= offset.x;
					clipRange.y -= offset.y;
					m_panel.clipRange = clipRange;
				}
			}
		}
	}
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform);
		Vector3 pos = transform.position;
		pos.x += bounds.size.x;
		transform.position = pos;

		//...update the position asap...
		Update();
	}
	
}
