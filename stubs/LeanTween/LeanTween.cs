// Stand-in for the LeanTween tweening library (outside code): the static LeanTween entry points the game calls; tweens advance every frame on a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens advance in Update of one hidden, lasting runner object, by Time.deltaTime. A tween whose target
/// object is destroyed stops without calling back; cancel(gameObject) stops every tween made for it.
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();
    private static LeanTweenRunner _runner;

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Scale, gameObject, default(LTValues), LTValues.Of(to), time));
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.ScaleX, gameObject, default(LTValues), LTValues.Of(to), time));
    }

    /// <summary>Moves the world position.</summary>
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Move, gameObject, default(LTValues), LTValues.Of(to), time));
    }

    /// <summary>Moves the world position to where the transform is (followed while it moves).</summary>
    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.MoveToTransform, gameObject, default(LTValues), LTValues.Of(to.position), time, to));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.MoveLocal, gameObject, default(LTValues), LTValues.Of(to), time));
    }

    /// <summary>A number from from to to, given to the setOnUpdate callback.</summary>
    public static LTDescr value(float from, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Float, null, LTValues.Of(from), LTValues.Of(to), time));
    }

    public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Float, gameObject, LTValues.Of(from), LTValues.Of(to), time)).setOnUpdate(onUpdate);
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Color, gameObject, LTValues.Of(from), LTValues.Of(to), time));
    }

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Vector2, gameObject, LTValues.Of(from), LTValues.Of(to), time));
    }

    /// <summary>Stops every tween made for the object, without their completion callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (var tween in Tweens)
        {
            if (tween.hasTarget && ReferenceEquals(tween.target, gameObject))
            {
                tween.cancelled = true;
            }
        }
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (_runner == null)
        {
            // No runner (first tween, or a reset destroyed the old one with its world): tweens of
            // that world are dropped.
            Tweens.Clear();
            var go = new GameObject("[LeanTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<LeanTweenRunner>();
        }
        Tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// One frame: each tween made before this frame advances (tweens made during it start next frame,
    /// as their callbacks are chained right after creation).
    /// </summary>
    internal static void Tick(float deltaTime)
    {
        var running = Tweens.ToArray();
        foreach (var tween in running)
        {
            bool over;
            try
            {
                over = tween.Advance(deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogError("[LeanTween] tween callback failed: " + e);
                over = true;
            }
            if (over)
            {
                Tweens.Remove(tween);
            }
        }
    }
}

[AddComponentMenu("")]
internal sealed class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Tick(Time.deltaTime);
    }
}
