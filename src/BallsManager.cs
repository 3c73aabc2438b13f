/*
 * Singleton registry of the Ball components under this object. In Start it collects them and, if
 * no currentBall is preassigned, picks the first one flagged IsUnlockedByDefault.
 */
using System.Collections.Generic;
using ZenleRix;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine;

public class BallsManager : MonoBehaviour
{
    public static BallsManager instance;

    private void Awake()
    {
        instance = this;
    }

    public Ball currentBall;

    public List<Ball> ballsList;

    private void Start()
    {
        ballsList = new List<Ball> (GetComponentsInChildren<Ball>());

        if (currentBall == null)
        {
            foreach (Ball ball in ballsList)
            {
                if (ball.IsUnlockedByDefault)
                {
                    currentBall = ball;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Matches the GameObject name exactly and returns null when no ball has that name.
    /// </summary>
    public Ball GetBallByName(string ballName)
    {
        return ballsList.FirstOrDefault(s => s.name == ballName);
    }
}
