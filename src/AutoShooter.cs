using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Board;
using Assets.Scripts.Board.Ball;
using Assets.Scripts.Managers;
using ZenleRix;
using UnityEngine;

/// <summary>
/// The bot's aim. It follows the first ball's path for a fan of angles over the real board,
/// scores what each path would hit, and picks one of the best angles; the arena's difficulty
/// decides how often it picks the very best, and its error spreads the final aim.
/// </summary>
public class AutoShooter : MonoBehaviour
{
    /// <summary>
    /// Arena BotDifficultyV2 at which the best angle is always chosen.
    /// </summary>
    public const int MaxDifficulty = 10;

    public float angleStep = 2f;
    public int maxHitsPerPath = 30;

    public int defaultDifficulty = 5;
    public float defaultError = 5f;

    private PlayerController _player;

    private PlayerController Player
    {
        get { return _player != null ? _player : (_player = GetComponentInParent<PlayerController>()); }
    }

    /// <summary>
    /// Angle in DragHandler degrees for this side: 0 is straight at the enemy, within the
    /// rotation limit.
    /// </summary>
    public float ComputeShootAngle()
    {
        int difficulty = defaultDifficulty;
        float error = defaultError;
        var arena = GetCurrentArena();
        if (arena != null)
        {
            difficulty = arena.BotDifficultyV2;
            error = arena.BotError;
        }
        difficulty = Mathf.Clamp(difficulty, 0, MaxDifficulty);

        float limit = DragHandler.rotationLimit - 3f;
        var candidates = new List<KeyValuePair<float, float>>();
        for (float angle = -limit; angle <= limit; angle += angleStep)
            candidates.Add(new KeyValuePair<float, float>(angle, ScorePath(angle)));

        // Best first. The difficulty narrows the choice: 10 keeps only the best, 0 any angle.
        candidates = candidates.OrderByDescending(c => c.Value).ToList();
        int choices = Mathf.Max(1, Mathf.RoundToInt(candidates.Count * (1f - difficulty / (float)MaxDifficulty)));
        var chosen = candidates[UnityEngine.Random.Range(0, Mathf.Min(choices, candidates.Count))];

        float result = chosen.Key + UnityEngine.Random.Range(-error, error);
        result = Mathf.Clamp(result, -DragHandler.rotationLimit, DragHandler.rotationLimit);

        Debug.Log("[AutoShooter] " + Player.Type + " aims at " + result.ToString("0.0") + " (best path score " + candidates[0].Value.ToString("0.0") + ")");
        return result;
    }

    /// <summary>
    /// Follows one ball from the shooting point until it wears out, comes back to its own base
    /// or is stopped by a skull. Own bricks count most, more the closer they are to the base;
    /// strengthening enemy bricks and taking bonuses count too.
    /// </summary>
    private float ScorePath(float angle)
    {
        var player = Player;
        var template = player.mainBall != null ? player.mainBall.ball : null;
        float radius = template != null ? template.RadiusForCollisions : 0.1f;
        int life = template != null ? template.Life : 5;

        var direction = (Vector3)DragHandler.AngleToVector(angle, player.Type);
        var physics = new BallPhysics(player.pointer.position, direction, radius);

        float score = 0f;
        int wear = 0;
        var counted = new HashSet<RowObject>();

        try
        {
            for (int i = 0; i < maxHitsPerPath; i++)
            {
                var hit = physics.GetNextHitInfo();
                if (hit.targetCollider == null)
                    break;

                var returnBound = hit.targetCollider.GetComponent<ReturnBound>();
                if (returnBound != null && returnBound == player.returnBound)
                    break;

                var rowObject = hit.targetElement as RowObject;
                if (rowObject != null)
                {
                    if (rowObject is Skull)
                        break;

                    if (counted.Add(rowObject))
                        score += ScoreRowObject(rowObject, player);
                }

                if (hit.targetElement is Brick || hit.targetElement is GameBound)
                {
                    wear++;
                    if (wear >= life)
                        break;
                }
            }
        }
        catch (Exception)
        {
            // A path the physics cannot follow is not worth shooting.
            return float.MinValue;
        }

        return score;
    }

    private static float ScoreRowObject(RowObject rowObject, PlayerController player)
    {
        var brick = rowObject as Brick;
        if (brick != null)
        {
            var row = brick.Parent;
            if (row != null && row.player == player)
                return 2f + 0.5f * row.position;
            return 1f;
        }

        if (rowObject is PlusBonus)
            return 3f;
        if (rowObject is Bomb || rowObject is LineBonus)
            return 2f;
        if (rowObject is Coin)
            return 0.5f;
        return 0f;
    }

    private static Arena GetCurrentArena()
    {
        try
        {
            return ArenaManager.instance != null ? ArenaManager.instance.CurrentArena : null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
