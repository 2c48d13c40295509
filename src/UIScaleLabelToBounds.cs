using System;
using UnityEngine;

// Kind of a hack, but we need to normalize the scaling.  Very useful for
// dynamically scaling text since you'll know the dims to break lines
public class UIScaleLabelToBounds : MonoBehaviour
{
	private UILabel m_label = null;
	
	public float m_width = 200f;
	public float m_height = 200f;
	public bool  multiline = false;
	public bool  rescaleNow = false;
	
	private Vector3 m_originalScale = Vector3.one;
	private string m_text = string.Empty;
	
	void Awake()
	{
		Assert.Test( m_width >= 0 && m_height >= 0, "Negative width/height", gameObject );
		
		m_label = gameObject.GetComponent<UILabel>();
		m_originalScale = transform.localScale;
		
		// Word wrapping is only set up when the label already wraps, and then the width is made a
		// whole number.
		if (m_label.lineWidth > 0)
		{
			m_label.lineWidth = (int)m_width;
			m_width = Mathf.Floor(m_width);
		}
	}
	
	void Update ()
	{
		// It not impossible to get all the correct functionality
		// without this hack, but I didn't want to pull tons of
		// hair out to get things to work the needed way.
		if(rescaleNow)
		{
			rescaleNow = false;
			// Clearing the cached text forces DoUpdate to measure again even when the label text
			// has not changed.
			m_text = string.Empty;
		}
		
		DoUpdate();
	}
	
	public void DoUpdate()
	{
		// Work is done only when the text changes, because the scale depends only on the text.
		if( m_text != m_label.text )
		{
			m_text = m_label.text;
			// Sanitize: replace the ascii replacement character
			// with an actual newline
			string updatedText = m_text.Replace("\\n", "\n");
			
			// Do some NGUI label voodoo to get sizing
			UIFont font = m_label.font;
			
			if (multiline && m_label.lineWidth > 0)
			{
				// This is probably a hack, but naive rescaling
				// by dimensions is not giving us great-sized results.
				// Since the chat window is the oddball w/ respect to
				// dimension ratios (we want multiple lines of half-width,
				// and the bubbles only have one line), we need to add
				// some NGUI voodoo here.
				// In NGUI, the 'maxLineCount' is always 0 for the bubbles
				// while it is non-zero for an arbitrary amount in the chat bubble.
				// This allows us to do a special case for the chat bubble, so  that
				// the window scaling is forced into being 16 pixels wide, while
				// the height can vary.
				int maxIterations = 0;
				float idealAspect = m_width / m_height;
				float curScale = transform.localScale.x;
				
				// First, check whether we need to shrink or grow
				string lengthCheckText = updatedText;
				if (transform.localScale.x > 0)
				{
					// The wrap width is divided by the scale, because a smaller scale fits more
					// font units into the same width.
					lengthCheckText = font.WrapText(updatedText, m_label.lineWidth / curScale, m_label.maxLineCount,
						m_label.supportEncoding, m_label.symbolStyle);
				}
				
				Vector2 textSize = font.CalculatePrintedSize(lengthCheckText, m_label.supportEncoding, m_label.symbolStyle);
				
				float curAspect = textSize.x / textSize.y;
				// A positive value means the text is wider than the box's ratio, so the scale
				// steps up by a whole unit. A negative value steps it down.
				float scaleMod = Mathf.Sign(curAspect - idealAspect);
				
				if (scaleMod != 0)
				{
					float previousAspect = 0;
					bool betterSize = false;
					
					do 
					{
						betterSize = false;
						
						curScale += scaleMod;
						
						string newCalc = font.WrapText(updatedText, m_label.lineWidth / curScale, m_label.maxLineCount,
							m_label.supportEncoding, m_label.symbolStyle);
						
						Vector2 newTextSize = font.CalculatePrintedSize(newCalc, m_label.supportEncoding, m_label.symbolStyle);
						previousAspect = newTextSize.x / newTextSize.y;
						
						// Test if we're approaching the ideal aspect ratio.
						if ((((previousAspect - idealAspect) * scaleMod) > 0) && curScale == Mathf.Clamp(curScale, 1, m_originalScale.x))
						{
							textSize = newTextSize;
							betterSize = true;
						}
						else
						{
							// Shorten up our iteration if we've hit the extreme
							curScale = Mathf.Clamp(curScale, 1, m_originalScale.x);
							
							// At the limit, the size with the larger fit factor is kept.
							float minAspect = Mathf.Min(m_width / textSize.x, m_height / textSize.y);
							float newAspect = Mathf.Min(m_width / newTextSize.x, m_height / newTextSize.y);
							if (newAspect > minAspect)
							{
								textSize = newTextSize;
							}
						}
					}
					while(betterSize && maxIterations++ < 10);
					
					// Now we can set the scale
					transform.localScale = new Vector3(curScale, curScale, transform.localScale.z);
				}
				
				// I don't know why NGUI only bounds by width.  Wouldn't the
				// texture be best cleared by using the minimum scale (this
				// allows us to get RID of  those ugly Scale( Min.., Min) calls
				if(CheckScale( textSize ))
				{
					// NGUI label changes text on scale
					CheckScale( textSize );
				}
			}
			else
			{
				string formattedText = updatedText;
				if (m_label.lineWidth > 0)
				{
					if (transform.localScale.x > 0)
					{
						formattedText = m_label.font.WrapText(updatedText, m_label.lineWidth / transform.localScale.x, m_label.maxLineCount,
							m_label.supportEncoding, m_label.symbolStyle);
					}
				}
				
				Vector2 dims =  !String.IsNullOrEmpty( formattedText ) ? m_label.font.CalculatePrintedSize(formattedText, m_label.supportEncoding, m_label.symbolStyle) : Vector2.one;
				
				// A second check is done when the first one restores the original scale, since the
				// label may change its text on rescale and need shrinking after all.
				if(CheckScale( dims ))
				{
					// NGUI label changes text on scale
					CheckScale( dims );
				}
			}
		}
	}
	
	/// <summary>
	/// Scales the local transform if the dimensions are above the bounds.
	/// </summary>
	/// <returns>True if the object was scaled.</returns>
	private bool CheckScale( Vector2 textSize )
	{
		Vector2 actualSize = textSize;
		
		actualSize.x *= transform.localScale.x;
		actualSize.y *= transform.localScale.y;
		
		if ((actualSize.x > m_width) || (actualSize.y > m_height))
		{
			Vector3 newScale = transform.localScale;
			
			// using the min here works better than max
			float minFactor = Mathf.Min( m_width / actualSize.x, m_height / actualSize.y );
			
			newScale.x *= minFactor;
			newScale.y *= minFactor;
			
			transform.localScale = newScale;
			
			return false;
		}
		else
		{
			// Text that fits is always set back to the original scale, never grown past it.
			transform.localScale = m_originalScale;
			
			return true;
		}
	}
}
