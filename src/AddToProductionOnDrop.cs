/*
 * Drop target that, while enabled, takes the tank definition from a dropped object's
 * BuyTankOnClick and queues it on the current screen's TankFactoryScreen. Any other drop is
 * ignored.
 */
using UnityEngine;

public class AddToProductionOnDrop : MonoBehaviour
 {	
    private void OnDrop(GameObject go)
	{
		if (!enabled)
		{	
			return;
		}

		BuyTankOnClick tankBuyOnClick = go.GetComponent<BuyTankOnClick>();
		if (tankBuyOnClick == null)
		{
			return;
		}
		
		TankDefinition tankDef = tankBuyOnClick.GetTankDefinition();
		
		TankFactoryScreen parent = (FEScreenManager.Instance().GetCurrentScreen().GetComponent<TankFactoryScreen>());
		parent.AddTankToQueue(tankDef);
	}
}
