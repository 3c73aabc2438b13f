using UnityEngine;

/// <summary>
/// Measures the frame rate once a second. While it stays above MinFps, GamesRunsOK is true and the
/// optional effects (particles, destroy sounds, colour flashes) are shown. Without an FPSCounter
/// in the scene the game counts as running fine.
/// </summary>
public class FPSCounter : MonoBehaviour
{
    public const float MinFps = 25f;

    public static bool GamesRunsOK = true;

    public float CurrentFps { get; private set; }

    private float _time;
    private int _frames;

    void Update()
    {
        _time += Time.deltaTime;
        _frames++;

        if (_time >= 1f)
        {
            CurrentFps = _frames / _time;
            GamesRunsOK = CurrentFps >= MinFps;
            _time = 0f;
            _frames = 0;
        }
    }

    void OnDestroy()
    {
        GamesRunsOK = true;
    }
}
