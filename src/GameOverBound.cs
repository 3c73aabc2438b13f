/*
 * Trigger line for one player. A brick reaching it spawns an effect and ends the game, any other
 * row object touching it is destroyed, and ball colliders are ignored.
 */
using UnityEngine;
using ZenleRix;

public class GameOverBound : MonoBehaviour
{
    public PlayerType player;
    void OnTriggerEnter2D(Collider2D coll)
    {
        // Checks the parent's tag, so a collider whose parent is tagged "Ball" is ignored; any
        // collider reaching this line needs a parent.
        if (coll.transform.parent.tag == "Ball")
        {
            return;
        }
       
        if (coll.transform.tag == "Brick" )
        {
            GameObject.Instantiate(EffectPool.instance.hitBaseParticle, this.transform.position, Quaternion.identity);
            // The result is Loser when the line belongs to the local player and Winner otherwise.
            GameManager.instance.GameOver(player, GameManager.instance.LocalPlayer.Type == player ? GameResultType.Loser : GameResultType.Winner);
        }
        else
        {
            // Colliders without a RowObject are left alone.
            var rowObj = coll.GetComponent<RowObject>();
            if(rowObj != null)
                rowObj.DestroySelf();
        }
    }
}
