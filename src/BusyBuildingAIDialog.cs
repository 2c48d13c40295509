using UnityEngine;

// The "BusyBuildingAIDialog" screen: up while the map works out the attack paths around a new base
// location, gone once the map reports the paths built.
public class BusyBuildingAIDialog : MonoBehaviour
{
	private const string SCREEN_NAME = "BusyBuildingAIDialog";

	// Call before the map is asked to build its features, so an at-once build is not missed.
	public static void Show()
	{
		BusyBuildingAIDialog dialog = FEScreenManager.Instance().FindScreenComponent<BusyBuildingAIDialog>(SCREEN_NAME);
		if (dialog == null)
		{
			Debug.LogError("BusyBuildingAIDialog: no " + SCREEN_NAME + " screen");
			return;
		}
		// Removed first so that showing it twice still hides it on the first build.
		MapController.Instance().RemoveFeatureGeneratedCallback(MapController.Feature.AI, dialog.OnAIBuilt);
		MapController.Instance().AddFeatureGeneratedCallback(MapController.Feature.AI, dialog.OnAIBuilt);
		if (!FEScreenManager.Instance().IsScreenOnStack(SCREEN_NAME))
		{
			FEScreenManager.Instance().PushScreen(SCREEN_NAME);
		}
	}

	private void OnAIBuilt()
	{
		MapController.Instance().RemoveFeatureGeneratedCallback(MapController.Feature.AI, OnAIBuilt);
		if (FEScreenManager.Instance().IsScreenOnStack(SCREEN_NAME))
		{
			FEScreenManager.Instance().PopScreen(SCREEN_NAME);
		}
	}
}
