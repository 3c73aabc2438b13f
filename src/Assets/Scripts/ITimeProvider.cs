namespace Assets.Scripts
{
    /// <summary>
    /// Clock the turn timer reads, in seconds.
    /// </summary>
    public interface ITimeProvider
    {
        float CurrentTime { get; }
    }
}
