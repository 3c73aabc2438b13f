using System;
using ZenleRix;
using UnityEngine;

/// <summary>
/// Holds the four walls and the two base lines, and gives inner board measurements taken from their
/// colliders.
/// </summary>
public class GameBounds : MonoBehaviour
{
    public static GameBounds instance;

    public Assets.Scripts.Board.GameBound bottomBound;
    public Assets.Scripts.Board.GameBound uppderBound;
    public Assets.Scripts.Board.GameBound rightBound;
    public Assets.Scripts.Board.GameBound leftBound;

    public GameObject center;

    public LineRenderer bottomLine;
    public LineRenderer upperLine;

    void Awake()
    {
        instance = this;
    }
    
    void Start()
    {
        // Each player's alert switches the danger animation of that player's own base line.
        GameManager.instance.BottomPlayer.onIsAlerted += PlayerIsAlerted;
        GameManager.instance.TopPlayer.onIsAlerted += PlayerIsAlerted;
    }

    private void PlayerIsAlerted(PlayerController playerController, bool b)
    {
        Animator animator = playerController.Type == PlayerType.Bottom ? bottomLine.GetComponent<Animator>() : upperLine.GetComponent<Animator>();
        animator.SetBool("Danger", b);
    }

    void Update()
    {
        // Keyboard toggle of the current player's alert, for testing the danger animation.
        if (Input.GetKeyDown(KeyCode.A))
        {
            GameManager.instance.currentPlayer.IsAlerted = !GameManager.instance.currentPlayer.IsAlerted;
        }
    }

    /// <summary>
    /// Hides the current player's own base wall sprite and shows the opponent's.
    /// </summary>
    public void SetLinesToCurrentPlayer(PlayerType currentPlayerTurn)
    {
        if (currentPlayerTurn == PlayerType.Bottom)
        {
            bottomBound.spriteRenderer.enabled = false;
            uppderBound.spriteRenderer.enabled = true;
        }
        else
        {
            bottomBound.spriteRenderer.enabled = true;
            uppderBound.spriteRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Inner edge of the left wall at the vertical middle between the inner faces of the top and
    /// bottom walls.
    /// </summary>
    public Vector2 centerLeftCorner()
    {
        Vector2 temp = new Vector2(leftBound.transform.position.x + leftBoundSize().size.x / 2, (uppderBound.transform.position.y - upperBoundSize().size.y / 2 + (bottomBound.transform.position.y + bottomBoundSize().size.y / 2)) / 2);
        return temp;
    }

    public Vector2 topLeftCorner()
    {
        // Inner face of the left wall and inner face of the top wall.
        Vector2 temp = new Vector2(leftBound.transform.position.x + leftBoundSize().size.x / 2, (uppderBound.transform.position.y - upperBoundSize().size.y / 2));
        return temp;
    }

    /// <summary>
    /// Distance between the inner faces of the side walls; for example walls at x -5 and 5 with
    /// width 1 give 9.
    /// </summary>
    public float GetWidth()
    {
        var leftSize = leftBoundSize().size.x;
        var rigthSize = rightBoundSize().size.x;

        var width = Mathf.Abs((leftBound.transform.position.x + leftSize / 2) - (rightBound.transform.position.x - rigthSize / 2));
        return width;
    }

    public Bounds leftBoundSize()
    {
        Bounds temp = leftBound.GetComponent<BoxCollider2D>().bounds;
        return temp;
    }

    public Bounds rightBoundSize()
    {
        Bounds temp = rightBound.GetComponent<BoxCollider2D>().bounds;
        return temp;
    }

    public Bounds upperBoundSize()
    {
        Bounds temp = uppderBound.GetComponent<BoxCollider2D>().bounds;
        return temp;
    }

    public Bounds bottomBoundSize()
    {
        Bounds temp = bottomBound.GetComponent<BoxCollider2D>().bounds;
        return temp;
    }

    public void SetBoundsColor(Color _new_color)
    {
        bottomBound.spriteRenderer.color = _new_color;
        uppderBound.spriteRenderer.color = _new_color;
        rightBound.spriteRenderer.color = _new_color;
        leftBound.spriteRenderer.color = _new_color;

        bottomLine.startColor = _new_color;
        bottomLine.endColor = _new_color;
        upperLine.startColor = _new_color;
        upperLine.endColor = _new_color;
        // Recolouring resets visibility to the bottom player's turn.
        SetLinesToCurrentPlayer(PlayerType.Bottom);

    }
}
