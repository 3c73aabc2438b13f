using System;
using Assets.Scripts.GameModels;
using CI.HttpClient;
using UnityEngine;
using Mit_Goliath_Native;
using System.Collections.Generic;


/// <summary>
/// Game Goliath analytics manager for the WebGL platform, which wraps the Mit_Goliath_Native plugin
/// And goliath class as an simple to use interface made specifically for the game
/// </summary>
public class  GameGoliathWebGL : GoliathManager
{
    const bool LOGS_ARE_ENABLED = false;
    
    protected static GameGoliathWebGL instance = null;
    
    string user_id;
    bool sessionGuard;
    float ticksAtSessionBegin;
    string sessionId;
    static int userNum = 0;
   
    public static GameGoliathWebGL Instance { get { return instance; } }

    /// <summary>
    /// Makes sure only one instance of the game goliath class exists, making it a singleton
    /// </summary>
    void Awake()
    {
        base.AwakeCall();
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }
    
    public override bool IsDevelopmentBuild()
    {
        // Always reports a production build.
        return false;
    }
    
    /// <summary>
    /// Initializes the goliath session, called after the Awake().
    /// </summary>
	void Start () 
    {
        // The session id is created once at Start and never renewed here.
        sessionId = "session_" + System.DateTime.Now.Ticks;
        // The device's id, which also names the guest account on this platform.
        this.user_id = SystemInfo.deviceUniqueIdentifier;
        SetUserId(this.user_id);
        this.SetSessionId(this.sessionId);
	}
    
    void OnDestroy()
    {
        instance = null;

    }

    
    /// <summary>
    /// The log function; currently outputs nothing.
    /// </summary>
    /// <param name="logStr">Log string.</param>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("MC_DEBUG")]
    static void Log(string logStr)
    {
    }
    
    
    /// <summary>
    /// Sends the client initialize event
    /// </summary>
    /// <param name="isFacebookUser"></param>
    public void SendClientInit(bool isFacebookUser)
    {
        // Both ids stay empty unless isFacebookUser is true.
        string facebookId = string.Empty;
        string facebookIdforBusiness = string.Empty;

        if (isFacebookUser == true)
        {
            facebookId = "facebookID";
            facebookIdforBusiness = "facebookIDforBusiness";
        }
        
        this.PostClientInitEvent(facebookId, facebookIdforBusiness, this.user_id, this.sessionId);

    }

    /// <summary>
    /// The buttons are drawn and checked on every GUI pass.
    /// </summary>
    void OnGUI()
    {
        if (GUI.Button(new Rect (10,50,200,50), "StartGoliath"))
        {            
            // Prefix increment, so presses give suffixes _1, _2 and so on, each appended to the
            // stored user_id.
            this.SetUserId(this.user_id + "_" + ++userNum);
            base.GoliathStart();
        }
        if (GUI.Button(new Rect (300,50,200,50), "StopGoliath"))
        {
            base.GoliathStop();
        }

        if (GUI.Button(new Rect(10, 150, 200, 50), "AddEvent"))
        {
            Dictionary<string, object> eventParameters = new Dictionary<string, object>();
            eventParameters.Add("country", "IT");
            eventParameters.Add("wallet_nuggets", 12);
            eventParameters.Add("wallet_passes", 34);
            this.PostEvent("init", eventParameters);
        }
    }
}
