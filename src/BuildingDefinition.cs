using System;

/// <summary>
/// One level of one building, as sent in the building definitions file. Each level is its own
/// definition, linked to the next by m_upgradeID (empty at the top level).
/// </summary>
[Serializable]
public class BuildingDefinition
{
	public string ID = string.Empty;
	public eBuildingType m_type = eBuildingType.NUM;
	public int m_level;
	public string m_upgradeID = string.Empty;
	public ItemCost m_cost = new ItemCost();
	public int m_buildTime;		// minutes
	public int m_baseLevel;		// base level needed to build or upgrade to this level
	public int m_health = 100;
	public string m_constructionPrefab = string.Empty;
	private string m_nameKey = string.Empty;
	private string m_descriptionKey = string.Empty;

	public string GetNiceName()
	{
		return Localization.Get(m_nameKey);
	}

	public string GetBuildingDescription()
	{
		return Localization.Get(m_descriptionKey);
	}

	public virtual eResourceType GetResourceType()
	{
		return eResourceType.NUM;
	}

	// Consumables are used up in battle and removed from the base (see BuildingInventory.DestroyBuilding).
	public bool IsConsumable()
	{
		return m_type == eBuildingType.MINE || m_type == eBuildingType.ANTI_AIR_TOWER;
	}

	// These come in a metal and an oil variant, with limits counted per variant.
	public static bool IsResourceBuildingType(eBuildingType type)
	{
		return type == eBuildingType.FARM || type == eBuildingType.SILO;
	}

	public virtual void Serialise(HashTableReader serialiser)
	{
		serialiser.Serialise("ID", ref ID);
		string type = m_type.ToString();
		serialiser.Serialise("type", ref type);
		m_type = (eBuildingType)Enum.Parse(typeof(eBuildingType), type, true);
		serialiser.Serialise("level", ref m_level);
		serialiser.Serialise("upgradeID", ref m_upgradeID);
		m_cost.Serialise("cost", serialiser);
		serialiser.Serialise("buildTime", ref m_buildTime);
		serialiser.Serialise("baseLevel", ref m_baseLevel);
		serialiser.Serialise("health", ref m_health);
		m_constructionPrefab = m_type.ToString();
		serialiser.Serialise("constructionPrefab", ref m_constructionPrefab);
		m_nameKey = "TEXT_Building_" + m_type;
		serialiser.Serialise("name", ref m_nameKey);
		m_descriptionKey = m_nameKey + "_Description";
		serialiser.Serialise("description", ref m_descriptionKey);
	}
}
