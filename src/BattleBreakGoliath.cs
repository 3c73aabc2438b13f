/*
 * Reports the game's analytics events through the GoliathManager base class. Start subscribes to
 * user-profile initialization and game end. A session can open only after the user is initialized:
 * opening one sets the user and session ids, starts a stopwatch and posts the init event, preceded
 * by a client-init event that is sent at most once. sessionGuard records whether a session is
 * open, so pause and quit end a session only while one is open, and resume starts one only while
 * none is. Match, invite and challenge events go through the overridden PostEvent, which stamps
 * each event with a timestamp.
 */
using System;
using Assets.Scripts.GameModels;
using CI.HttpClient;
using Assets.Scripts.User;
using UnityEngine;
using ZenleRix;
using Core.InitData;
using Mit_Goliath_Native;
using System.Collections.Generic;
using Assets.Scripts.Managers;
using Assets.Scripts.Social;
using Mit_ServicesUtils;
using Assets.Scripts;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Game Goliath the Battle Break Analytics event/action manager, which wraps the Mit_Goliath_Native plugin
/// And goliath class as an simple to use interface made specifically for the game
/// </summary>
public class  BattleBreakGoliath : GoliathManager
{
    const bool LOGS_ARE_ENABLED = false;
    /// <summary>
    /// ChallengeEvent sends these values as their names, through ToString.
    /// </summary>
    public enum ChallengeAction { sent, accepted, confirmed }


    /// <summary>
    /// Awake sets this and OnDestroy clears it, so Instance returns null before Awake runs and
    /// after the object is destroyed.
    /// </summary>
    protected static BattleBreakGoliath instance = null;
    
    string user_id;
    /// <summary>
    /// True from TrackInit until _OnSessionEnd; pause, resume and quit read it to decide whether to
    /// end or begin a session.
    /// </summary>
    bool sessionGuard;
    /// <summary>
    /// Created and started anew by each TrackInit and stopped in _OnSessionEnd; the pause handler
    /// reads its elapsed seconds after the stop.
    /// </summary>
    System.Diagnostics.Stopwatch sessionStopwatch;
    float ticksAtSessionBegin;
    string sessionId;
    bool isUserInitialized = false;
    /// <summary>
    /// Started whenever an open session is paused; on resume its elapsed seconds are logged as time
    /// spent in the background.
    /// </summary>
    System.Diagnostics.Stopwatch pauseTime;

    /// <summary>
    /// Latches after the first SendClientInit, so later session begins in the same run post no
    /// further client-init event.
    /// </summary>
    bool clientInitSent = false;
    
    public static BattleBreakGoliath Instance { get { return instance; } }

    /// <summary>
    /// Makes sure only one instance of the game goliath class exists, making it a singleton
    /// </summary>
    void Awake()
    {
        // Each Awake overwrites the static reference with this component.
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        this.sessionGuard = false;
    }
    
    public override bool IsDevelopmentBuild()
    {
       // Any stage other than PRODUCTION counts as a development build.
       return !(Singleton<BuildInfo>.instance.stage == Stage.PRODUCTION);
    }

    /// <summary>
    /// Initializes the goliath instance, this method is called AFTER the Awake().
    /// </summary>
    void Start()
    {
        // The endpoint is assigned before the base start-up calls below run.
        if (IsDevelopmentBuild())
        {
            this.endpointUrl = "https://analytics-dev.example";
        }

        base.AwakeCall();
        
        base.GoliathStart();

        // The session begins only when the user profile finishes initializing;
        // OnCurrentUserInitialize handles that.
        Singleton<UserProfileManager>.instance.OnCurrentUserInitialize += OnCurrentUserInitialize;

        Singleton<GameManager>.instance.onGameEnd += GameEnd;
    }
    
    string GetGameId(string roomName, int gameInRow)
    {
        // For example, room "R1" with gameInRow 3 gives "R1_3".
        return roomName + "_" + gameInRow;
    }

