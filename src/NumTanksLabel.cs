/*
 * Polls the player's total tank count every frame and rewrites its label only when the number
 * changes.
 */
using UnityEngine;

public class NumTanksLabel : MonoBehaviour
{
    private UILabel m_label;
    private int m_currentNumber;

    private void Awake()
    {
        this.m_label = base.gameObject.GetComponent<UILabel>();
        // Starts at "0" to match m_currentNumber, so a total of zero needs no write.
        m_label.text = "0";
    }

    private void Update()
    {
        int totalNumOfTanks = PlayerData.GetTankInventory().GetTotalNumOfTanks();
        if (totalNumOfTanks != this.m_currentNumber)
        {
            this.m_label.text = totalNumOfTanks.ToString();
            this.m_currentNumber = totalNumOfTanks;
        }
    }
}
