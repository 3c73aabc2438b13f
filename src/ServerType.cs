/// <summary>
/// Which backend environment a build talks to.
/// </summary>
public enum ServerType
{
    DEV,
    STABLE,
    PRODUCTION
}
