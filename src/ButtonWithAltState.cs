/*
 * Tweens a widget's color to show hover, press and a two-state idle look. SetActivated chooses
 * between the activated and deactivated idle colors, and OnHover, OnPress and SetActivated each
 * start a TweenColor toward the color that currently applies, with hover taking precedence over
 * idle and press over both. Init looks for a color source on tweenTarget, falling back to this
 * object, and disables the component when it finds none.
 */
using UnityEngine;

// Modified version of UIButtonColor class from nGUI

public class ButtonWithAltState : MonoBehaviour
{
	/// <summary>
	/// Selects which idle color is used; it changes only through SetActivated.
	/// </summary>
	bool mActivated = false;
	
	public Color idleActivated   = new Color(1f, 0.0f, 0.0f, 1f);
	public Color idleDeactivated   = new Color(1f, 1f, 1f, 1f);
	public Color hover    = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed  = Color.grey;
	public GameObject tweenTarget;
	public float duration = 0.2f;

	protected Color mColor;
	protected bool mInitDone = false;
	protected bool mStarted  = false;
	protected bool mHighlighted = false;

	// Deprecated functionality, kept only for backwards compatibility
	public Color defaultColor { get { return mColor; } set { mColor = value; } }
	
	void Awake ()
	{
		Init();
	}

	void Start ()
	{
		mStarted = true;
	}
	
	protected virtual void OnEnable ()
	{
		// Re-checks hover only after Start has run and only if the button was highlighted at its
		// last hover event, so re-enabling restores the right color.
		if (mStarted && mHighlighted)
			OnHover(UICamera.IsHighlighted(gameObject));
	}

	void OnDisable ()
	{
		if (tweenTarget != null)
		{
			TweenColor tc = tweenTarget.GetComponent<TweenColor>();

			if (tc != null)
			{
				// Sets the idle color directly and stops the tween, so a disabled button is not
				// left in its hover or pressed color.
				tc.color = mActivated ? idleActivated : idleDeactivated;
				tc.enabled = false;
			}
		}
	}

	protected void Init ()
	{
		mInitDone = true;

		if (tweenTarget == null) tweenTarget = gameObject;

		UIWidget widget = tweenTarget.GetComponent<UIWidget>();

		if (widget != null)
		{
			mColor = widget.color;
		}
		else
		{
			Renderer ren = tweenTarget.renderer;

			if (ren != null)
			{
				mColor = ren.material.color;
			}
			else
			{
				Light lt = tweenTarget.light;

				if (lt != null)
				{
					mColor = lt.color;
				}
				else
				{
					Debug.LogWarning(NGUITools.GetHierarchy(gameObject) + " has nothing for UIButtonColor to color", this);
					enabled = false;
				}
			}
		}
	}
	
	protected virtual void OnPress (bool isPressed)
	{
		if (enabled)
		{
            Color c = mActivated ? idleActivated : idleDeactivated; 
            if (isPressed)
				c = pressed;
			else if (mHighlighted)
				c = hover;

            TweenColor.Begin(tweenTarget, duration, c);
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (enabled)
		{
            Color c = mActivated ? idleActivated : idleDeactivated; 
            if(isOver)
			    c = hover;

            TweenColor.Begin(tweenTarget, duration, c);
			mHighlighted = isOver;
		}
	}

    public void SetActivated(bool activated)
    {
        mActivated = activated;
        Color c = mActivated ? idleActivated : idleDeactivated; 
        if (mHighlighted)
            c = hover;

        TweenColor.Begin(tweenTarget, duration, c);
    }
}
