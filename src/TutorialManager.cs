public enum TutorialStepID
{
    ProStageBattle1,
    CompanionStart,
    CompanionUnlocked,
    CompanionAnimationCriteriaView,
    CompanionTrainItemUsed,
    CompanionGiftSent,
    CompanionSkillUp,
    CompanionAnimationUnlocked,
}

/// <summary>
/// The player's place in the tutorial. It only moves forward: asking for an earlier step changes
/// nothing.
/// </summary>
public class TutorialManager
{
    public enum TutorialMode
    {
        Forcibly,
    }

    public static TutorialManager CurrentTutorial = new TutorialManager();

    TutorialStepID step;

    public TutorialStepID CurrentTutorialStep()
    {
        return step;
    }

    public void UpdateTutorialStep(TutorialStepID next)
    {
        if (next > step)
        {
            step = next;
        }
    }
}
