using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Managers;
using Assets.ZenleRix;
using PlayFab.StandIn;
using UnityEngine;
using Xunit;

/// <summary>Facebook sign-in and link, the friends window, invites, challenges and their pop-ups, Google Play.</summary>
public class FriendsTests : IDisposable
{
	/// <summary>
	/// xUnit calls this after each test, so the next test starts signed out of Facebook and Google
	/// Play.
	/// </summary>
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_FB_USER", null);
		Facebook.Unity.FB.LogOut();
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
	}

	[Fact]
	public void Linking_Facebook_from_the_loading_screen_credits_the_reward_once_and_later_runs_sign_in_with_Facebook()
	{
		// The first run uses a new backend, so Bob's account is new.
		var bob = SignIn("Bob", newBackend: true);
		var user = UserProfileManager.instance.CurrentUser;
		Assert.True(user.FacebookLinked);
		Assert.True(Game.RunUntil(() => user.Data.FBRewardUsed));
		// Kept to show the second sign-in does not pay the link reward again.
		int gems = (int)user.Inventory.HardCurrency;
		string id = user.PlayFabId;

		// Same device folder: the stored login is used and nothing is clicked.
		SignIn("Bob", device: bob);
		user = UserProfileManager.instance.CurrentUser;
		Assert.Equal(PlayFabLoginCalls.LoginPathways.facebook, PlayFabLoginCalls.LoginMethodUsed);
		Assert.Equal(id, user.PlayFabId);
		// Only the first word of the display name is compared.
		Assert.Equal("Bob", user.DisplayName.Split(' ')[0]);
		Assert.Equal(gems, (int)user.Inventory.HardCurrency);

		Game.Command("click UIScreenMainMenu.OnSettingsClick");
		Game.Command("click UIWindowSettings.OnFacebookLogoutClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.Loading && !LoginManager.instance.UseFacebookToLogin && !Facebook.Unity.FB.IsLoggedIn));
	}

	[Fact]
	public void Friends_window_lists_the_friend_and_invitables_marks_invites_until_they_expire_and_an_offline_challenge_pops_up_at_the_friends_next_sign_in()
	{
		var bob = SignIn("Bob", newBackend: true);
		// Alice invited Dan four minutes ago (expired) and Anna one minute ago.
		SignIn("Alice", invitations: new Dictionary<string, int> { { "Dan Reed", 4 }, { "Anna Kowalska", 1 } });
		var friends = FacebookFriendsManager.instance;
		// A push timestamp from the last minute shows that the online broadcast was sent.
		Assert.True(Game.RunUntil(() => UserProfile().Settings.PushMessages > DateTime.UtcNow.AddMinutes(-1)), "online broadcast");

		Game.Command("click UIScreenMainMenu.OnFriendsClick");
		Assert.True(Game.RunUntil(() => Game.Window<UIWindowFacebookFriends>(UIWindowId.FacebookFriends).IsInitialized));
		Assert.Equal(new[] { "Bob Stone" }, friends.FriendItems.Select(f => f.Name));
		Assert.Equal(new[] { "Anna Kowalska", "Beatriz Costa", "Dan Reed" }, friends.InvitableFriendItems.Select(f => f.Name));
		// Only Anna's one-minute invite still counts; Dan's four-minute one has expired.
		Assert.Equal(new[] { true, false, false }, friends.InvitableFriendItems.Select(f => f.Invited));

		// Item indexes count installed friends first: 0 is Bob, 1 Anna, 2 Beatriz, the invitable
		// at index 1.
		Game.Command("click FriendItem[2].OnInviteClick");
		Assert.True(Game.RunUntil(() => friends.InvitableFriendItems[1].Invited));
		Game.Command("click UIWindowFacebookFriends.OnInviteAllButtonClick");
		Assert.True(Game.RunUntil(() => friends.InvitableFriendItems.All(f => f.Invited)));
		// Every row's picture loads from the address Facebook answers.
		Assert.True(Game.RunUntil(() => friends.FriendItems.Concat(friends.InvitableFriendItems).All(f => f.Picture != null), 5));
		// The search field keeps the names that start with what was typed; nothing typed shows them all.
		Game.Command("type B");
		// true also searches inactive children.
		var list = Game.Window<UIWindowFacebookFriends>(UIWindowId.FacebookFriends).GetComponentInChildren<FriendRecycledList>(true);
		// The filtered lists are private fields, read here by reflection.
		Func<string, IEnumerable<string>> shown = field => ((List<FriendItem>)typeof(FriendRecycledList).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list)).Select(f => f.Name);
		// "B" keeps Bob Stone and Beatriz Costa; Anna and Dan start with other letters.
		Assert.Equal(new[] { "Bob Stone" }, shown("_installedFriendsData"));
		Assert.Equal(new[] { "Beatriz Costa" }, shown("_invitableFriendsData"));
		// Typing nothing clears the filter.
		Game.Command("type");
		Assert.Equal(3, shown("_invitableFriendsData").Count());

		Game.Command("click FriendItem[0].OnChallengeClick");
		Game.Command("click UIWindowArenaChallenge.OnPlayClick");
		// Once sent, the same friend cannot be challenged again straight away.
		Assert.False(friends.FriendItems[0].CanChallenge);
		// Bob is not running, so the challenge has to be stored; this second lets that finish.
		Game.Run(1);

		SignIn("Bob", device: bob);
		var popUp = Game.Window<UIWindowArenaChallengePopUp>(UIWindowId.ArenaChallengePopUp);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.ArenaChallengePopUp) && popUp.Text.Contains("Alice") && popUp.Text.Contains("offline")));
	}

	[Fact]
	public void An_online_friend_shows_online_gets_the_challenge_at_once_and_accepting_and_confirming_starts_both_in_one_room()
	{
		var bob = AliceWithBob(out string aliceId);
		// Step services Bob's connection and returns true, so it can lead each condition.
		Assert.True(Game.RunUntil(() => bob.Step() && FacebookFriendsManager.instance.FriendItems[0].IsOnline));
		Assert.Equal(1, UIScreenManager.instance.GetScreen<UIScreenMainMenu>(UIScreenId.MainMenu).FacebookOnlineFriendsCount);

		Game.Command("click UIScreenMainMenu.OnFriendsClick");
		Assert.True(Game.RunUntil(() => Game.Window<UIWindowFacebookFriends>(UIWindowId.FacebookFriends).IsInitialized));
		Game.Command("click FriendItem[0].OnChallengeClick");
		Game.Command("click UIWindowArenaChallenge.OnPlayClick");
		// An event with code 10 reaches Bob after Alice's challenge.
		Assert.True(Game.RunUntil(() => bob.Step() && bob.Got(10) != null));
		Assert.Equal("rookie", bob.Got(10)["arena"]);

		bob.Send(11, aliceId, "rookie");
		var popUp = Game.Window<UIWindowArenaChallengePopUp>(UIWindowId.ArenaChallengePopUp);
		// The name is in bold, so the tags are removed before matching.
		Assert.True(Game.RunUntil(() => bob.Step() && Game.IsOpen(UIWindowId.ArenaChallengePopUp) && popUp.Text.Replace("<b>", "").Replace("</b>", "").Contains("Bob accepted")));
		Game.Command("click UIWindowArenaChallengePopUp.OnAcceptChallengeClick");
		// Confirming sends Bob an event with code 12.
		Assert.True(Game.RunUntil(() => bob.Step() && bob.Got(12) != null));
		Assert.Equal(ZenleRix.GameStateType.SearchingOpponent, ZenleRix.GameStateManager.Current.Type);
		Assert.True(NetworkGame.instance.client.IsChallengeMatch);
		// Disconnected so Bob's connection does not outlive the test.
		bob.Disconnect();
	}

	[Fact]
	public void A_challenge_match_started_in_an_arena_this_build_lacks_searches_in_the_current_arena()
	{
		var bob = AliceWithBob(out string aliceId);
		Assert.True(Game.RunUntil(() => bob.Step() && FacebookFriendsManager.instance.FriendItems[0].IsOnline));
		// Bob's newer build has an arena Alice's lacks.
		bob.Send(12, aliceId, "legend", "challenge-room");
		Assert.True(Game.RunUntil(() => bob.Step() && ZenleRix.GameStateManager.Current.Type == ZenleRix.GameStateType.SearchingOpponent, 5));
		Assert.Equal("rookie", ArenaManager.instance.CurrentArena.Id);
		bob.Disconnect();
	}

	[Fact]
	public void A_hidden_friend_gets_no_live_challenge_but_the_start_of_one_they_accepted()
	{
		var bob = AliceWithBob(out string aliceId, bobVisible: false);
		// A hidden Bob never shows as online, so the wait is for his join instead.
		Assert.True(Game.RunUntil(() => bob.Step() && bob.State == ExitGames.Client.Photon.LoadBalancing.ClientState.Joined));
		Game.Run(1);
		Assert.False(FacebookFriendsManager.instance.FriendItems[0].IsOnline);

		Game.Command("click UIScreenMainMenu.OnFriendsClick");
		Assert.True(Game.RunUntil(() => Game.Window<UIWindowFacebookFriends>(UIWindowId.FacebookFriends).IsInitialized));
		Game.Command("click FriendItem[0].OnChallengeClick");
		Game.Command("click UIWindowArenaChallenge.OnPlayClick");
		// The condition is always false: it services Bob for the full 2 s and its result is
		// ignored.
		Game.RunUntil(() => bob.Step() && false, 2);
		// Nothing reached the hidden friend live.
		Assert.Null(bob.Got(10));

		// Bob accepts the challenge that reached him by push.
		bob.Send(11, aliceId, "rookie");
		var popUp = Game.Window<UIWindowArenaChallengePopUp>(UIWindowId.ArenaChallengePopUp);
		Assert.True(Game.RunUntil(() => bob.Step() && Game.IsOpen(UIWindowId.ArenaChallengePopUp) && popUp.Text.Contains("accepted")));
		Game.Command("click UIWindowArenaChallengePopUp.OnAcceptChallengeClick");
		Assert.True(Game.RunUntil(() => bob.Step() && bob.Got(12) != null));
		bob.Disconnect();
	}

	[Fact]
	public void A_cant_play_notice_from_a_pop_ups_button_stays_for_its_pop_up_time()
	{
		var bob = AliceWithBob(out string aliceId);
		Assert.True(Game.RunUntil(() => bob.Step() && FacebookFriendsManager.instance.FriendItems[0].IsOnline));
		bob.Send(10, aliceId, "rookie");
		var popUp = Game.Window<UIWindowArenaChallengePopUp>(UIWindowId.ArenaChallengePopUp);
		Assert.True(Game.RunUntil(() => bob.Step() && Game.IsOpen(UIWindowId.ArenaChallengePopUp) && popUp.Text.Contains("challenges you")));
		// Bob is gone when Alice accepts.
		bob.Disconnect();
		Game.Command("click UIWindowArenaChallengePopUp.OnAcceptChallengeClick");
		// Two seconds later the pop-up must still be open with the notice.
		Game.Run(2);
		Assert.True(Game.IsOpen(UIWindowId.ArenaChallengePopUp));
		Assert.Contains("can't play", popUp.Text);
	}

	[Fact]
	public void With_no_challenges_stored_the_friends_last_login_still_arrives()
	{
		SignIn("Bob", newBackend: true);
		var alice = SignIn("Alice");
		// The Challenges key is removed from Alice's read-only data.
		EditAccount(UserProfile().PlayFabId, a => a.ReadOnlyData.Remove("Challenges"));
		SignIn("Alice", device: alice);
		// Bob's last login, from the test's start, is within the last hour.
		Assert.True(Game.RunUntil(() => FacebookFriendsManager.instance.FriendItems[0].LastOnlineTime > DateTime.UtcNow.AddHours(-1), 5));
	}

	[Fact]
	public void A_stored_challenge_from_a_player_not_among_the_friends_is_dropped_and_a_friends_challenge_still_pops_up()
	{
		SignIn("Bob", newBackend: true);
		string bobId = UserProfile().PlayFabId;
		var alice = SignIn("Alice");
		string aliceId = UserProfile().PlayFabId;
		// A stored challenge from an id that is not among Alice's friends.
		EditAccount(aliceId, a => a.ReadOnlyData["Challenges"] = "[{\"PlayerId\":\"0000000000000000\",\"ArenaId\":\"rookie\",\"CreatedAt\":\"" + DateTime.UtcNow.ToString("o") + "\"}]");
		SignIn("Alice", device: alice);
		// The push is queued only once the lobby is joined and a push token is known.
		Assert.True(Game.RunUntil(() => Assets.Scripts.Multiplayer.NetworkManager.instance.FriendsClient.IsConnectedToLobby && Backend.GetAccount(aliceId).PushDeviceToken != null));
		EditAccount(aliceId, a => a.PendingPushes.Add(new PendingPush { Message = "Bob challenges you!", Data = { { "FromId", bobId }, { "ArenaId", "rookie" } } }));
		var popUp = Game.Window<UIWindowArenaChallengePopUp>(UIWindowId.ArenaChallengePopUp);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.ArenaChallengePopUp) && popUp.Text.Contains("Bob") && popUp.Text.Contains("offline"), 10));
	}

	[Fact]
	public void An_invitation_saved_in_another_culture_still_expires()
	{
		var alice = SignIn("Alice", newBackend: true);
		var culture = CultureInfo.CurrentCulture;
		try
		{
			// Dan was invited four minutes ago (expired) on a phone set to Thai.
			CultureInfo.CurrentCulture = new CultureInfo("th-TH");
			var invitation = new InvitationLog.Invitation { Names = new[] { "Dan Reed" }, invitationTime = DateTime.UtcNow.AddMinutes(-4) };
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			PlayerPrefs.SetString("FB_INVITATIONS", JsonUtility.ToJson(new InvitationLog.InvitationContainer { invitations = new List<InvitationLog.Invitation> { invitation } }));
			SignIn("Alice", device: alice);
			Assert.True(Game.RunUntil(() => FacebookFriendsManager.instance.InvitableFriendsInitialized, 5));
			Assert.False(FacebookFriendsManager.instance.InvitableFriendItems.Single(f => f.Name == "Dan Reed").Invited);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void The_friends_window_searched_before_Facebook_was_linked_shows_every_friend_when_opened_after()
	{
		SignIn("Bob", newBackend: true);
		// Set before the start, so the later link signs in as Alice.
		Environment.SetEnvironmentVariable("GAME_FB_USER", "Alice");
		// Keeps the backend, so Bob's account is still there.
		Game.StartInMenu(newBackend: false);
		Game.Command("click UIScreenMainMenu.OnFriendsClick");
		// The search is typed before Facebook is linked.
		Game.Command("type B");
		Game.Command("click UIWindowFacebookFriends.OnBackButtonClick");
		Game.Command("click UIScreenMainMenu.OnFacebookLoginClick");
		Game.Command("click UIWindowFacebookLogin.OnButtonClick");
		Assert.True(Game.RunUntil(() => FacebookFriendsManager.instance.FriendsInitialized && FacebookFriendsManager.instance.InvitableFriendsInitialized));

		Game.Command("click UIScreenMainMenu.OnFriendsClick");
		var window = Game.Window<UIWindowFacebookFriends>(UIWindowId.FacebookFriends);
		Assert.True(Game.RunUntil(() => window.IsInitialized));
		var shown = window.GetComponentsInChildren<Foundation.Databinding.BindingContext>().Select(c => c.DataInstance).OfType<FriendItem>();
		// The earlier "B" filter is gone: installed friends come first, then every invitable one.
		Assert.Equal(new[] { "Bob Stone", "Anna Kowalska", "Beatriz Costa", "Dan Reed" }, shown.Select(f => f.Name));
	}

	[Fact]
	public void A_challenge_started_over_the_result_window_leaves_the_next_result_window_one_back_handler()
	{
		var bob = AliceWithBob(out string aliceId);
		Assert.True(Game.RunUntil(() => bob.Step() && FacebookFriendsManager.instance.FriendItems[0].IsOnline));
		GameManager.instance.PlayWithBot();
		LoseToTheResultWindow();
		bob.Send(11, aliceId, "rookie");
		var popUp = Game.Window<UIWindowArenaChallengePopUp>(UIWindowId.ArenaChallengePopUp);
		Assert.True(Game.RunUntil(() => bob.Step() && Game.IsOpen(UIWindowId.ArenaChallengePopUp) && popUp.Text.Contains("accepted")));
		Game.Command("click UIWindowArenaChallengePopUp.OnAcceptChallengeClick");
		Assert.True(Game.RunUntil(() => bob.Step() && Game.Screen() == UIScreenId.SearchingOpponent));
		bob.Disconnect();
		Game.Command("click UIScreenSearchingOpponent.OnPlayWithBotClick");
		LoseToTheResultWindow();
		int menus = 0;
		// Subscribed only now, so only the Back click below is counted.
		ZenleRix.GameStateManager.instance.onStateChanged += state => menus += state == ZenleRix.GameStateType.MainMenu ? 1 : 0;
		Game.Command("click UIWindowGameResult.OnBackButtonClick");
		// Exactly one move to the main menu.
		Assert.Equal(1, menus);
	}

	[Fact]
	public void Google_Play_signs_out_from_the_profile_and_links_again_from_the_menu()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut(); // as a new process starts
		Game.StartInMenu();
		var login = LoginManager.instance;
		Game.Command("click UIScreenMainMenu.OnAvatarClick");
		Game.Command("click UIWindowUserProfile.OnGooglePlaySignOutClick");
		Assert.False(login.UseGooglePlayServices);
		// Cleared by hand, so the relink below must set it again.
		UserProfile().GooglePlayLinked = false;

		Game.Command("key Escape");
		Game.Command("click UIScreenMainMenu.OnPlayServicesClick");
		Assert.True(Game.RunUntil(() => login.UseGooglePlayServices && UserProfile().GooglePlayLinked));
	}

	[Fact]
	public void Friends_sort_online_first_then_by_name_and_pop_ups_come_by_priority_then_in_order()
	{
		var items = new List<FriendItem>
		{
			new FriendItem { Name = "Cid" }, new FriendItem { Name = "Bea", IsOnline = true },
			new FriendItem { Name = "Abe" }, new FriendItem { Name = "Dan", IsOnline = true }
		};
		// Online first, then by name: Bea and Dan, then Abe and Cid.
		items.BubbleSort();
		Assert.Equal("Bea Dan Abe Cid", string.Join(" ", items.Select(i => i.Name)));

		// The int is the priority: the lowest comes out first, and equal priorities keep their
		// order.
		var queue = new PriorityQueue<int, string>();
		queue.Enqueue("online", 3);
		queue.Enqueue("challenge 1", 1);
		queue.Enqueue("cant play", -1);
		queue.Enqueue("challenge 2", 1);
		// A removed item never comes out, whatever its priority.
		queue.Remove(s => s == "online");
		Assert.Equal("cant play", queue.Dequeue());
		Assert.Equal("challenge 1", queue.Dequeue());
		Assert.Equal("challenge 2", queue.Dequeue());
		Assert.True(queue.IsEmpty());
	}

	private static void EditAccount(string playFabId, Action<Account> edit)
	{
		// The edit runs inside one transaction and is committed after it returns.
		using (var tx = new BackendTransaction(Backend.Folder))
		{
			edit(tx.Get(playFabId));
			tx.Commit();
		}
	}

	private static Assets.Scripts.User.UserProfile UserProfile()
	{
		return UserProfileManager.instance.CurrentUser;
	}

	/// <summary>
	/// Starts as a Facebook test user: with no device, a new guest who links Facebook on the
	/// loading screen; with a device, a later run that signs in with the stored login. Returns the
	/// device folder.
	/// </summary>
	private static string SignIn(string fbUser, string device = null, bool newBackend = false, Dictionary<string, int> invitations = null)
	{
		// Picks the Facebook test user for this run.
		Environment.SetEnvironmentVariable("GAME_FB_USER", fbUser);
		Facebook.Unity.FB.LogOut();
		if (device != null)
			Game.DeviceDir = device;
		// A new device folder is made only when none is given.
		Game.Start(newDevice: device == null, newBackend: newBackend);
		Assert.True(Game.RunUntil(() => GameManager.instance.IsInitialized));
		// Written after the start and before the link, when the invites are read.
		if (invitations != null)
			PlayerPrefs.SetString("FB_INVITATIONS", JsonUtility.ToJson(new InvitationLog.InvitationContainer
			{
				invitations = invitations.Select(i => new InvitationLog.Invitation { Names = new[] { i.Key }, invitationTime = DateTime.UtcNow.AddMinutes(-i.Value) }).ToList()
			}));
		// Marks the tutorial as done, so the run reaches the main menu.
		UserProfile().Settings.TutorialEnded = 1;
		// Only a new guest links by clicking; a later run signs in with the stored login.
		if (device == null)
			Game.Command("click UIScreenLoading.OnLoginWithFacebookClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu && UserProfile().FacebookLinked));
		Assert.True(Game.RunUntil(() => FacebookFriendsManager.instance.FriendsInitialized));
		return Game.DeviceDir;
	}

	private static void LoseToTheResultWindow()
	{
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == GameManager.GameState.game, 40));
		GameManager.instance.GameOver(GameManager.instance.LocalPlayer.Type, GameResultType.Loser);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResultMessage)));
		Game.Command("click UIWindowGameResultMessage.OnCloseButtonClick");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResult)));
	}

	/// <summary>Alice signed in after Bob's first run, and Bob's friends connection from another copy of the game.</summary>
	private static FriendCopy AliceWithBob(out string aliceId, bool bobVisible = true)
	{
		SignIn("Bob", newBackend: true);
		string bobId = UserProfile().PlayFabId;
		SignIn("Alice");
		aliceId = UserProfile().PlayFabId;
		return new FriendCopy(bobId, bobVisible);
	}

	/// <summary>The friends connection of another copy of the game, signed in as a friend.</summary>
	private class FriendCopy : ExitGames.Client.Photon.LoadBalancing.LoadBalancingClient
	{
		private readonly string _id;
		private readonly Dictionary<byte, ExitGames.Client.Photon.Hashtable> _got = new Dictionary<byte, ExitGames.Client.Photon.Hashtable>();

		/// <summary>
		/// The same app id and release version as the game, so both reach the same lobby room name.
		/// </summary>
		public FriendCopy(string playFabId, bool visible = true) : base(null, BattleBreakGameClient.PhotonAppId, ZenleRix.Singleton<BuildInfo>.instance.ReleaseVersion)
		{
			_id = playFabId;
			// Custom authentication with the PlayFab id as the username.
			AuthValues = new ExitGames.Client.Photon.LoadBalancing.AuthenticationValues { AuthType = ExitGames.Client.Photon.LoadBalancing.CustomAuthenticationType.Custom };
			AuthValues.AddAuthParameter("username", playFabId);
			AuthValues.AddAuthParameter("token", "t");
			// It joins its own room, below, instead of a lobby.
			AutoJoinLobby = false;
			// pfid lets Send find a player; visible decides whether Bob shows as online.
			LocalPlayer.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "pfid", playFabId }, { "visible", visible } });
			ConnectToRegionMaster(Assets.Scripts.Multiplayer.NetworkManager.instance.CurrentGameRegion);
		}

		public bool Step() { Service(); return true; }

		/// <summary>
		/// The last content per event code, or null if none came.
		/// </summary>
		public ExitGames.Client.Photon.Hashtable Got(byte code) { return _got.TryGetValue(code, out var c) ? c : null; }

		public void Send(byte code, string to, string arena, string room = null)
		{
			// First throws if the target is not in the room.
			var target = CurrentRoom.Players.Values.First(p => p.CustomProperties["pfid"] as string == to);
			OpRaiseEvent(code, new ExitGames.Client.Photon.Hashtable { { "from", _id }, { "arena", arena }, { "room", room } }, true,
				new ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions { TargetActors = new[] { target.ID } });
		}

		public override void OnOperationResponse(ExitGames.Client.Photon.OperationResponse response)
		{
			base.OnOperationResponse(response);
			// Once authenticated on the master server, it joins the version's friends room;
			// MaxPlayers 0 sets no player limit.
			if (response.OperationCode == ExitGames.Client.Photon.LoadBalancing.OperationCode.Authenticate && response.ReturnCode == 0 && Server == ExitGames.Client.Photon.LoadBalancing.ServerConnection.MasterServer)
				OpJoinOrCreateRoom("FriendsLobby_" + AppVersion, new ExitGames.Client.Photon.LoadBalancing.RoomOptions { MaxPlayers = 0, IsVisible = false }, ExitGames.Client.Photon.LoadBalancing.TypedLobby.Default);
		}

		public override void OnEvent(ExitGames.Client.Photon.EventData photonEvent)
		{
			base.OnEvent(photonEvent);
			if (photonEvent[ExitGames.Client.Photon.LoadBalancing.ParameterCode.CustomEventContent] is ExitGames.Client.Photon.Hashtable content)
				_got[photonEvent.Code] = content;
		}
	}
}
