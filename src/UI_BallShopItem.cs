/*
 * Draws one ball entry: its sprite, dimmed to half brightness when locked, and scaled uniformly by
 * the ball's Size.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BallShopItem : UI_ShopItem
{
    public Ball ball;

    public override void UpdateItem()
    {
        image.sprite = ball.BallSprite;
        float brightness = ball.IsLocked ? 0.5f : 1;
        image.color = new Color(brightness, brightness, brightness);
        rect.transform.localScale = new Vector3(ball.Size, ball.Size, ball.Size);
    }
}
