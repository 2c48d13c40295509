using System.Collections.Generic;
using UnityEngine;

// Values set by key, shown by UpdateWidgets on the widgets bound to those keys: a PlayerFlag takes the
// value as a country code, a UILabelNumberTicker counts from the m_fromKey value (when set) to it, and a
// UILabel shows it as text.
public class UIDataDictionary : MonoBehaviour
{
	[System.Serializable]
	public class Binding
	{
		public string m_key = string.Empty;
		public string m_fromKey = string.Empty;
		public GameObject m_widget;
	}

	public Binding[] m_bindings = new Binding[0];

	private Dictionary<string, object> m_values = new Dictionary<string, object>();

	public void Set(string key, object value)
	{
		m_values[key] = value;
	}

	public void UpdateWidgets()
	{
		foreach (Binding binding in m_bindings)
		{
			object value;
			if (binding.m_widget == null || string.IsNullOrEmpty(binding.m_key) || !m_values.TryGetValue(binding.m_key, out value))
			{
				continue;
			}
			PlayerFlag flag = binding.m_widget.GetComponent<PlayerFlag>();
			UILabelNumberTicker ticker = binding.m_widget.GetComponent<UILabelNumberTicker>();
			UILabel label = binding.m_widget.GetComponent<UILabel>();
			object from;
			if (flag != null)
			{
				flag.Init(value.ToString());
			}
			else if (ticker != null && value is int && !string.IsNullOrEmpty(binding.m_fromKey) && m_values.TryGetValue(binding.m_fromKey, out from) && from is int)
			{
				ticker.Go((int)from, (int)value);
			}
			else if (ticker != null && value is int)
			{
				ticker.Set((int)value);
			}
			else if (ticker != null)
			{
				ticker.Set(value.ToString());
			}
			else if (label != null)
			{
				label.text = value.ToString();
			}
		}
	}
}
