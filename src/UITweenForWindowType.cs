/// <summary>
/// How a window slides in or out; None opens and closes it at once.
/// </summary>
public enum UITweenForWindowType
{
    None,
    SlideBottom,
    SlideLeft,
    SlideRight,
    SlideTop
}
