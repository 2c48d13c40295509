using UnityEngine;

// An entry of the upgrade screen's list of units an upgrade unlocks: the unit's icon, name and level.
public class UnitUnlockedWithUpgrade : MonoBehaviour
{
	private UISprite m_icon;
	private UILabel m_nameLabel;
	private UILabel m_levelLabel;

	private void Awake()
	{
		m_icon = GameObjectUtils.GetChildComponent<UISprite>(transform, "Icon");
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LevelLabel");
	}

	public void Set(TankDefinition tank)
	{
		gameObject.SetActive(true);
		TankSpriteUtils.SetSpriteForTank(m_icon, tank);
		if (m_nameLabel != null)
		{
			m_nameLabel.text = tank.m_niceName;
		}
		if (m_levelLabel != null)
		{
			// Levels are stored from zero and shown from one.
			m_levelLabel.text = Localization.Get("TEXT_Level_Number", tank.m_level + 1);
		}
	}
}
