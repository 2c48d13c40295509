// Stand-in for NGUI's UILocalize: sets its label's text to the localized text of its key (by default the
// label's text as first set) when started, re-enabled or asked to.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted;

	void Start()
	{
		mStarted = true;
		Localize();
	}

	void OnEnable()
	{
		if (mStarted)
			Localize();
	}

	public void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null)
			return;
		if (string.IsNullOrEmpty(key))
			key = label.text;
		if (!string.IsNullOrEmpty(key))
			label.text = Localization.Get(key);
	}
}
