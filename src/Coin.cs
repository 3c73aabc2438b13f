/*
 * Collectible that, on any ball hit, adds one special point, spawns the "+1" effect at its
 * position and destroys itself.
 */
using Assets.Scripts;
using Assets.Scripts.GameModels;
using Assets.Scripts.Board;
using ZenleRix;
using UnityEngine;

public class Coin : RowObject, IDestroyable
{
    public override ObjectType objectType => ObjectType.Coin;

    public override void OnHitByBall(Ball ball)
    {
        base.OnHitByBall(ball);

        ScoreHandler.instance.increaseSpecialPoints(1);
        InstantiatePlusOneText();
        DestroySelf();
    }

    private void InstantiatePlusOneText()
    {
        GameObject.Instantiate(EffectPool.instance.CoinPlus1, this.transform.position, Quaternion.identity);
    }
}
