namespace Assets.Scripts.Board
{
    /// <summary>
    /// A board element the ball bounces off (walls, bricks). Other elements let the ball pass
    /// through.
    /// </summary>
    public interface IBumber : IBoardElement
    {
    }
}
