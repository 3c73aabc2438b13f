/*
 * At Start, subscribes to the alert event of the player matching its PlayerType and copies each
 * alert flag into its Animator's "Danger" bool. It logs an error when the type is neither Bottom
 * nor Top.
 */
using ZenleRix;
using UnityEngine;

public class DangerZoneAnim : MonoBehaviour
{
    public PlayerType PlayerType;

    // Start is called before the first frame update
    void Start()
    {
        if (PlayerType == PlayerType.Bottom)
        {
           GameManager.instance.BottomPlayer.onIsAlerted += PlayerIsAlerted;
        }
        else if (PlayerType == PlayerType.Top)
        {
            GameManager.instance.TopPlayer.onIsAlerted += PlayerIsAlerted;
        }
        else
        {
            Debug.LogError("player Type not set");
        }
    }

    private void PlayerIsAlerted(PlayerController playerController, bool isAlerted)
    {
        // Ignores events that carry a different player's type.
        if(playerController.Type != PlayerType)
            return;

        Animator animator = GetComponent<Animator>(); 
        animator.SetBool("Danger", isAlerted);
    }


}
