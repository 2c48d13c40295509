using UnityEngine;

// A unit button of the tank factory screen for one unit type, at the level the player has: its
// icon, name and price. Clicking it adds one to the factory's order; it can also be dragged onto
// the order (AddToProductionOnDrop).
public class BuyTankOnClick : MonoBehaviour
{
	public TankDefinition.TankType m_tankType;

	// Sent to the whole screen as it opens; levels may have changed since it was last shown.
	private void OnTransitionToScreenStarted()
	{
		TankDefinition tank = GetTankDefinition();
		UISprite icon = GameObjectUtils.GetChildComponent<UISprite>(transform, "TankIcon");
		if (icon != null)
		{
			TankSpriteUtils.SetSpriteForTank(icon, tank);
		}
		SetLabel("NameLabel", tank.m_niceName);
		SetLabel("OilLabel", NGUIUtils.GetNiceNumber(tank.cost.m_oil));
		SetLabel("MetalLabel", NGUIUtils.GetNiceNumber(tank.cost.m_metal));
	}

	public TankDefinition GetTankDefinition()
	{
		return PlayerData.GetTankInventory().m_definitions[(int)m_tankType];
	}

	private void OnClick()
	{
		TankFactoryScreen screen = GameObjectUtils.FindComponentInParents<TankFactoryScreen>(transform);
		if (screen != null)
		{
			screen.AddTankToQueue(GetTankDefinition());
		}
	}

	private void SetLabel(string labelName, string text)
	{
		UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, labelName);
		if (label != null)
		{
			label.text = text;
		}
	}
}
