/*
 * These tests check that SetAnimationTimeOnEnable sets a clip's time when its object comes on. The
 * object is made inactive before the component is added, so the clip name, time and play flag are
 * set before SetActive(true) triggers it. Resetting the player loop at the start and in Dispose
 * keeps objects from carrying over between tests.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// Effects and widgets that set their animation's time as they come on.
public class AnimationTests : IDisposable
{
	public void Dispose()
	{
		PlayerLoop.Reset();
	}

	[Fact]
	public void AnAnimationEnabledAtAConfiguredTimePlaysFromThatTime()
	{
		PlayerLoop.Reset();
		GameObject effect = new GameObject("Effect");
		effect.AddComponent<Animation>().AddClip(new AnimationClip { name = "Pulse", length = 2f }, "Pulse");
		effect.SetActive(false);
		SetAnimationTimeOnEnable setTime = effect.AddComponent<SetAnimationTimeOnEnable>();
		setTime.m_animationName = "Pulse";
		setTime.m_time = 0.75f;
		setTime.m_play = true;
		effect.SetActive(true);
		Assert.Equal(0.75f, effect.animation["Pulse"].time);
		Assert.True(effect.animation.isPlaying);
	}
}
