using UnityEngine;




public class PopScreenOnBackButton : MonoBehaviour
{
	private void OnBackButton()
	{
		// reject popping if we are currently invisible
		if(transform.lossyScale != Vector3.zero)
		{
			FEScreenManager.Instance().PopScreen();
		}
	}
}
