using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.GameModels;
using Assets.Scripts.Multiplayer;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using GameModel = Assets.Scripts.GameModels.Game;
using Events = BattleBreakGameClient.GameEvents;

/// <summary>
/// Online play on the in-process realtime server: the game's own client against scripted
/// opponents (plain realtime clients, as a second copy of the game would be on the server).
/// </summary>
public class OnlineTests
{
	[Fact]
	public void A_lone_search_can_be_cancelled_and_otherwise_ends_in_a_bot_match()
	{
		Search();
		Game.Command("click UIScreenSearchingOpponent.OnCancelClick");
		// Cancelling disposes NetworkGame as well as going back to the menu.
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu && NetworkGame.instance == null, 5));

		Game.Command("click UIScreenMainMenu.OnPlayClick rookie");
		Assert.True(Game.RunUntil(() => NetworkGame.instance.client.CurrentRoom.IsMatchmakingRoom, 5));
		var client = NetworkGame.instance.client;
		// With nobody joining, the search falls back to a bot match within 20 s and disconnects
		// from the server.
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == GameManager.GameState.game, 20));
		Assert.False(GameManager.instance.GameLogic is OnlineGameLogic);
		Assert.Equal(ClientState.Disconnected, client.State);
	}

	[Fact]
	public void Two_players_are_paired_and_aims_shots_emotes_and_the_board_reach_the_other_side()
	{
		var peer = Match();
		var local = GameManager.instance.LocalPlayer;
		Assert.True(local.HasTurn);

		Game.Command("drag 540 700 500 300 30");
		Assert.True(Game.RunUntil(() => peer.Got(Events.Move) && peer.Got(Events.Shoot), 2));
		// The turn ends here and the board goes to the room with the turn handed over.
		Assert.True(Game.RunUntil(() => peer.CurrentRoom.CustomProperties["game"] is GameModel g && g.currentPlayer == PlayerType.Top, 30));
		Assert.Equal(local.Enemy, GameManager.instance.currentPlayer);

		// The peer's emote and shot must show up on the local game as the enemy's.
		peer.OpRaiseEvent(Events.Message, "Text.Emoticon.Hello", true, RaiseEventOptions.Default);
		peer.OpRaiseEvent(Events.Shoot, 80f, true, RaiseEventOptions.Default);
		Assert.True(Game.RunUntil(() => local.Enemy.shootHandler.Status != ShootState.canShoot && local.Enemy.Info.ShowEmoticon, 2));
	}

	[Fact]
	public void Quitting_lets_the_opponent_win_and_leaves_the_server()
	{
		var peer = Match();
		var client = NetworkGame.instance.client;
		Game.Command("click UIScreenInGame.OnShowInGameDropDownPanelClick");
		Game.Command("click InGameDropDownPanel.OnExitButtonClick");
		Game.Command("click UIWindowConfirmation.OnOkClick");
		Assert.True(Game.RunUntil(() => peer.Got(Events.LetOpponentWin) && Game.Screen() == UIScreenId.MainMenu, 5));
		Assert.True(Game.RunUntil(() => NetworkGame.instance == null && peer.CurrentRoom.Players.Count == 1, 5));
		Assert.Equal(ClientState.Disconnected, client.State);
	}

	[Fact]
	public void The_opponent_leaving_gives_the_local_player_the_win_and_a_decline_on_the_rematch()
	{
		var peer = Match();
		peer.OpLeaveRoom();
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == GameManager.GameState.gameover, 5));
		Assert.True(GameManager.instance.LocalPlayer.Info.IsWinner);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResult), 20));
		Assert.Equal(BattleBreakGameClient.Rematch.No, NetworkGame.instance.remotePlayer.Info.Rematch);
	}

	[Fact]
	public void A_rematch_both_want_starts_a_new_match_in_the_same_room()
	{
		var peer = Match();
		var room = peer.CurrentRoom.Name;
		GameManager.instance.GameOver(GameManager.instance.LocalPlayer.Type, GameResultType.Loser);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResult), 20));
		// The click is repeated on every checked frame until the peer sees a player with PlayAgain
		// set to 1.
		Assert.True(Game.RunUntil(() => { Game.Window<UIWindowGameResult>(UIWindowId.GameResult).OnRematchButtonClick(); return peer.CurrentRoom.Players.Values.Any(p => (p.CustomProperties["PlayAgain"] as byte?) == 1); }, 5));
		peer.LocalPlayer.SetCustomProperties(new Hashtable { { "PlayAgain", (byte)BattleBreakGameClient.Rematch.Yes } });
		// gameInRow counts the matches after the first in this room, so 1 is the rematch.
		Assert.True(Game.RunUntil(() => NetworkGame.instance.gameInRow == 1 && GameManager.instance.gameState == GameManager.GameState.game, 10));
		Assert.Equal(room, NetworkGame.instance.client.CurrentRoom.Name);
	}

	[Fact]
	public void Pairing_takes_the_nearest_level_and_waits_while_the_gap_is_five_or_more()
	{
		Search();
		// A fresh player is level 1, so level 6 is a gap of 5 and the two are not paired.
		var far = new Peer("far", 6);
		far.Join(NetworkGame.instance.client.CurrentRoom.Name);
		Game.Run(1);
		Assert.Equal(2, far.CurrentRoom.Players.Count);
		Assert.False(far.Got(Events.MatchFound));

		// Level 3 is a gap of 2, so this peer is paired ahead of the one at level 6.
		var near = new Peer("near", 3);
		near.Join(far.CurrentRoom.Name);
		Assert.True(Game.RunUntil(() => near.Got(Events.MatchFound), 3));
		// Half a second more shows the far peer is still left out after the pairing.
		Game.Run(0.5f);
		Assert.False(far.Got(Events.MatchFound));
	}

	[Fact]
	public void A_silent_connection_is_shown_in_the_match_and_cleared_when_data_comes_again()
	{
		Match();
		var client = NetworkGame.instance.client;
		// A real sleep of 1.6 s sends no frames and moves no game time, so the connection looks
		// silent.
		System.Threading.Thread.Sleep(1600);
		client.CheckConnection();
		Assert.False(GameManager.instance.GameLogic.IsConnectionValid);
		// Six frames are enough for data to arrive and clear the flag.
		Game.Run(0.1f);
		Assert.True(GameManager.instance.GameLogic.IsConnectionValid);
	}

	[Fact]
	public void Boards_moves_and_positions_come_out_of_the_serializers_as_they_went_in()
	{
		Game.StartInMenu();
		GameManager.instance.PlayWithBot();
		Assert.True(Game.RunUntil(() => Rows(GameManager.instance.GameLogic.Game) > 0));
		var game = GameManager.instance.GameLogic.Game;
		// A value the game would not set by itself, so it checks that floats survive the round
		// trip.
		game.lastTurnStarted = 12.5f;
		var back = (GameModel)CustomTypes.DeserializeGame(CustomTypes.SerializeGame(game));
		Assert.True(back.Equals(game) && Rows(back) == Rows(game));
		Assert.Equal((game.CurrentWave, game.currentPlayer, 12.5f), (back.CurrentWave, back.currentPlayer, back.lastTurnStarted));

		var move = new NetworkMove { angle = 12.5f, distance = 2f, inZone = true, isdraging = true };
		var m = (NetworkMove)CustomTypes.DeserializeNetworkMove(CustomTypes.SerializeNetworkMove(move));
		Assert.Equal((12.5f, 2f, true, true), (m.angle, m.distance, m.inZone, m.isdraging));

		var v = new Vector3(1.5f, -2f, 3f);
		Assert.Equal(v, (Vector3)CustomTypes.DeserializeVector3(CustomTypes.SerializeVector3(v)));
	}

	// --- helpers ---

	private static readonly List<Peer> Peers = new List<Peer>();

	static OnlineTests()
	{
		// Every engine frame also services the peers; a copy is iterated so the list can change
		// without breaking the loop.
		EngineLoop.OnFrame += () => { foreach (var p in Peers.ToList()) p.Service(); };
	}

	/// <summary>A fresh player in the menu, on a fresh server, searching in the first arena.</summary>
	private static void Search()
	{
		// Old peers are dropped and the server is replaced, so no room from an earlier test is
		// left behind.
		foreach (var p in Peers) p.Disconnect();
		Peers.Clear();
		RealtimeServer.RealtimeServerCore.Shared = new RealtimeServer.RealtimeServerCore();
		GameLogic.FireFirstMatch = false;
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnPlayClick rookie");
		Assert.Equal(UIScreenId.SearchingOpponent, Game.Screen());
		Assert.True(Game.RunUntil(() => NetworkGame.instance.client.CurrentRoom.IsMatchmakingRoom, 5));
	}

	/// <summary>
	/// An opponent (level 10, too far for the game to pair) joins the matchmaking room and pairs
	/// the two into a room whose seed lets the game's player (master, bottom) begin.
	/// </summary>
	private static Peer Match()
	{
		Search();
		var client = NetworkGame.instance.client;
		var peer = new Peer("opponent", 10);
		peer.Join(client.CurrentRoom.Name);
		Assert.True(Game.RunUntil(() => peer.CurrentRoom.Players.Count == 2, 5));
		// Tries match-0, match-1 and so on, and takes the first whose hash of name + "_0" is even.
		var room = Enumerable.Range(0, 99).Select(i => "match-" + i).First(n => (Fnv(n + "_0") & 1) == 0);
		// Sent only to the game's client, so the peer does not act on it itself.
		peer.OpRaiseEvent(Events.MatchFound, new Hashtable { { Events.MatchFound, room } }, true,
			new RaiseEventOptions { TargetActors = new[] { client.LocalPlayer.ID } });
		Assert.True(Game.RunUntil(() => client.CurrentRoom.Name == room, 5));
		peer.Join(room);
		var screen = UIScreenManager.instance.GetScreen<UIScreenSearchingOpponent>(UIScreenId.SearchingOpponent);
		Assert.True(Game.RunUntil(() => screen.IsOpponentFound && Game.Screen() == UIScreenId.SearchingOpponent, 5));
		Assert.Equal("opponent L10", screen.OpponentInfo.Name + " L" + screen.OpponentInfo.Level);
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == GameManager.GameState.game, 10));
		return peer;
	}

	private static int Rows(GameModel g) => g.TopPlayer.Board.Rows.Count + g.BottomPlayer.Board.Rows.Count;

	private static int Fnv(string text)
	{
		// 32-bit FNV-1a; unchecked lets the multiplication wrap, and the cast to int keeps the low
		// bit the parity test reads.
		uint hash = 2166136261;
		foreach (char c in text)
			hash = unchecked((hash ^ c) * 16777619);
		return (int)hash;
	}

	/// <summary>A second player: a plain realtime client that joins a named room and records the events it gets.</summary>
	private sealed class Peer : LoadBalancingClient
	{
		public readonly List<EventData> Events = new List<EventData>();
		private string _target;

		/// <summary>
		/// The same app id and version as the game, so the peer reaches the same server.
		/// </summary>
		public Peer(string id, int level) : base(null, BattleBreakGameClient.PhotonAppId, ZenleRix.Singleton<BuildInfo>.instance.ReleaseVersion)
		{
			AuthValues = new AuthenticationValues { AuthType = CustomAuthenticationType.Custom };
			AuthValues.AddAuthParameter("username", id);
			AuthValues.AddAuthParameter("token", "token");
			// Without the lobby, the peer goes straight from authentication to the room.
			AutoJoinLobby = false;
			LocalPlayer.SetCustomProperties(new PlayerProps { PlayfabId = id, Name = id, Level = level }.ToHashTable());
			Peers.Add(this);
		}

		/// <summary>Connects, or leaves the current room; on the master it joins (or creates) the room.</summary>
		public void Join(string room)
		{
			_target = room;
			// After leaving, the client returns to the master and authenticates again, where the
			// join below runs.
			if (CurrentRoom == null)
				ConnectToRegionMaster("eu");
			else
				OpLeaveRoom();
		}

		public bool Got(byte code) => Events.Any(e => e.Code == code);

		public override void OnOperationResponse(OperationResponse response)
		{
			base.OnOperationResponse(response);
			if (response.OperationCode == OperationCode.Authenticate && response.ReturnCode == 0 && _target != null)
				OpJoinOrCreateRoom(_target, new RoomOptions { MaxPlayers = 0 });
		}

		public override void OnEvent(EventData photonEvent)
		{
			base.OnEvent(photonEvent);
			// Every event is kept, including the ones the base class handles.
			Events.Add(photonEvent);
		}
	}
}
