using Assets.Scripts.Board;

namespace Assets.Scripts
{
    /// <summary>
    /// A board element that reacts when a ball reaches it.
    /// </summary>
    public interface IHitable : IBoardElement
    {
        void OnHitByBall(global::Ball ball);
    }
}
