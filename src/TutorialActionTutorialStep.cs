using System.Collections;

/// <summary>
/// Writes tutorial keys into the player's steps and sends just those keys to the server, which
/// merges them into its copy.
/// </summary>
public class TutorialActionTutorialStep : TutorialAction
{
	private Hashtable m_steps;

	public TutorialActionTutorialStep(string key, object value)
	{
		m_steps = new Hashtable();
		m_steps[key] = value;
	}

	public TutorialActionTutorialStep(Hashtable steps)
	{
		m_steps = steps;
	}

	public override void Execute()
	{
		Hashtable tutorialSteps = PlayerData.GetBaseData().GetTutorialSteps();
		foreach (DictionaryEntry step in m_steps)
		{
			tutorialSteps[step.Key] = step.Value;
		}
		new SetTutorialStepLogic(new Hashtable(m_steps)).Submit(null);
	}
}
