/*
 * Shows a building that an upgrade unlocks. Set activates the panel, sets the building icon and
 * picks one of three markers from the definition's level and the newBuildingType flag. Level 0
 * means a new building: FirstSlot shows if its type is also new, otherwise NewSlot. Any higher
 * level shows NewLevel with a one-based label, so level 2 reads as level 3.
 */
using UnityEngine;

public class BuildingUnlockedWithUpgrade : MonoBehaviour 
{
	private UISprite m_icon;
	private GameObject m_levelGameObject;
	private GameObject m_slotGameObject;
	private GameObject m_newBuildingGameObject;
	private UILabel m_levelLabel;

	void Awake()
	{
		m_icon = GameObjectUtils.GetChildComponent<UISprite>(this.transform, "Icon");
		m_levelGameObject = GameObjectUtils.FindChildGameObject(this.transform, "NewLevel");
		m_slotGameObject = GameObjectUtils.FindChildGameObject(this.transform, "NewSlot");
		m_newBuildingGameObject = GameObjectUtils.FindChildGameObject(this.transform, "FirstSlot");
		m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "LevelLabel");
	}

	public void Set(BuildingDefinition buildingDef, bool newBuildingType)
	{
		this.gameObject.SetActive(true);
		bool newBuilding = buildingDef.m_level == 0;
		TankSpriteUtils.SetSpriteForBuilding(m_icon, buildingDef);
		m_levelGameObject.SetActive(newBuilding == false);
		m_slotGameObject.SetActive(newBuilding && (newBuildingType == false));
		m_newBuildingGameObject.SetActive(newBuilding && newBuildingType);
		if (newBuilding == false)
		{
			m_levelLabel.text = Localization.Get("TEXT_Level_Number", (buildingDef.m_level + 1));
		}
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
}
