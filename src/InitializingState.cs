/*
 * Loading state whose stopwatch starts when the component wakes and is logged as a
 * "Loading"/"Game" timing on exit. Enter shows the loading screen; in offline mode it either
 * reports an unsupported version or leaves offline mode and restarts login.
 */
using Core.InitData;
using System.Diagnostics;
using Assets.Scripts.Managers;
using ZenleRix;

public class InitializingState : GameState
{
    private Stopwatch loadingStopwatch;

    protected override void Awake()
    {
        base.Awake();

        loadingStopwatch = Stopwatch.StartNew();
    }

    public override void Enter()
    {
        base.Enter();

        UIScreenManager.GetInstance.GoTo(UIScreenId.Loading);

        if (OfflineManager.OfflineMode)
        {
            if (OfflineManager.IsOutdated)
                InitDataManager.GetInstance.ShowVersionNotSupported();
            else
            {
                OfflineManager.OfflineMode = false;
                LoginManager.GetInstance.StartLogInProcedure();
            }
        }
    }

    public override void Exit()
    {
        base.Exit();
        loadingStopwatch.Stop();

        AnalyticsManager.LogTiming("Loading", "Game", loadingStopwatch.ElapsedMilliseconds);
    }
}
