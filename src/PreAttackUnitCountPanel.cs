/*
 * Shows per-type tank counts in labels found by naming convention, counted from an inventory, a
 * list of tank definitions, or the defending tanks of garrisons.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreAttackUnitCountPanel : MonoBehaviour
{
	List<UILabel> m_labels = new List<UILabel>();
	
	// Use this for initialization
	void Awake()
	{
	  // Labels are collected in enum order and missing ones are skipped. The SetTanks methods
	  // assume index i holds type i's label, which only holds while every earlier type's label
	  // exists.
	  foreach(TankDefinition.TankType tnkType in System.Enum.GetValues(typeof(TankDefinition.TankType)))
		{
			GameObject label = GameObjectUtils.FindChildGameObject(transform, tnkType.ToString() + "Label");
			if (label != null)
			{
				m_labels.Add(label.GetComponent<UILabel>());
			}
		}
	}
	
	public void Clear()
	{
		foreach (UILabel label in m_labels)
		{
			label.text = string.Empty;
		}
	}

	public void SetTanks(TankInventory tanks)
	{
		// Only the first four tank types are written.
		for (int i = 0; (i < 4) && (i < m_labels.Count); ++i)
		{
			m_labels[i].text = tanks.GetNumOfType((TankDefinition.TankType)i).ToString();
		}
	}

	public void SetTanks(List<TankDefinition> tanks)
	{
			// The tank type value is used directly as an index, so a type with value 4 or more
			// throws IndexOutOfRangeException.
			int[] tnkTypesCount = new int[4];
			for(int idx = 0; idx < tnkTypesCount.Length ; ++idx)
			{
					tnkTypesCount[idx] = 0;
			}
			foreach(TankDefinition definition in tanks)
			{
					tnkTypesCount[(int)definition.m_type] ++;
			}
			for(int i = 0; i < 4 && i < m_labels.Count; ++i)
			{
					m_labels[i].text = tnkTypesCount[i].ToString();
			}
	}
	
	public void SetTanks(List<GarrisonInstance> garrisons)
	{
			int[] tnkTypesCount = new int[4];
			for(int idx = 0; idx < tnkTypesCount.Length ; ++idx)
			{
					tnkTypesCount[idx] = 0;
			}
			
			foreach(GarrisonInstance instance in garrisons)
			{
					// Defending tanks from all garrisons are added together into one set of
					// counts.
					foreach(TankDefinition t in instance.GetDefendingTanks())
					{
							tnkTypesCount[(int)t.m_type] ++;
					}
			}
			
			for(int i = 0; i < 4 && i < m_labels.Count; ++i)
			{
					m_labels[i].text = tnkTypesCount[i].ToString();
			}
	}
}
