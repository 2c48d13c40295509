/*
 * Holds attack tuning values with defaults and reads or writes them through a shared serialiser,
 * so one Serialise method both loads and saves each value under a fixed key.
 */
using System;

/// <summary>
/// Data model for global game params
/// </summary>
[Serializable]
public class AttackParams
{
    public int m_hoursPlayerImmuneAfterAttack = 24; // 1 day
    
    public LinearKeyValueGraph m_baseDiffToResourceWinPercentages = new LinearKeyValueGraph();
    public LinearKeyValueGraph m_medalDiffToWinPercentages = new LinearKeyValueGraph();
    public int m_maxMedals = 50;
    public int m_maxOil = 5000;
    public int m_maxMetal = 5000;

    /// <summary>
    /// Each int is passed by ref, so a reader can overwrite the default and a writer stores it; the
    /// two graphs serialise themselves under their own keys.
    /// </summary>
    public void Serialise(HashTableSerialiser serialiser)
    {
        serialiser.Serialise("playerImmuneHours", ref m_hoursPlayerImmuneAfterAttack);

        m_baseDiffToResourceWinPercentages.Serialise("resourceWin", serialiser);
        m_medalDiffToWinPercentages.Serialise("medalWin", serialiser);
		
		serialiser.Serialise("maxOil", ref m_maxOil);
		serialiser.Serialise("maxMetal", ref m_maxMetal);
        serialiser.Serialise("maxMedals", ref m_maxMedals);
    }

    public int GetCostToAttackPlayer(int attackerMedals, int defenderMedals)
    {
        return 0;
    }
}
