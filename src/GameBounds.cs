/*
 * Singleton holding the four board edges and the two player lines. It works out the playable area
 * from the edges' BoxCollider2D bounds: each inner face is the edge's position moved inward by
 * half the collider's world size. Each player's alert is forwarded to the Danger animator of that
 * player's line, and pressing A flips the current player's alert. SetLinesToCurrentPlayer hides
 * the sprite of the edge on the current player's side.
 */
using System;
using ZenleRix;
using UnityEngine;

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
        GameManager.instance.BottomPlayer.onIsAlerted += PlayerIsAlerted;
        GameManager.instance.TopPlayer.onIsAlerted += PlayerIsAlerted;
    }

    private void PlayerIsAlerted(PlayerController playerController, bool isAlerted)
    {
        // Bottom uses bottomLine; every other type uses upperLine.
        Animator animator = playerController.Type == PlayerType.Bottom ? bottomLine.GetComponent<Animator>() : upperLine.GetComponent<Animator>();
        animator.SetBool("Danger", isAlerted);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            GameManager.instance.currentPlayer.IsAlerted = !GameManager.instance.currentPlayer.IsAlerted;
        }
    }

    public void SetLinesToCurrentPlayer(PlayerType currentPlayerTurn)
    {
        // A Bottom turn hides the bottom edge's sprite and shows the top one; any other type does
        // the reverse.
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

    public Vector2 centerLeftCorner()
    {
        // x is the inner face of the left edge; y is halfway between the inner faces of the top
        // and bottom edges. Example: top edge at y 10 and bottom edge at y -10, each 1 high, give
        // (9.5 + -9.5) / 2 = 0.
        return new Vector2(leftBound.transform.position.x + leftBoundSize().size.x / 2, (uppderBound.transform.position.y - upperBoundSize().size.y / 2 + (bottomBound.transform.position.y + bottomBoundSize().size.y / 2)) / 2);
    }

    public Vector2 topLeftCorner()
    {
        // Same x as centerLeftCorner; y is the inner face of the top edge.
        return new Vector2(leftBound.transform.position.x + leftBoundSize().size.x / 2, (uppderBound.transform.position.y - upperBoundSize().size.y / 2));
    }

    public float GetWidth()
    {
        var leftSize = leftBoundSize().size.x;
        var rightSize = rightBoundSize().size.x;

        // Distance between the inner faces. Left edge at x -5 and right edge at x 5, each 1 wide,
        // give |-4.5 - 4.5| = 9.
        var width = Mathf.Abs((leftBound.transform.position.x + leftSize / 2) - (rightBound.transform.position.x - rightSize / 2));
        return width;
    }

    /// <summary>
    /// World-space bounds of the edge's BoxCollider2D; the helpers above use only the size.
    /// </summary>
    public Bounds leftBoundSize()
    {
        return leftBound.GetComponent<BoxCollider2D>().bounds;
    }

    public Bounds rightBoundSize()
    {
        return rightBound.GetComponent<BoxCollider2D>().bounds;
    }

    public Bounds upperBoundSize()
    {
        return uppderBound.GetComponent<BoxCollider2D>().bounds;
    }

    public Bounds bottomBoundSize()
    {
        return bottomBound.GetComponent<BoxCollider2D>().bounds;
    }

    public void SetBoundsColor(Color newColor)
    {
        bottomBound.spriteRenderer.color = newColor;
        uppderBound.spriteRenderer.color = newColor;
        rightBound.spriteRenderer.color = newColor;
        leftBound.spriteRenderer.color = newColor;

        bottomLine.startColor = newColor;
        bottomLine.endColor = newColor;
        upperLine.startColor = newColor;
        upperLine.endColor = newColor;
        // After recolouring, resets the layout to the Bottom player's, so the top edge shows and
        // the bottom one is hidden.
        SetLinesToCurrentPlayer(PlayerType.Bottom);

    }
}
