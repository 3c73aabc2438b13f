/// <summary>
/// Development stage of a build.
/// </summary>
public enum Stage
{
    DEV,
    STABLE,
    PRODUCTION
}
