/*
 * Names one clip and the reference IDs that select it, and at Start registers itself with an
 * AnimationRefContainer found through GameObjectUtils.GetParentComponent.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReferencedAnimation : MonoBehaviour
{
	public List<string> m_referenceIDs;
	public string m_animationName = string.Empty;

	void Start()
	{
		AnimationRefContainer container = GameObjectUtils.GetParentComponent<AnimationRefContainer>( gameObject );
		if( container )
		{
			container.Add( this );
		}
	}

	void OnDestroy()
	{
	}
}
