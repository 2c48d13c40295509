/*
 * A draggable list entry for one tank. SetTank shows the entry, fills its icon, name and count,
 * and records the instance ID. Pressing, dragging and releasing move a separate drag object away
 * from its rest position at zero. On press the object is pushed to Vector3.back and the UIRoot
 * pixel adjustment is cached, so that OnDrag can scale screen deltas into local units.
 */
using UnityEngine;

public class AddTankToGarrisonOnClick : MonoBehaviour {

	public int m_tankInstanceID;

	private UISprite m_tankIconSprite;
	public GameObject dragObject;
	private UILabel m_tankNameLabel;
	private UILabel m_tankCountLabel;
	/// <summary>
	/// Set only in OnPress, so it stays zero until the first press and a drag before then does not
	/// move the drag object.
	/// </summary>
	private float m_pixelAdjustment;
	
	void Awake()
	{
		m_tankIconSprite = GameObjectUtils.GetChildComponent<UISprite>(transform, "TankIcon");
		m_tankNameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "TankNameLabel");
		m_tankCountLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "Amount");
	}
	
	public void SetEmpty()
	{
		gameObject.SetActive(false);
	}
	
	public void SetTank(TankDefinition tankDefinition, int instanceID, int count)
	{
		this.gameObject.SetActive(true);
		dragObject.transform.localPosition = Vector3.zero;
		m_tankIconSprite.gameObject.SetActive(true);
		TankSpriteUtils.SetSpriteForTank(m_tankIconSprite, tankDefinition);
		m_tankNameLabel.text = tankDefinition.m_niceName;
		m_tankCountLabel.text = count.ToString();
		m_tankInstanceID = instanceID;
	}
	
    void OnDrag(Vector2 delta)
    {
		// Example: with an adjustment of 2, a delta of (3, -1) moves the drag object by (6, -2, 0)
		// in local units.
		Vector3 drag = new Vector3(delta.x, delta.y, 0) * m_pixelAdjustment;
		dragObject.transform.localPosition += drag;
    }
	
	void OnPress(bool down)
	{
		if(down)
		{
			// Hide the tank
			dragObject.transform.localPosition = Vector3.back;
			UIRoot root = GameObjectUtils.FindComponentInParents(transform, typeof(UIRoot)) as UIRoot;
			m_pixelAdjustment = root.pixelSizeAdjustment;
		}
		else
		{
			// If not dropped onto a garrison, set the position back
			dragObject.transform.localPosition = Vector3.zero;
		}
	}
}
