using UnityEngine;

/// <summary>
/// Very similar to UIButtonMessage except it'll send an int instead of a string
/// </summary>

public class UIButtonMessageWithParamInt : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}
	
	/// Target game object to send the message to.
	public GameObject target;
	
	/// Name of the function to call on the target.
	public string functionName;
	
	/// When to send the message
	public Trigger trigger = Trigger.OnClick;
	
	/// Send the message to child targets as well
	public bool includeChildren;
	
	/// The int parameter passed to the receiver
	public int parameter;

	bool mStarted = false;
	bool mHighlighted = false;
	
	void Start () { mStarted = true; }

	void OnEnable ()
	{
		// On re-enable a hover that was seen before is replayed with the current highlight state,
		// so a hover or exit that happened while disabled still fires.
		if(mStarted && mHighlighted)
		{
			OnHover(UICamera.IsHighlighted(gameObject));
		}
	}

	void OnHover (bool isOver)
	{
		if (enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) ||
				(!isOver && trigger == Trigger.OnMouseOut))
			{
				Send();
			}
			// The highlight state is only recorded while the component is enabled.
			mHighlighted = isOver;
		}
	}

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) ||
				(!isPressed && trigger == Trigger.OnRelease))
				Send();
		}
	}

	void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick)
			Send();
	}
	
	void OnDoubleClick ()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
			Send();
	}

	/// Send the notification
	void Send ()
	{
		if (string.IsNullOrEmpty(functionName))
			return;
		// Falls back to this object, and the fallback is stored for later sends.
		if (target == null) target = gameObject;
		
		if (includeChildren)
		{
			// Includes the target itself as well as every child that is currently active.
			Transform[] transforms = target.GetComponentsInChildren<Transform>();
			
			for (int i = 0, imax = transforms.Length; i < imax; ++i)
			{
				Transform t = transforms[i];
				// DontRequireReceiver lets objects without the method be skipped quietly.
				t.gameObject.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			target.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
		}
	}
}
