// Stand-in for the LeanTween tweening library (outside code): LTDescr, one running tween and its chained settings.
using System;
using UnityEngine;

/// <summary>
/// One tween: from a start value to an end value over a time, eased, after an optional delay; each frame
/// it applies the value (to the target's transform or through the update callback), and at the end it
/// runs the completion callback. The start of move/scale tweens is read from the target when the delay
/// is over.
/// </summary>
public class LTDescr
{
    internal enum Kind
    {
        Float,
        Color,
        Vector2,
        Scale,
        ScaleX,
        Move,
        MoveToTransform,
        MoveLocal
    }

    internal enum Loop
    {
        None,
        Clamp,
        PingPong
    }

    internal readonly Kind kind;
    internal readonly GameObject target;
    internal readonly bool hasTarget;
    internal bool cancelled;

    private readonly float _time;
    private float _delay;
    private float _elapsed;
    private bool _started;
    private Func<float, float> _ease = LinearEase;
    private AnimationCurve _curve;
    private Loop _loop;
    private int _loopsLeft;
    private bool _backwards;

    private LTValues _from;
    private LTValues _to;
    private readonly Transform _toTransform;

    private Action _onComplete;
    private Action<float> _onUpdateFloat;
    private Action<Color> _onUpdateColor;
    private Action<Vector2> _onUpdateVector2;

    internal LTDescr(Kind kind, GameObject target, LTValues from, LTValues to, float time, Transform toTransform = null)
    {
        this.kind = kind;
        this.target = target;
        hasTarget = !ReferenceEquals(target, null);
        _from = from;
        _to = to;
        _time = Mathf.Max(0f, time);
        _toTransform = toTransform;
    }

