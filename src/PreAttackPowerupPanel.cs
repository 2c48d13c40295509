/*
 * Shows icons for the battle-relevant powerups in a list, using sprites found on children named
 * Powerup1, Powerup2 and so on.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreAttackPowerupPanel : MonoBehaviour
{
	private List<UISprite> m_icons = new List<UISprite>();
	
	// Use this for initialization
	void Awake()
	{
		int index = 1;
		// Collection stops at the first missing number. With Powerup1, Powerup2 and Powerup4, only
		// two icons are collected.
		while (true)
		{
			GameObject iconContainer = GameObjectUtils.FindChildGameObject(transform, "Powerup" + index);
			if (iconContainer != null)
			{
				m_icons.Add(iconContainer.GetComponent<UISprite>());
			}
			else
			{
				break;
			}
			++index;
		}
	}
	
	public void Clear()
	{
		foreach (UISprite sprite in m_icons)
		{
			sprite.gameObject.SetActive(false);
		}
	}

	public void SetPowerupIcons(List<PowerupData.Powerup> powerups)
	{
		int usedIconCount = 0;
		if (powerups != null)
		{
			// Powerups that don't apply to battles are skipped without using a slot, and any
			// beyond the icon count are not shown.
			for (int i = 0; (i < powerups.Count) && (usedIconCount < m_icons.Count); ++i)
			{
				if (PowerupData.DoesPowerupApplyToBattles(powerups[i].m_powerupType))
				{
					m_icons[usedIconCount].gameObject.SetActive(true);
					TankSpriteUtils.SetSpriteForPowerup(m_icons[usedIconCount], powerups[i].m_powerupType);
					++usedIconCount;
				}
			}
		}

		// Unused slots are hidden, so a null or empty list hides every icon.
		for (; usedIconCount < m_icons.Count; ++usedIconCount)
		{
			m_icons[usedIconCount].gameObject.SetActive(false);
		}
	}
}
