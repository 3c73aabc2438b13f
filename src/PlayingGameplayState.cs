/*
 * Starts a match when the gameplay state is entered and records it for replay. Outside replays,
 * Enter seeds the row generator for offline play and creates a BattleRecorder. The recorder
 * listens to both players' shots and rewrites the replay file after each one, and Exit unhooks it.
 * BattleRecorder.LoadReplay reads that file back and feeds the shots through a coroutine. The
 * static isPlayingReplay flag tells Enter and Save to stay out of the way.
 */
using Assets.Scripts.Managers;
using ZenleRix;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PlayingGameplayState : GameState
{
    private BattleRecorder recorder;

    public PlayingGameplayState() : base(GameStateType.PlayingGameplay) { }

    public override void Enter()
    {
        base.Enter();

        // During a replay, the row generator already holds the recorded random sequence, so there
        // is no reseeding and no new recorder here.
        if (!BattleRecorder.isPlayingReplay)
        {
            //rowsgenerator random is seeded in game manager initializing
            //let's seed it now for pvp if offline
            if (!NetworkGame.isOnline)
            {
                RowsGenerator.InitRandomWithSeed((int) DateTime.UtcNow.Ticks);
            }
            recorder = new BattleRecorder(RowsGenerator.Seed, GameManager.instance.BottomPlayer, GameManager.instance.TopPlayer);
        }

        string opponentId = string.Empty;

        // Offline mode and the tutorial start at once, with no entry fee, no start request and no
        // added game count. Every other match takes the fee locally and starts after a delay.
        if (OfflineManager.OfflineMode || GameManager.instance.IsFTUEActive)
        {
            if (GameManager.instance.IsFTUEActive)
                GameManager.instance.InitializeLocalProfileInfoForTutorial();
            else
                GameManager.instance.InitializeOfflineProfileInfo();

            GameManager.instance.PrepareGame();
            GameManager.instance.StartGame();

            return;
        }

        // When the game is not online and not in offline mode, the opponent is a bot, passed to
        // the start request as "Bot".
        if (!NetworkGame.isOnline)
        {
            GameManager.instance.InitializeLocalProfileInfo();
            opponentId = "Bot";
        }
        else
        {
            opponentId = NetworkGame.instance.remotePlayer.PlayerProps.PlayfabId;
        }

        PlayFabStartGameRequest playFabStartGameRequest = new PlayFabStartGameRequest(ArenaManager.instance.CurrentArena.Id, opponentId, UserProfileManager.instance.CurrentUser.Settings.Ball);
        playFabStartGameRequest.Call();

        UserProfileManager.instance.CurrentUser.Statistics.Total_Games++;

        UserProfileManager.instance.CurrentUser.Inventory.SoftCurrency -= ArenaManager.instance.CurrentArena.EntryFee;
        base.StartCoroutine(GameManager.instance.DelayedStartGame());
    }

    public override void Exit()
    {
        SoundManager.instance.StopLoop();
        // The players stay for the next match, so the recorder stops listening to their shots.
        if (recorder != null)
        {
            GameManager.instance.BottomPlayer.shootHandler.onMadeShoot -= recorder.ShootHandlerOnOnMadeShoot;
            GameManager.instance.TopPlayer.shootHandler.onMadeShoot -= recorder.ShootHandlerOnOnMadeShoot;
        }
        base.Exit();
    }
}

/// <summary>
/// Serialized with JsonUtility, so a replay consists of the public instance fields: mode, players,
/// skin, seed and shots. The static flag is not saved.
/// </summary>
[Serializable]
sealed class BattleRecorder
{
    public static bool isPlayingReplay = false;
    private const string DEFAULT_REPLAYNAME = "Replay";

    public ArenaSkinId ArenaSkinId;
    public GameModes mode;
    public PlayerProps bottom;
    public PlayerProps top;
    public int randomSeed;

    [Serializable]
    public struct Shoot
    {
        public float angle;
        public PlayerType player;
    }

    public List<Shoot> shoots = new List<Shoot>();

