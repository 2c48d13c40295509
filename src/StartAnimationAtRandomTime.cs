/*
 * On enable, jumps the default clip to a random time so that copies don't animate in step.
 */
using UnityEngine;

public class StartAnimationAtRandomTime : MonoBehaviour
{
	private void OnEnable()
	{
		if (animation.clip != null)
		{
			AnimationState animState = animation[animation.clip.name];
			if (animState != null)
				animState.time = Random.Range(0.0f, animState.length);
		}
	}
}
