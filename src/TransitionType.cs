/// <summary>
/// Names three transition kinds: Click, Color and AnchorPos.
/// </summary>
public enum TransitionType
{
    Click,
    Color,
    AnchorPos
}