    public BattleRecorder(int randomSeed, PlayerController bottomPlayer, PlayerController topPlayer)
    {
        mode = GameManager.instance.mode;
        this.randomSeed = randomSeed;
        bottom = bottomPlayer.PlayerProps;
        top = topPlayer.PlayerProps;
        bottomPlayer.shootHandler.onMadeShoot += ShootHandlerOnOnMadeShoot;
        topPlayer.shootHandler.onMadeShoot += ShootHandlerOnOnMadeShoot;
        ArenaSkinId = ArenaSkinManager.instance.currentSkin.id;
    }

    /// <summary>
    /// Appends the shot and saves the whole recording each time, so the file holds every shot made
    /// so far.
    /// </summary>
    internal void ShootHandlerOnOnMadeShoot(float angle, PlayerType type)
    {
        shoots.Add(new Shoot() {angle = angle, player = type});
        Save();
    }

    /// <summary>
    /// Creates a fresh generator on each read, and each one starts the seed's sequence from the
    /// beginning. PlayReplay hands one instance to the row generator before the match starts.
    /// </summary>
    public System.Random Random
    {
        get
        {
            return new System.Random(randomSeed);
        }
    }

    /// <summary>
    /// The recording so far, under the default name in the device's persistent data. Shots of a
    /// replay are not recorded again.
    /// </summary>
    private void Save()
    {
        if (isPlayingReplay)
            return;
        System.IO.File.WriteAllText(ReplayPath(DEFAULT_REPLAYNAME), JsonUtility.ToJson(this));
    }

    /// <summary>
    /// The named recording, or null when there is none.
    /// </summary>
    public static BattleRecorder Load(string replayName)
    {
        var path = ReplayPath(replayName);
        return System.IO.File.Exists(path) ? JsonUtility.FromJson<BattleRecorder>(System.IO.File.ReadAllText(path)) : null;
    }

    private static string ReplayPath(string replayName)
    {
        return System.IO.Path.Combine(Application.persistentDataPath, replayName + ".json");
    }

    /// <summary>
    /// Returns null and starts nothing when the file is missing. The coroutine runs on GameManager
    /// because the recorder is not a MonoBehaviour.
    /// </summary>
    public static BattleRecorder LoadReplay(string fileName = DEFAULT_REPLAYNAME)
    {
        BattleRecorder recorder = Load(fileName);

        if (recorder != null)
        {
            GameManager.instance.StartCoroutine(recorder.PlayReplay());
        }

        return recorder;
    }

    private IEnumerator PlayReplay()
    {
        // Set before entering gameplay, so that Enter neither reseeds nor records, and Save skips
        // writing while the recorded shots play.
        isPlayingReplay = true;
        GameManager gameManager = GameManager.instance;
        gameManager.mode = mode;
        if(top!=null)
            gameManager.TopPlayer.PlayerProps = top;
        if(bottom!=null)
            gameManager.BottomPlayer.PlayerProps = bottom;
        ArenaSkinManager.instance.SetSkinById(ArenaSkinId);
        RowsGenerator.Random = Random;
        GameManager.instance.Pvp = true;

        GameStateManager.GoToState(GameStateType.PlayingGameplay);

        // On each frame, the next recorded shot is taken only when the current player is the one
        // who made it and is waiting to shoot; the shot fires after a one-second pause. Leaving
        // the gameplay state ends the loop early.
        int move = 0;
        while (move < shoots.Count)
        {
            Shoot shoot = shoots[move];
            if (gameManager.currentPlayer.Type == shoot.player && gameManager.currentPlayer.shootHandler.Status == ShootHandler.ShootStatus.WaitingForShoot)
            {
                yield return new WaitForSeconds(1f);
                if (GameStateManager.Current.Type != GameStateType.PlayingGameplay)
                {
                    break;
                }
                gameManager.currentPlayer.shootHandler.MakeLocalShoot(shoot.angle);
                move++;
            }
            yield return 0;
            if (GameStateManager.Current.Type != GameStateType.PlayingGameplay)
            {
                break;
            }
        }

        isPlayingReplay = false;
        Debug.Log($"Replay has ended");
    }
}
