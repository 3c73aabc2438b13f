/*
 * Manages a single match's Photon game connection. Awake builds the game client from the current
 * mode, arena and player props and marks the game online. It then connects with the stored token
 * or fetches one from PlayFab first, and starts a background thread. Update services the client
 * and resets a stopwatch; the thread sends outgoing commands whenever Update has not run for over
 * 200 ms. Destroy leaves the room, disconnects, and removes the object only after the client
 * reports Disconnected.
 */
using Assets.Scripts.Managers;
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using Assets.Scripts.User;
using ExitGames.Client.Photon.LoadBalancing;
using ZenleRix;
using Multiplayer.ModelingLib.Models;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using StatusCode = ExitGames.Client.Photon.StatusCode;

public class NetworkGame : Singleton<NetworkGame>
{
    /// <summary>
    /// Counts transitions into AfterGameplay for this instance.
    /// </summary>
    public int gameInRow;
    public static bool isOnline;
    public BattleBreakGameClient client;
    private Thread photonBackGroundService;
    public PlayerController localPlayer;
    public PlayerController remotePlayer;

    public event Action<StatusCode> onGetTokenFailed;

    /// <summary>
    /// Locked on every access because the background thread reads it while Update resets it on the
    /// main thread.
    /// </summary>
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

    private UserProfile userProfile;

    private double MillisSinceLastUpdate
    {
        get
        {
            lock (_stopwatch)
            {
                return _stopwatch.ElapsedMilliseconds;
            }
        }
    }

    private void ResetMillisSinceLastUpdate()
    {
        lock (_stopwatch)
        {
            _stopwatch.Reset();
            _stopwatch.Start();
        }
    }

    /// <summary>
    /// Static, so it outlives the instance, and Destroy relies on it to undo the camera rotation.
    /// </summary>
    public static bool IsRotated { get; private set; }

    public string MatchId
    {
        get { return client.CurrentRoom.Name; }
    }

    protected override void Awake()
    {
        base.Awake();
        userProfile = UserProfileManager.instance.CurrentUser;

        var props = new PlayerProps(userProfile);
        client = new BattleBreakGameClient(GameManager.instance.mode.ToString(), ArenaManager.instance.CurrentArena, props);
        isOnline = true;
        GameStateManager.instance.onStateChanged += OnStateChanged;
        if (userProfile.token == null)
        {
            GetAuthenticationToken();
        }
        else
        {
            Connect();
        }

        // A background thread does not keep the process alive on exit.
        photonBackGroundService = new Thread(PhotonBkgService) {IsBackground = true};
        photonBackGroundService.Start();
    }
    
    private void OnStateChanged(GameStateType gameStateType)
    {
        if (gameStateType == GameStateType.AfterGameplay)
        {
            gameInRow++;
        }
    }

    internal void Destroy()
    {
        // Undoes this match's camera rotation so the next game starts unrotated.
        if (NetworkGame.IsRotated)
        {
            GameManager.instance.RotateCamera();
            NetworkGame.IsRotated = false;
        }

        // Servicing before and after OpLeaveRoom dispatches pending traffic and the leave request
        // before Disconnect.
        client.Service();
        client.OpLeaveRoom();
        client.Service();
        client.Disconnect();
        StartCoroutine(WaitForDisconnect());
    }

    [ExecuteInEditMode]
    private IEnumerator WaitForDisconnect()
    {
        // Disconnect is retried each frame while Update keeps servicing the client, and the object
        // is destroyed only once the state reaches Disconnected.
        while (client.State != ClientState.Disconnected)
        {
            client.Disconnect();
            yield return 0;
        }

        Destroy(gameObject);
    }

    private void GetAuthenticationToken()
    {
        var request = new GetPhotonAuthenticationTokenRequest
        {
            PhotonApplicationId = "YOUR_PHOTON_APP_ID"
        };
        PlayFabClientAPI.GetPhotonAuthenticationToken(
            request,
            OnPhotonAuthenticationSuccess,
            OnPlayFabPhotonAuthenticatioError);
    }
    private void OnPlayFabPhotonAuthenticatioError(PlayFabError error)
    {
        UnityEngine.Debug.LogError("get token failed " + error);
        if (onGetTokenFailed != null)
        {
            // A token failure is reported to listeners as a timeout disconnect.
            onGetTokenFailed(StatusCode.TimeoutDisconnect);
        }
    }

