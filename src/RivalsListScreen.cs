using System.Collections.Generic;
using UnityEngine;

// The "RivalsList" screen: the players this one has fought, latest battle first, one row each: the "RivalItem" template
// (RivalListItem) itself, then copies of it, so that the first row is the one a tutorial's arrow finds. The base's data
// brings the rivals; the screen asks for their current levels, flags and shields (GetRivalDataLogic) through the rivals
// cache and shows the list again when they come.
public class RivalsListScreen : MonoBehaviour
{
	private GameObject m_template;
	private List<RivalListItem> m_rows = new List<RivalListItem>();

	private void Awake()
	{
		m_template = GameObjectUtils.FindChildGameObject(transform, "RivalItem");
		m_template.SetActive(false);
	}

	private void OnTransitionToScreenStarted()
	{
		Show();
		PlayerRivalCache.Instance().GetRivalData(delegate(TransactionLogic logic)
		{
			Show();
		});
	}

	private void Show()
	{
		List<BattleData.Rival> rivals = PlayerData.GetBattleData().GetRivals();
		while (m_rows.Count < rivals.Count)
		{
			GameObject row = m_rows.Count == 0 ? m_template : GameObjectUtils.InstanitateUnderParent(m_template.transform.parent, m_template);
			row.name = m_rows.Count.ToString();
			// Active before it is filled, so that the row has looked up its widgets.
			row.SetActive(true);
			m_rows.Add(row.GetComponent<RivalListItem>());
		}
		for (int i = 0; i < m_rows.Count; i++)
		{
			m_rows[i].gameObject.SetActive(i < rivals.Count);
			if (i < rivals.Count)
			{
				m_rows[i].Init(rivals[i]);
			}
		}
		SRUIGrid grid = m_template.transform.parent.GetComponent<SRUIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}
	}

	private void OnBackButton()
	{
		FEScreenManager.Instance().PopScreen();
	}
}
