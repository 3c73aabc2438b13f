/*
 * Board edge component. Because it implements IBumber, balls reflect off it.
 */
using UnityEngine;

namespace Assets.Scripts.Board
{
    public class GameBound : MonoBehaviour, IBumber, IBoardElement
    {
        public SpriteRenderer spriteRenderer;
    }
}