    public LTDescr setDelay(float delay)
    {
        _delay = Mathf.Max(0f, delay);
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        _onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        _onUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setOnUpdateVector2(Action<Vector2> onUpdate)
    {
        _onUpdateVector2 = onUpdate;
        return this;
    }

    /// <summary>The curve maps time (0..1) to progress; a missing curve means linear.</summary>
    public LTDescr setEase(AnimationCurve curve)
    {
        _curve = curve;
        _ease = null;
        return this;
    }

    public LTDescr setEaseInQuad() { return SetEase(t => t * t); }
    public LTDescr setEaseInCubic() { return SetEase(t => t * t * t); }
    public LTDescr setEaseOutCubic() { return SetEase(t => 1f - Cube(1f - t)); }
    public LTDescr setEaseInOutCubic() { return SetEase(t => t < 0.5f ? 4f * t * t * t : 1f - Cube(2f - 2f * t) / 2f); }
    public LTDescr setEaseInQuart() { return SetEase(t => t * t * t * t); }

    /// <summary>Overshoots the end a little, then settles on it.</summary>
    public LTDescr setEaseOutBack()
    {
        return SetEase(t =>
        {
            float u = t - 1f;
            return 1f + u * u * ((Overshoot + 1f) * u + Overshoot);
        });
    }

    /// <summary>Pulls back a little before going to the end.</summary>
    public LTDescr setEaseInBack()
    {
        return SetEase(t => t * t * ((Overshoot + 1f) * t - Overshoot));
    }

    /// <summary>
    /// Goes to the end and back; loops is the number of there-and-back trips, 0 or less for ever.
    /// </summary>
    public LTDescr setLoopPingPong(int loops = -1)
    {
        _loop = Loop.PingPong;
        _loopsLeft = loops > 0 ? loops * 2 : -1;
        return this;
    }

    /// <summary>
    /// Starts again from the start each time the end is reached; loops is the number of runs, 0 or less
    /// for ever.
    /// </summary>
    public LTDescr setLoopClamp(int loops = -1)
    {
        _loop = Loop.Clamp;
        _loopsLeft = loops > 0 ? loops : -1;
        return this;
    }

    private const float Overshoot = 1.70158f;

    private static float LinearEase(float t)
    {
        return t;
    }

    private static float Cube(float x)
    {
        return x * x * x;
    }

    private LTDescr SetEase(Func<float, float> ease)
    {
        _ease = ease;
        _curve = null;
        return this;
    }

    /// <summary>
    /// Advances by dt seconds; answers true when the tween is over (finished, cancelled or its target
    /// destroyed).
    /// </summary>
    internal bool Advance(float dt)
    {
        if (cancelled)
        {
            return true;
        }
        if (hasTarget && target == null)
        {
            return true;
        }
        if (_delay > 0f)
        {
            _delay -= dt;
            if (_delay > 0f)
            {
                return false;
            }
            dt = -_delay;
            _delay = 0f;
        }
        if (!_started)
        {
            _started = true;
            ReadStart();
        }

        _elapsed += dt;
        bool runEnded = _time <= 0f || _elapsed >= _time;
        float t = runEnded ? 1f : _elapsed / _time;
        Apply(_backwards ? 1f - t : t);
        if (cancelled || !runEnded)
        {
            return cancelled;
        }

        if (_loop != Loop.None && (_loopsLeft < 0 || --_loopsLeft > 0) && _time > 0f)
        {
            _elapsed = 0f;
            if (_loop == Loop.PingPong)
            {
                _backwards = !_backwards;
            }
            return false;
        }
        if (_onComplete != null)
        {
            _onComplete();
        }
        return true;
    }

    private void ReadStart()
    {
        if (!hasTarget)
        {
            return;
        }
        var transform = target.transform;
        switch (kind)
        {
            case Kind.Scale:
            case Kind.ScaleX:
                _from = LTValues.Of(transform.localScale);
                break;
            case Kind.Move:
            case Kind.MoveToTransform:
                _from = LTValues.Of(transform.position);
                break;
            case Kind.MoveLocal:
                _from = LTValues.Of(transform.localPosition);
                break;
        }
    }

    private void Apply(float t)
    {
        float p = _curve != null ? _curve.Evaluate(t) : _ease != null ? _ease(t) : t;
        var to = _to;
        if (kind == Kind.MoveToTransform && _toTransform != null)
        {
            // Follows the target transform if it moves meanwhile.
            to = LTValues.Of(_toTransform.position);
        }
        var value = LTValues.Lerp(_from, to, p);
        var transform = hasTarget ? target.transform : null;
        switch (kind)
        {
            case Kind.Scale:
                transform.localScale = value.Vector3;
                break;
            case Kind.ScaleX:
                var scale = transform.localScale;
                scale.x = value.x;
                transform.localScale = scale;
                break;
            case Kind.Move:
            case Kind.MoveToTransform:
                transform.position = value.Vector3;
                break;
            case Kind.MoveLocal:
                transform.localPosition = value.Vector3;
                break;
        }
        if (_onUpdateFloat != null)
        {
            _onUpdateFloat(value.x);
        }
        if (_onUpdateColor != null)
        {
            _onUpdateColor(new Color(value.x, value.y, value.z, value.w));
        }
        if (_onUpdateVector2 != null)
        {
            _onUpdateVector2(new Vector2(value.x, value.y));
        }
    }
}

/// <summary>Up to four numbers a tween moves between (a float, a vector or a colour).</summary>
internal struct LTValues
{
    public float x, y, z, w;

    public LTValues(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static LTValues Of(float value) { return new LTValues(value, 0f, 0f, 0f); }
    public static LTValues Of(Vector2 value) { return new LTValues(value.x, value.y, 0f, 0f); }
    public static LTValues Of(Vector3 value) { return new LTValues(value.x, value.y, value.z, 0f); }
    public static LTValues Of(Color value) { return new LTValues(value.r, value.g, value.b, value.a); }

    public Vector3 Vector3
    {
        get { return new Vector3(x, y, z); }
    }

    /// <summary>Not clamped: eased progress may overshoot (back easing, curves).</summary>
    public static LTValues Lerp(LTValues a, LTValues b, float t)
    {
        return new LTValues(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
    }
}
