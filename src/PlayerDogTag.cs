using UnityEngine;

/// <summary>
/// A player's name, medals and level on the tag shown next to them.
/// </summary>
public class PlayerDogTag : MonoBehaviour
{
	public void Init(string playerID, int medals, int level)
	{
		// Looked up on each call, since the tag may be set before it has ever been active.
		SetLabel("CODE_Name", playerID);
		SetLabel("CODE_Medals", NGUIUtils.GetNiceNumber(medals));
		SetLabel("CODE_Level", level.ToString());
	}

	private void SetLabel(string childName, string text)
	{
		UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, childName);
		if (label != null)
		{
			label.text = text;
		}
	}
}
