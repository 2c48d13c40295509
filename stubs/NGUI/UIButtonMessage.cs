// Stand-in for NGUI's UIButtonMessage: on its trigger event sends functionName, with this object as the
// argument, to target (this object when none is set).
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
			Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
			Send();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			Send();
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
			Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
			return;
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