    void GameEnd(PlayerController playerController, GameResultType gameResultType)
    {
        // Games whose result is CLEANIG are not reported, and neither are online games that no
        // longer have a current room.
        if ((NetworkGame.isOnline && Singleton<NetworkGame>.instance.client.CurrentRoom == null) || gameResultType == GameResultType.CLEANIG)
        {
            return;
        }

        // An online game id is the room name plus gameInRow; an offline id joins the player's
        // PlayFabId with the current UTC time in the "u" format.
        string gameId = NetworkGame.isOnline
            ? this.GetGameId(Singleton<NetworkGame>.instance.client.CurrentRoom.Name, Singleton<NetworkGame>.instance.gameInRow)
            : "BotGame_" + Singleton<UserProfileManager>.instance.CurrentUser.PlayFabId + "_" + DateTime.UtcNow.ToString("u");

        if (gameId.IsNullOrEmpty())
        {
            Debug.LogError("Null gameId in analytics");
            return;
        }

        // The cast to long drops any fractional part of the match time.
        long matchTime = (long)Singleton<GameManager>.instance.GameLogic.Timer.TotalTime;

        // The match counts as a rematch only when it is online with a nonzero gameInRow, and as a
        // bot match whenever it is offline.
        MatchEnded(gameId, matchTime, NetworkGame.isOnline && Singleton<NetworkGame>.instance.client.IsChallengeMatch,
            NetworkGame.isOnline && Singleton<NetworkGame>.instance.gameInRow != 0, !NetworkGame.isOnline, Singleton<ArenaManager>.instance.CurrentArena.Id, gameResultType);

        string gameType = NetworkGame.isOnline ? "online" : "offline";

        AnalyticsManager.LogGamePlay ("GameEndedTime", gameType, matchTime);
        AnalyticsManager.LogGamePlay ("GameEndedWaves", gameType, Singleton<GameManager>.instance.GameLogic.CurrentWave);

        //Log game in session win/loses
        if (playerController.Info.IsWinner)
        {
            // The pre-increment updates the static per-session counter before logging, so the
            // first win logs 1; online and offline results keep separate counters.
            if (NetworkGame.isOnline)
            {
                AnalyticsManager.LogGamePlay("GameWinInSession", gameType, ++OnlineGameLogic.OnlineGamesInSessionWins);
            }
            else
            {
                AnalyticsManager.LogGamePlay("GameWinInSession", gameType, ++GameLogic.OfflineGamesInSessionWins);
            }
        }
        else
        {
            if (NetworkGame.isOnline)
            {
                AnalyticsManager.LogGamePlay("GameLoseInSession", gameType, ++OnlineGameLogic.OnlineGamesInSessionLose);
            }
            else
            {
                AnalyticsManager.LogGamePlay("GameLoseInSession", gameType, ++GameLogic.OfflineGamesInSessionLose);
            }
        }
    }

    void OnCurrentUserInitialize(UserProfile userProfile)
    {
        // This flag must be set first, or _OnSessionBegin returns without doing anything.
        isUserInitialized = true;

        _OnSessionBegin();
    }

    void OnApplicationPause(bool paused)
    {
        // Pauses and resumes that happen during a purchase transaction leave the session state
        // unchanged.
        if (Singleton<PurchaseManager>.instance.CurrentPlatform.InTransaction)
        {
            return;
        }

        if (paused)
        {
            if (sessionGuard)
            {
               _OnSessionEnd();
               // Logs the length of the session that just ended, in whole seconds.
               AnalyticsManager.LogGamePlay("AppPause", "SessionTime", (long)sessionStopwatch.Elapsed.TotalSeconds);
               pauseTime = System.Diagnostics.Stopwatch.StartNew();
            }
        }
        else
        {
            if (!sessionGuard)
            {
                _OnSessionBegin();
                // pauseTime is still null if no session was open at any earlier pause, and then no
                // background time is logged.
                if (pauseTime != null)
                {
                    AnalyticsManager.LogGamePlay("AppRevoke", "TimeInBackground", (long)pauseTime.Elapsed.TotalSeconds);                    
                }

            }
        }
    }
    
    void OnApplicationQuit()
    {
        if (sessionGuard) _OnSessionEnd();
    }
    
    void OnDestroy()
    {
        instance = null;        
    }
    
    
    #region NATIVE CALLS
    void _OnSessionBegin()
    {

       // Returning here leaves sessionGuard false, so a later resume tries again to begin the
       // session.
       if (!isUserInitialized)
        {
            Log("User not initialized");
            return;
        }
        
        Log("On session begin");

        // The id is built from local DateTime ticks and is also stored in the user's settings.
        sessionId = "session_" + System.DateTime.Now.Ticks;
        Singleton<UserProfileManager>.instance.CurrentUser.Settings.Session = sessionId;
        user_id = Singleton<UserProfileManager>.instance.CurrentUser.PlayFabId;
        SetUserId(user_id);
        SetSessionId(sessionId);

        TrackInit();
    }

    string GetLoginType()
    {
        // Logins by any pathway other than deviceId are reported by their enum name; device-id
        // logins are reported as "Guest".
        if (PlayFabLoginCalls.LoginMethodUsed != PlayFabLoginCalls.LoginPathways.deviceId)
        {
            return PlayFabLoginCalls.LoginMethodUsed.ToString();
        }
        else
        {
            return "Guest";
        }
    }

    void TrackInit()
    {
        sessionGuard = true;
        sessionStopwatch = new System.Diagnostics.Stopwatch();
        sessionStopwatch.Start();
        
        UserProfile user = Singleton<UserProfileManager>.instance.CurrentUser;        

        // These base parameters are always sent; display name and email are added only when they
        // are non-empty.
        var eventParameters = new Dictionary<string, object>
        {
            { GoliathParams.country.ToString(), user.Data.Country },
            { GoliathParams.login_type.ToString(), GetLoginType() },
            { GoliathParams.platform.ToString(), GetPlatform() },
            {GoliathParams.server_version.ToString(), Singleton<InitDataManager>.instance.initData.version.ToString() },
        };
        
        if (!string.IsNullOrEmpty(user.DisplayName))
        {
            eventParameters[GoliathParams.display_name.ToString()] = user.DisplayName;
        }

        if (!string.IsNullOrEmpty(user.Email))
        {
            eventParameters[GoliathParams.email.ToString()] = user.Email;
        }

        // The client-init event uses the user_id and sessionId that _OnSessionBegin has just set.
        SendClientInit(user);
        PostEvent(GoliathEvent.init.ToString(), eventParameters);
    }
    
