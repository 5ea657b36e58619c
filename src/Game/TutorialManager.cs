using System;

/// <summary>
/// Knows the tutorial the player is in, if any.
/// </summary>
public class TutorialManager
{
    private static TutorialManager instance;

    private object currentState;

    public static TutorialManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TutorialManager();
            }
            return instance;
        }
    }

    public bool IsInState(Type stateType)
    {
        return stateType.IsInstanceOfType(currentState);
    }
}

/// <summary>
/// The tutorial of the first match; locked until the preloader has finished.
/// </summary>
public class FirstGameplayTutorial
{
    public static bool IsLocked = true;
}