    private void OnPhotonAuthenticationSuccess(GetPhotonAuthenticationTokenResult result)
    {
        userProfile.token = result;
        Connect();
    }

    public void Connect()
    {
        // Needs userProfile.token to be set, as Awake or the token callback ensures before calling
        // it.
        ConnectToPhoton(userProfile.token.PhotonCustomAuthenticationToken, userProfile.PlayFabId);
    }

    /// <summary>
    /// Static fire-and-forget fetch: on success it stores the token on the current user, and errors
    /// are ignored.
    /// </summary>
    public static void TryGetToken()
    {
        var request = new GetPhotonAuthenticationTokenRequest
        {
            PhotonApplicationId = "YOUR_PHOTON_APP_ID"
        };
        PlayFabClientAPI.GetPhotonAuthenticationToken(
            request,
            t =>
            {
                UserProfileManager.instance.CurrentUser.token = t;
            },
            e =>
            {
            });
    }
    private void ConnectToPhoton(string userToken, string playFabId)
    {
        var authValues = new AuthenticationValues();
        // Photon custom auth uses the PlayFab id as username and the PlayFab-issued token.
        authValues.AuthType = CustomAuthenticationType.Custom;
        authValues.AddAuthParameter("username", playFabId);
        authValues.AddAuthParameter("token", userToken);

        client.AuthValues = authValues;
        client.AutoJoinLobby = false;

        // No lobby is joined, and the region is fixed to "eu".
        client.ConnectToRegionMaster("eu");
    }

    void OnApplicationQuit()
    {
        if (client != null)
            client.Disconnect();
    }

    void Update()
    {
        if (client != null)
        {
            client.Service();
            client.CheckConnection();
        }

        ResetMillisSinceLastUpdate();
    }


    public void SetPlayers()
    {
        // The master client takes the bottom seat unrotated; the other client takes the top seat
        // with the camera rotated.
        if (client.LocalPlayer.IsMasterClient)
        {
            localPlayer = GameManager.instance.BottomPlayer;
            remotePlayer = GameManager.instance.TopPlayer;
            SetBoardRotation(false);
        }
        else
        {
            localPlayer = GameManager.instance.TopPlayer;
            remotePlayer = GameManager.instance.BottomPlayer;
            SetBoardRotation(true);
        }

        localPlayer.IsLocal = true;
        remotePlayer.IsLocal = false;

    }

    public void SetBoardRotation(bool rotated)
    {
        // The camera is rotated only when the requested state differs, so repeated calls with the
        // same value do nothing.
        if (IsRotated != rotated)
        {
            GameManager.instance.RotateCamera();
        }

        IsRotated = rotated;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        isOnline = false;
        if (GameStateManager.instance != null)
            GameStateManager.instance.onStateChanged -= OnStateChanged;
        // The thread spends most of its time in Thread.Sleep, where Interrupt raises
        // ThreadInterruptedException; the catch swallows it and the loop ends.
        if (photonBackGroundService != null)
            photonBackGroundService.Interrupt();
    }

    public void ClearWantToPlayAgain()
    {
        StartCoroutine(WaitToClearWantToPlayAgain());
    }

    IEnumerator WaitToClearWantToPlayAgain()
    {
        // The client's play-again state is cleared only after a 3 s delay.
        yield return new WaitForSeconds(3);
        client.ClearWantToPlayAgain();
    }


    public void SetBoardToRoomProperties()
    {
        StartCoroutine(SetBoardToRoomPropertiesCorutine());
    }

    IEnumerator SetBoardToRoomPropertiesCorutine()
    {
        // Waits until the frame has finished, so board changes made during this frame are in place
        // before the board is saved.
        yield return new WaitForEndOfFrame();
        client.SaveBoardToProperties();
    }

    #region Photon background service
    void PhotonBkgService()
    {
        try
        {
            while (true)
            {
                // A 200 ms threshold checked every 250 ms: if Update stalls for 1 s, commands are
                // still sent about four times.
                if (MillisSinceLastUpdate > 200 && client.loadBalancingPeer != null)
                {
                    client.loadBalancingPeer.SendOutgoingCommands();
                }

                Thread.Sleep(250);
            }
        }
        catch (Exception)
        {
        }
    }
    #endregion
}
