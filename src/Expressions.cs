/// <summary>
/// The speaker's face on a dialog screen; each value indexes DialogScreensManager's
/// expressionScreens.
/// </summary>
public enum Expressions
{
    Neutral,
    Happy,
    Sad,
    Angry
}
