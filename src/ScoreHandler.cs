using ZenleRix;
using UnityEngine;

/// <summary>
/// Counts the special points (coins picked up on the board) of the current match and keeps the
/// best count ever reached on this device.
/// </summary>
public class ScoreHandler : Singleton<ScoreHandler>
{
    private const string HighScoreKey = "HighScore";

    public int specialPoints;
    public int highScore;

    protected override void Awake()
    {
        base.Awake();
        highScore = PlayerPrefs.GetInt(HighScoreKey);
    }

    /// <summary>
    /// Called at the start of every match; the best score is kept.
    /// </summary>
    public void reset()
    {
        specialPoints = 0;
    }

    public void increaseSpecialPoints(int points)
    {
        specialPoints += points;

        if (specialPoints > highScore)
        {
            highScore = specialPoints;
            PlayerPrefs.SetInt(HighScoreKey, highScore);
        }
    }
}
