/*
 * Click handler that sends its slot number to the current screen as an OnPowerupSlotClick message.
 */
using UnityEngine;

public class AssignPowerupSlotOnClick : MonoBehaviour
{
	public int slot;
	
	void OnClick()
	{
		FEScreenManager.Instance().GetCurrentScreen().SendMessage("OnPowerupSlotClick", slot);
	}
}
