namespace Assets.Scripts.Board
{
    /// <summary>
    /// Marks anything on the board a ball can reach. BallPhysics looks it up on the collider's own
    /// GameObject.
    /// </summary>
    public interface IBoardElement
    {
    }
}