    void _OnSessionEnd()
    {
        Log("On session end");
        // The guard is cleared even when no stopwatch exists, so the session counts as closed.
        sessionGuard = false;
        
        // Send session end
        if (sessionStopwatch == null)
        {
            // If no session ever started, no session event is posted.
            return;
        }
        
        sessionStopwatch.Stop();

        var eventParameters = new Dictionary<string, object>
		{
			{ GoliathParams.session_length.ToString(), (long)sessionStopwatch.Elapsed.TotalSeconds } 
		};

        // The session length is sent in whole seconds.
        PostEvent(GoliathEvent.session.ToString(), eventParameters);
    }
    
    /// <summary>
    /// Posts two events that share match_id: "match" carries the duration, and "match_details"
    /// carries the flags, with isBot under the is_c_match key and the result as its enum name.
    /// </summary>
    void MatchEnded(string match_id, long duration, bool isChallenge, bool isRematch, bool isBot, string tier, GameResultType match_result)
    {        
        var eventParameters = new Dictionary<string, object> 
		{
			{ GoliathParams.match_id.ToString(), match_id},
			{ GoliathParams.duration.ToString(), duration}
		};

        PostEvent(GoliathEvent.match.ToString(), eventParameters);

        Dictionary<string, object> matchDetailsParameters = new Dictionary<string, object> 
		{
			{ GoliathParams.match_id.ToString(), match_id },
			{ GoliathParams.is_challenge.ToString(), isChallenge },
			{ GoliathParams.is_rematch.ToString(), isRematch },
			{ GoliathParams.is_c_match.ToString(), isBot },
			{ GoliathParams.tier.ToString(), tier },
			{ GoliathParams.match_result.ToString(), match_result.ToString() }
		};

        PostEvent(GoliathEvent.match_details.ToString(), matchDetailsParameters);
    }
    #endregion
    
    public void FBInvite(string action, int number = -1)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object> 
		{
			{ GoliathParams.action.ToString(), action }
		};

        // The default of -1 means the friends_number parameter is left out.
        if (number != -1)
            eventParameters[GoliathParams.friends_number.ToString()] = number;


        PostEvent(GoliathEvent.facebook_invite.ToString(), eventParameters);
    }

    /// <summary>
    /// Sends the client initialize event to analytics, once per run
    /// </summary>
    /// <param name="user">User.</param>
    public void SendClientInit(UserProfile user)
    {
        if (clientInitSent == true)
            return;

        string facebookId = string.Empty;
        string facebookIdforBusiness = string.Empty;

        // Both ids stay empty unless the user has a linked account and the platform's local user
        // is available.
        if ( user.FacebookLinked && FacebookPlatform.Instance.fbLocalUser != null)
        {
            facebookId = FacebookPlatform.Instance.fbLocalUser.id;
            facebookIdforBusiness = FacebookPlatform.Instance.fbLocalUser.token_for_business;
            Debug.Log("Id " + facebookId + " Bussiness " + facebookIdforBusiness);
        }
        PostClientInitEvent(facebookId, facebookIdforBusiness, user_id, sessionId);
        // The latch is set only after the event has been posted.
        clientInitSent = true;
    }

    /// <summary>
    /// The log function; currently outputs nothing.
    /// </summary>
    /// <param name="logStr">Log string.</param>
    static void Log(string logStr)
    {
    }

    /// <summary>
    /// Posts goliath event to the native interface with the passed event type and parameters
    /// </summary>
    /// <param name="eventType">Event type.</param>
    /// <param name="eventParameters">Event parameters.</param>
    public override void PostEvent(string eventType, Dictionary<string, object> eventParameters)
    {
        // Writes into the caller's dictionary and replaces any timestamp value that is already
        // there.
        eventParameters[GoliathParams.timestamp.ToString()] = GoliathPluginsUtils.GetTimeStamp();
        base.PostEvent(eventType, eventParameters);
    }

    public void ChallengeEvent(ChallengeAction action, string match_id = null)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object> {
            {GoliathParams.action.ToString(), action.ToString() }
        };

        if (match_id != null)
        {
            // The id goes through GetGameId with 0, so "R1" becomes "R1_0", the same form GameEnd
            // uses when gameInRow is 0.
            eventParameters[GoliathParams.match_id.ToString()] = GetGameId(match_id, 0);
        }

        PostEvent(GoliathEvent.challenge.ToString(), eventParameters);
    }
}
