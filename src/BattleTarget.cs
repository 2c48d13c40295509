using UnityEngine;

/// <summary>
/// Script component attached to everything that can be destroyed on the battlefield (tanks/mines/buildings).
/// </summary>
public class BattleTarget : TrackedActiveObject<BattleTarget>
{
	/// <summary>
	/// Base, buildings, mines and the other static types are not units.
	/// </summary>
	public static bool IsUnitType(Type type)
	{
		return type == Type.Tank ||
			   type == Type.Scout ||
			   type == Type.Artillery;
	}

	public Transform m_transform;
	public Type m_type;
	public eArmorType m_armourType = eArmorType.Building;
	public string m_niceName = string.Empty;

	private void Awake()
	{
		m_transform = base.transform;
	}

	private void OnSetTankDefinition( TankDefinition tankDef )
	{
		m_niceName = tankDef.m_niceName;
		// Any other tank type leaves the existing m_type and armour type unchanged.
		switch (tankDef.m_type)
		{
			case TankDefinition.TankType.Tank:
				m_type = Type.Tank;
				m_armourType = eArmorType.Tank;
				break;

			case TankDefinition.TankType.Artillery:
				m_type = Type.Artillery;
				m_armourType = eArmorType.Artillery;
				break;

			case TankDefinition.TankType.Scout:
				m_type = Type.Scout;
				m_armourType = eArmorType.Scout;
				break;
		}
	}

	private void OnDestroyInBattle()
	{
		//stop this from being used in find code
		this.enabled = false;
	}

	// The type of object this is
	public enum Type
	{
		Tank,
		Artillery,
		Scout,
		Base,
		Resource,
		Garrison,
		Building,
		Defence,
		Mine,
		Blockade,
		Turret,
		Construction,
		None,
		Wall,
	};

	// The type of armour this object has
	public enum eArmorType
	{
		Tank,
		Artillery,
		Scout,
		Building,
		Heavy,
	}
}
