// Stand-in for NGUI's UIForwardEvents: passes the UI events chosen by its flags on to target.
using UnityEngine;

/// <summary>
/// Forwards only press, click, double click, select and drag; NGUI's class also forwards hover,
/// drop and submit.
/// </summary>
public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onPress;
	public bool onClick;
	public bool onDoubleClick;
	public bool onSelect;
	public bool onDrag;

	void OnPress(bool isPressed)
	{
		if (onPress)
			Forward("OnPress", isPressed);
	}

	void OnClick()
	{
		if (onClick)
			Forward("OnClick");
	}

	void OnDoubleClick()
	{
		if (onDoubleClick)
			Forward("OnDoubleClick");
	}

	void OnSelect(bool selected)
	{
		if (onSelect)
			Forward("OnSelect", selected);
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag)
			Forward("OnDrag", delta);
	}

	void Forward(string message)
	{
		if (target != null)
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	void Forward(string message, object arg)
	{
		if (target != null)
			target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}
}
