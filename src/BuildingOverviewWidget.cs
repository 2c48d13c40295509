using UnityEngine;

// One entry of the base screen's building list: the building's icon, name, level and road, with marks
// for an upgrade being available (its animation plays) and for the building being busy.
public class BuildingOverviewWidget : MonoBehaviour
{
	public string m_upgradeAnimation = string.Empty;

	private UISprite m_icon;
	private UILabel m_nameLabel;
	private UILabel m_levelLabel;
	private UILabel m_roadLabel;
	private GameObject m_upgradeAvailable;
	private GameObject m_busy;

	private void Awake()
	{
		m_icon = GameObjectUtils.GetChildComponent<UISprite>(transform, "Icon");
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LevelLabel");
		m_roadLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "RoadLabel");
		m_upgradeAvailable = GameObjectUtils.FindChildGameObject(transform, "UpgradeAvailable");
		m_busy = GameObjectUtils.FindChildGameObject(transform, "Busy");
	}

	// The instance is null for a building still under construction.
	public void ConfigureButton(BuildingInstance building, BuildingDefinition definition, bool animate, string roadName, bool isBusy)
	{
		TankSpriteUtils.SetSpriteForBuilding(m_icon, definition);
		SetText(m_nameLabel, definition.GetNiceName());
		SetText(m_levelLabel, Localization.Get("TEXT_Level_Number", definition.m_level + 1));
		SetText(m_roadLabel, string.IsNullOrEmpty(roadName) ? Localization.Get("TEXT_Public_Footpath") : roadName);
		if (m_busy != null)
		{
			m_busy.SetActive(isBusy || building == null);
		}
		if (m_upgradeAvailable != null)
		{
			m_upgradeAvailable.SetActive(animate);
			Animation anim = m_upgradeAvailable.GetComponent<Animation>();
			if (animate && anim != null && !string.IsNullOrEmpty(m_upgradeAnimation))
			{
				anim.Play(m_upgradeAnimation);
			}
		}
	}

	private static void SetText(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
