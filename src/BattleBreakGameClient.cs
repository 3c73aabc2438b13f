/*
 * Connects to Photon, pairs two players and relays one match between them. After authenticating on
 * the master server, the client joins a daily matchmaking room named by tier, mode and arena hash.
 * There the master client picks the opponent closest in level and sends both players a fresh room
 * name in a MatchFound event. Each player caches that name, leaves, and joins the named room on
 * the next authentication. In the game room, shots, drags, pointer positions and chat travel as
 * events. The shared Game model and rematch flags travel as room and player properties, and the
 * other game objects hear about changes through the C# events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameModels;
using Assets.Scripts.User;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using ZenleRix;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Player = ExitGames.Client.Photon.LoadBalancing.Player;

// ReSharper disable InconsistentNaming
 public class BattleBreakGameClient : LoadBalancingClient
// ReSharper restore InconsistentNaming
{
    public const string PhotonAppId = "YOUR_PHOTON_APP_ID";
    
    private readonly string _mode;
    private readonly string _tier;
    private readonly string arenaHash;
    private readonly PlayerProps _props;
    /// <summary>
    /// Keys for the tier and mode room properties; both rooms also list them in the lobby.
    /// </summary>
    public const string PropTier = "tier";
    public const string PropMode = "mode";
    /// <summary>
    /// Limit for a game room; also the count that closes a room and lets GameCanStart pass.
    /// </summary>
    private const byte MaxPlayers = 2;
    
    /// <summary>
    /// Room to join on the next master-server authentication; while null, a new matchmaking room
    /// name is built instead.
    /// </summary>
    private string cachedRoomName=null;
    /// <summary>
    /// Remembers the last state CheckConnection reported, so broken and fixed events fire only when
    /// the state changes.
    /// </summary>
    private bool connectionIsBroken;

    /// <summary>
    /// Runs once before the class is first used, so CustomTypes.Register has run before any client
    /// connects.
    /// </summary>
    static BattleBreakGameClient()
    {
        Assets.Scripts.Multiplayer.CustomTypes.Register();
    }


    /// <summary>
    /// Players this client has already handled, keyed by actor number; comparing it with
    /// CurrentRoom.Players finds who joined or left.
    /// </summary>
    private Dictionary<int, Player> PlayersInRoom = new Dictionary<int, Player>();

    /// <summary>
    /// The local player's properties are set before connecting, so they go with the player into
    /// each room it enters.
    /// </summary>
    public BattleBreakGameClient(string mode, Arena arena, PlayerProps props) : base(null, PhotonAppId, ZenleRix.Singleton<BuildInfo>.instance.ReleaseVersion)
    {
        _mode = mode;
        _tier = arena.Id;
        arenaHash = arena.HashCode;
        _props = props;
        LocalPlayer.SetCustomProperties(props.ToHashTable());
        Debug.Log("Creating NetworkCLient on version "+ ZenleRix.Singleton<BuildInfo>.instance.ReleaseVersion);
        OnStateChangeAction += OnOnStateChangeAction;

    }

    public int PlayersCount => PlayersInRoom.Count;
    public event Action<Game> OnReceivedGameModel;
    public event Action OnOpponentLeftGame;
    public event Action OnOpponentQuitGame;
    public event Action OnOpponentJoinGame;
    public event Action<StatusCode> OnDisconnect;
    public event Action OnReconnect;
    public event Action OnConnectionBroken;
    public event Action OnConnectionFixed;
    public event Action OnSomeNetworkError;

    public bool IsChallengeMatch { get; set; }

    public void SetRoomName(string roomName)
    {
        cachedRoomName = roomName;
    }

    /// <summary>
    /// Gives each newly seen player's properties to a board side and reports remote arrivals.
    /// </summary>
    private void PlayerJoin(Player player)
    {
        // Skip matchmaking master joins 
        if (CurrentRoom.IsMatchmakingRoom) return;
        
        // The master client takes the bottom controller and the other player the top one.
        PlayerController playerController = player.IsMasterClient ? 
            ZenleRix.Singleton<GameManager>.instance.BottomPlayer :
            ZenleRix.Singleton<GameManager>.instance.TopPlayer;
        
        PlayerProps props = PlayerProps.FromHashtable(player.CustomProperties);
        playerController.PlayerProps = props;
        

        if (!player.IsLocal) 
            OnOpponentJoinGame?.Invoke();
    }
    
    
    /// <summary>
    /// True only in a real game room that holds both players.
    /// </summary>
    public bool GameCanStart => CurrentRoom != null && PlayersCount == MaxPlayers && !CurrentRoom.IsMatchmakingRoom;

    /// <summary>
    /// GetNext returns the player with the next actor number, wrapping around, so in a two-player
    /// room it is the other player.
    /// </summary>
    public Player Opponent
    {
        get
        {
            return LocalPlayer.GetNext();
        }
    }

    private void OnOnStateChangeAction(ClientState clientState)
    {

    }

     

    /// <summary>
    /// Continues matchmaking from server replies: it picks the room after authentication, falls
    /// back to creating a room when no random match is found, and loads the board after a join.
    /// </summary>
    public override void OnOperationResponse(OperationResponse operationResponse)
    {
        base.OnOperationResponse(operationResponse);
        
        switch (operationResponse.OperationCode)
        {
            case OperationCode.WebRpc:
                if (operationResponse.ReturnCode == ErrorCode.Ok)
                    OnWebRpcResponse(new WebRpcResponse(operationResponse));
                break;
            case OperationCode.JoinGame:
            case OperationCode.CreateGame:
                if (operationResponse.ReturnCode != ErrorCode.Ok)
                {
                    Debug.Log(string.Format("Join or Create failed for: '{2}' Code: {0} Msg: {1}", operationResponse.ReturnCode, operationResponse.DebugMessage, CurrentRoom));
                    
                    // Only a failed join returns to the main menu; a failed create only raises
                    // OnSomeNetworkError.
                    if (operationResponse.OperationCode == OperationCode.JoinGame)
                        GameStateManager.GoToState( GameStateType.MainMenu );
                   
                    OnSomeNetworkError?.Invoke();
                }
                else
                {
                    // Join and create replies also arrive from the master server; only a reply
                    // from the game server means the client is inside the room.
                    if (Server == ServerConnection.GameServer)
                    {
                        
                        // Keeps the game room's name so a later authentication rejoins it with
                        // OpJoinRoom; matchmaking rooms are not kept.
                        if(!CurrentRoom.IsMatchmakingRoom) cachedRoomName = CurrentRoom.Name;
                        Debug.Log("connected to room "+ CurrentRoom.Name );
                        
                        if(operationResponse.ReturnCode==ErrorCode.Ok)
                            LoadBoardFromProperties();
                        
                        // Fires on every successful join or create on the game server, the first
                        // entry included.
                        OnReconnect?.Invoke();
                    }
                }
                break;
            case OperationCode.JoinRandomGame:
                
                // With no open room to join at random, a new game room is created.
                if (operationResponse.ReturnCode == ErrorCode.NoRandomMatchFound)
                {
                    CreateRoom();
                }
                
                break;
            case OperationCode.Authenticate:
                
                if (operationResponse.ReturnCode == ErrorCode.Ok && Server == ServerConnection.MasterServer)
                {
                    
                    // With no cached name, the player goes to the shared matchmaking room. The
                    // name holds the two-digit year, month and day in UTC, so only players with
                    // the same tier, mode, arena hash and UTC day meet, and each day starts a new
                    // room.
                    if(cachedRoomName == null)
                    {
                        string room = "Matchmaking_" + _tier+_mode+"_"+arenaHash+"_"+DateTime.UtcNow.ToString("yy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                        OpJoinOrCreateRoom(room, MatchmakingGameOptions, TypedLobby.Default);
                    }
                    else if(ZenleRix.GameStateManager.Current.Type == GameStateType.SearchingOpponent)
                    {
                        // A cached name while still searching comes from MatchFound; the named
                        // room is joined, or created with matchmaking options if it does not exist
                        // yet.
                        OpJoinOrCreateRoom(cachedRoomName, MatchmakingGameOptions );
                    }
                    else
                    {
                        // In any other state the cached name is a game room being returned to, so
                        // it is only joined, never created.
                        OpJoinRoom(cachedRoomName);   
                    }
                    
                }
                break;

        }
        

    }


    
    
    
    /// <summary>
    /// Custom event codes for OpRaiseEvent. MatchFound is also the key of the room name in that
    /// event's hashtable.
    /// </summary>
    public class GameEvents
    {
        public const byte Move = 0x1;
        public const byte Shoot = 0x2;
        public const byte MovePlayer = 0x3;
        public const byte GameState = 0x4;
        public const byte Message = 0x5;
        public const byte MatchFound = 0x6;
        public const byte LetOpponentWin = 0x7;
    }
    
    /// <summary>
    /// Sends room, player and custom events to handlers. Custom payloads are read from
    /// CustomEventContent and cast to the type their sender used.
    /// </summary>
    public override void OnEvent(EventData photonEvent)
    {
        base.OnEvent(photonEvent);
        switch (photonEvent.Code)
        {
            case EventCode.PropertiesChanged: //runs if room properties are set by remote client.
                LoadBoardFromProperties(true);
                CheckPlayerProperties();
                break;
            case EventCode.Join://runs when a player joins
                // A full game room is closed and hidden so matchmaking sends no third player into
                // it.
                if (CurrentRoom.Players.Count == MaxPlayers && CurrentRoom.IsOpen && !CurrentRoom.IsMatchmakingRoom)
                {
                    CurrentRoom.IsOpen = false;
                    CurrentRoom.IsVisible = false;
                }
                // Only actors not yet in PlayersInRoom go to PlayerJoin, so players already
                // handled are skipped on later Join events.
                foreach (KeyValuePair<int, Player> p in CurrentRoom.Players)
                {
                    if (!PlayersInRoom.ContainsKey(p.Key))
                    {
                        PlayerJoin(p.Value);
                        PlayersInRoom.Add(p.Key, p.Value);
                    }
                }
                break;
            case EventCode.Leave: //runs when a player leaves
                // With one player left, the room opens again so the slot can be filled.
                if (CurrentRoom.Players.Count == 1) CurrentRoom.IsOpen = true;
                    
                foreach (KeyValuePair<int, Player> p in PlayersInRoom.ToList())
                {
                    if (!CurrentRoom.Players.ContainsKey(p.Key))
                    {
                        PlayersInRoom.Remove(p.Key);
                        PlayerLeftRoom(p.Value);
                        // Stops after the first missing player, so one Leave event removes at most
                        // one player.
                        break;
                    }
                }

                break;
            case GameEvents.Shoot:
                var angle = (float)photonEvent.Parameters[ParameterCode.CustomEventContent];
                NetworkGame.instance.remotePlayer.shootHandler.MakeNetworkShoot(angle);
                break;
            case GameEvents.Move:
                
                var move = (NetworkMove) photonEvent.Parameters[ParameterCode.CustomEventContent];
                NetworkGame.instance.remotePlayer.dragHandler.ApplyNetworkInput(move);
                break;
            case GameEvents.MovePlayer:
                var pointer = NetworkGame.instance.remotePlayer.pointer.gameObject.transform;
                  // The remote pointer snaps to the sent position; the logged distance shows how
                  // far local prediction had drifted.
                  Vector3 position = (Vector3) photonEvent.Parameters[ParameterCode.CustomEventContent];
                Debug.Log("[Network] Player position error: "+ Vector3.Distance(position, pointer.position));
                pointer.position = position;
                break;
            case GameEvents.GameState:
                
                // The remote Game is compared with the local one using Equals; a mismatch is only
                // logged.
                var gameState = (Game) photonEvent.Parameters[ParameterCode.CustomEventContent];
                var currGameState = GameManager.instance.GameLogic.Game;
                
                if (!gameState.Equals(currGameState))
                {
                    Debug.LogError("Synchrnization failed GAME IS NOT DETERMINISTIC");
                }
                
                break;
            case GameEvents.Message:
                var msg = (string) photonEvent.Parameters[ParameterCode.CustomEventContent];
                NetworkGame.instance.remotePlayer.ReceiveMessage(msg);
                break;
            case GameEvents.MatchFound:

                    Hashtable eventProps = (Hashtable)photonEvent.Parameters[ParameterCode.CustomEventContent];
                  
                    // Each matched player, the master included because it targets itself, caches
                    // the new room name. After leaving, the client goes back to the master server,
                    // authenticates again and reaches the cached-name branch.
                    cachedRoomName = (string)eventProps[GameEvents.MatchFound];
                    
                    OpLeaveRoom();
               
                hasMatched = true;
                break;
            case GameEvents.LetOpponentWin:

                OnOpponentQuitGame?.Invoke();
                break;
        } 
    }

    /// <summary>
    /// Clearing the tracked players makes the next room's Join event treat every player as new.
    /// </summary>
    public override bool OpLeaveRoom(bool becomeInactive = false)
    {
        PlayersInRoom.Clear();
        return base.OpLeaveRoom(becomeInactive);
    }


    /// <summary>
    /// Starts the rematch watcher before raising OnOpponentLeftGame.
    /// </summary>
    void PlayerLeftRoom(Player player)
    {
        NetworkGame.instance.StartCoroutine(WaitForOtherPlayerToClickRematch());
        OnOpponentLeftGame?.Invoke();
    }
    
    /// <summary>
    /// After an opponent leaves, waits each frame until the local game is in PlayingGameplay or
    /// AfterGameplay, or the local player has made a rematch choice, or NetworkGame.instance is
    /// gone. If the state is then PlayingGameplay or AfterGameplay, the departed opponent is marked
    /// as declining the rematch. Nothing happens while still searching.
    /// </summary>
    IEnumerator WaitForOtherPlayerToClickRematch()
    {
        if (ZenleRix.GameStateManager.Current.Type == ZenleRix.GameStateType.SearchingOpponent)
            yield break;
        
        while (ZenleRix.GameStateManager.Current.Type != ZenleRix.GameStateType.PlayingGameplay &&
               ZenleRix.GameStateManager.Current.Type != ZenleRix.GameStateType.AfterGameplay &&
               (NetworkGame.instance != null && NetworkGame.instance.localPlayer.Info.Rematch == Rematch.None))
        {
            yield return new WaitForEndOfFrame();
        }
        
        // If the loop ended on a rematch choice or a missing NetworkGame outside those two states,
        // the remote flag is left as it is.
        if (ZenleRix.GameStateManager.Current.Type != ZenleRix.GameStateType.PlayingGameplay &&
        ZenleRix.GameStateManager.Current.Type != ZenleRix.GameStateType.AfterGameplay)
            yield break;
        
        NetworkGame.instance.remotePlayer.Info.Rematch = Rematch.No;
    }
    /// <summary>
    /// Byte-backed rematch choice, stored in the PlayAgain player property.
    /// </summary>
    public enum Rematch : byte
    {
        None = 0,
        Yes = 1,
        No=2
    }


    public override void DebugReturn(DebugLevel level, string message)
    {
        base.DebugReturn(level, message);
        Debug.Log("[Photon] "+message);
    }
    
    #region CONNECTION

    /// <summary>
    /// Timeouts, server disconnects, socket exceptions and a plain Disconnect all raise
    /// OnDisconnect with their code; they differ only in what is logged.
    /// </summary>
    public override void OnStatusChanged(StatusCode statusCode)
    {
        base.OnStatusChanged(statusCode);
        switch (statusCode)
        {

            case StatusCode.ExceptionOnReceive:
            case StatusCode.TimeoutDisconnect:
            case StatusCode.DisconnectByServer:
            case StatusCode.DisconnectByServerLogic:
            case StatusCode.Exception:
                Debug.LogError(string.Format("Error on connection level. StatusCode: {0}", statusCode));
                OnDisconnect?.Invoke(statusCode);
                break;

            case StatusCode.ExceptionOnConnect:
                Debug.LogWarning(string.Format("Exception on connection level. Is the server running? Is the address ({0}) reachable?", CurrentServerAddress));
                OnDisconnect?.Invoke(statusCode);
                break;

            case StatusCode.Disconnect:
                OnDisconnect?.Invoke(statusCode);
                break;

        }
    }

    /// <summary>
    /// Only logs the reply; OnOperationResponse calls it only when the WebRpc returned Ok.
    /// </summary>
    void OnWebRpcResponse(WebRpcResponse response)
    {
        Debug.Log(string.Format("OnWebRpcResponse. Code: {0} Content: {1}", response.ReturnCode, SupportClass.DictionaryToString(response.Parameters)));

        
        if (response.ReturnCode == 0 && response.Parameters == null)
        {
            Debug.Log("WebRpc executed ok but didn't get content back. This happens for empty save-game lists.");
            return;
        }
    }

    #endregion

    

    /// <summary>
    /// Reads the shared Game from the "game" room property and passes it to OnReceivedGameModel. A
    /// model with the same CurrentWave and currentPlayer as the last one is skipped, so repeated
    /// property events do not reload the board.
    /// </summary>
    public void LoadBoardFromProperties(bool calledByEvent=false)
    {
        var roomProperties = CurrentRoom.CustomProperties;
        if (roomProperties.ContainsKey("game"))
        {
            var netGame = (Game) roomProperties["game"];
            
            if(lastReceivedGame != null && 
               lastReceivedGame.CurrentWave == netGame.CurrentWave && 
               lastReceivedGame.currentPlayer == netGame.currentPlayer) return;
            
            lastReceivedGame = netGame;
            OnReceivedGameModel?.Invoke(netGame);
        }
    }
    public Game lastReceivedGame;
    /// <summary>
    /// Publishes the local Game under the same "game" key that LoadBoardFromProperties reads.
    /// </summary>
    public void SaveBoardToProperties()
    {
        string key = "game"; // use short keys!
        Hashtable setProps = new Hashtable();
        
        var localGame = GameManager.instance.GameLogic.Game;
        
        setProps.Add(key, localGame);

        if (OpSetCustomPropertiesOfRoom(setProps))
        {
            // Recorded only when the request is queued, so this client's own wave and turn are not
            // loaded back by the duplicate check.
            lastReceivedGame = localGame;
        }
        
    }

    const string PLAY_AGAIN = "PlayAgain";

    /// <summary>
    /// For matchmaking rooms: in Photon, MaxPlayers 0 means no player limit, so all searchers can
    /// gather. PlayerTtl and EmptyRoomTtl are milliseconds, so a left player is dropped after 100
    /// ms and an empty room is kept for 20 s.
    /// </summary>
    RoomOptions MatchmakingGameOptions 
    {
        get
        {
            string[] roomPropsInLobby = {PropTier, PropMode};
            return new RoomOptions()
            {
                MaxPlayers = 0,
                CustomRoomProperties = new Hashtable
                {
                    { PropTier, _tier },
                    { PropMode, _mode }
                },
                CustomRoomPropertiesForLobby =  roomPropsInLobby,
                PlayerTtl = 100,
                EmptyRoomTtl = 20000,
                CheckUserOnJoin = true
            };
        }
    }    
    
    /// <summary>
    /// Same as the matchmaking options, except the room is capped at two players and an empty room
    /// is kept for 60 s.
    /// </summary>
    RoomOptions GameRoomOptions
    {
        get
        {
            
            string[] roomPropsInLobby = {PropTier, PropMode};
            
            return new RoomOptions()
            {
                MaxPlayers = MaxPlayers,
                CustomRoomProperties = new Hashtable
                {
                    { PropTier, _tier },
                    { PropMode, _mode }
                },
                CustomRoomPropertiesForLobby =  roomPropsInLobby,
                PlayerTtl = 100,
                EmptyRoomTtl = 60000,
                CheckUserOnJoin = true
            };
        }
    }

    /// <summary>
    /// A null name lets the server choose the room name.
    /// </summary>
    public void CreateRoom()
    {
        OpCreateRoom(null, GameRoomOptions, TypedLobby.Default);
    }
    
    
    /// <summary>
    /// Shots, moves, messages and forfeits are sent reliably with default options, so by default
    /// they go to the other players in the room.
    /// </summary>
    public void SendShoot(float angle)
    {
        OpRaiseEvent(GameEvents.Shoot, angle,true,RaiseEventOptions.Default);
    }

    public void SendMove(NetworkMove move)
    {
        OpRaiseEvent(GameEvents.Move, move,true, RaiseEventOptions.Default);
    }
    
    public void SendPlayerMessage(string message)
    {
        OpRaiseEvent(GameEvents.Message, message,true, RaiseEventOptions.Default);
    }

    /// <summary>
    /// The payload 1 is not read; the receiver only raises OnOpponentQuitGame.
    /// </summary>
    public void LetOpponentWin()
    {
        OpRaiseEvent(GameEvents.LetOpponentWin, 1,true, RaiseEventOptions.Default);

    }

    /// <summary>
    /// Stored as a byte so CheckPlayerProperties can unbox it straight to the byte-backed Rematch.
    /// </summary>
    public void SendWantToPlayAgain()
    {
        Hashtable setProps = new Hashtable {{ PLAY_AGAIN, (byte) Rematch.Yes }};
        LocalPlayer.SetCustomProperties(setProps);
    }
    public void ClearWantToPlayAgain()
    {
        Hashtable setProps = new Hashtable {{ PLAY_AGAIN,(byte) Rematch.None }};
        LocalPlayer.SetCustomProperties(setProps);
    }
    
   

    /// <summary>
    /// Copies each player's PlayAgain flag from Photon properties to the local or remote player's
    /// Info, so both views agree after a property change.
    /// </summary>
    private void CheckPlayerProperties()
    {
        if (CurrentRoom == null || CurrentRoom.IsMatchmakingRoom) return;
        
        foreach (var pair in CurrentRoom.Players)
        {
            var player = pair.Value;
            if (player.CustomProperties.ContainsKey(PLAY_AGAIN))
            {
                var eventValue = (Rematch)player.CustomProperties[PLAY_AGAIN];
                if (player == LocalPlayer)
                {
                    NetworkGame.instance.localPlayer.Info.Rematch = eventValue;
                }
                else
                {
                    if (NetworkGame.instance == null)
                    {
                        Debug.LogError("NetworkGame.instance is null ");
                        continue;
                    }
                        
                    if (NetworkGame.instance.remotePlayer == null)
                    {
                        Debug.LogError("NetworkGame.instance.remote is null ");
                        continue;
                    }
                    NetworkGame.instance.remotePlayer.Info.Rematch = eventValue;
                }
            }
        }
    }
    
    /// <summary>
    /// Meant to be polled. If no socket data has arrived for more than 1500 ms it reports a broken
    /// connection. For example, last receive at tick 10000 and now 11600 is broken; now 11400 is
    /// not.
    /// </summary>
    public void CheckConnection()
    {
        if (loadBalancingPeer.TimestampOfLastSocketReceive + 1500 < SupportClass.GetTickCount())
        {
            if (!connectionIsBroken)
            {
                connectionIsBroken = true;
                OnConnectionBroken?.Invoke();
            }
        }
        else
        {
            if (connectionIsBroken)
            {
                connectionIsBroken = false;
                OnConnectionFixed?.Invoke();
            }
        }
    }

    /// <summary>
    /// Set by the master client after sending MatchFound and by each receiver, so no player is
    /// matched twice.
    /// </summary>
    public bool hasMatched { get; private set; }

    /// <summary>
    /// Only the master client in a matchmaking room with at least two players pairs anyone. It
    /// picks the remote player whose level is closest to its own. With level 12 and players at 9
    /// and 15, both differ by 3 and OrderBy keeps list order, so the first one wins.
    /// </summary>
    public void TryMatchPlayers(bool searchWithLevels)
    {
        if(hasMatched)
            return;
        
        if (!LocalPlayer.IsMasterClient) return;
        if (!CurrentRoom.IsMatchmakingRoom) return;

        if (CurrentRoom.Players.Count >= MaxPlayers)
        {
            var allPlayers = CurrentRoom.Players.Values.ToList();
            
            int myId = LocalPlayer.ID;
            int myLevel = UserProfile.Current.Data.Level;
            var opponent = allPlayers
                .Where(s => !s.IsLocal)
                .OrderBy(k=>Mathf.Abs(k.Props.Level-myLevel))
                .FirstOrDefault();

            if (searchWithLevels)
            {
                // With level matching on, a gap of 5 or more cancels this attempt, so the caller
                // can try again later; for example 12 against 17 waits.
                if ((Mathf.Abs(opponent.Props.Level - myLevel) >= 5))
                {
                    return;
                }
            }
            
            int opponentId = opponent.ID;

            const byte sendEventCode = GameEvents.MatchFound;
            // A new GUID gives the pair a game room name no other pair will use.
            var customRoomName = Guid.NewGuid().ToString();
            Debug.Log( "Sending room found to players "+customRoomName);
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { TargetActors = new int[] { myId, opponentId } };
            Hashtable eventValue = new Hashtable { { GameEvents.MatchFound, customRoomName } };
            OpRaiseEvent(sendEventCode, eventValue, true, raiseEventOptions);

            hasMatched = true;

        }

    }

}
