/*
 * Window for challenging one opponent in an arena the local player has unlocked, exposing the
 * arena list and both players as bindable properties. Initialize must run before OnPlayClick,
 * which reads LocalPlayer, OpponentPlayer and Arenas. Play takes the arena at the scroll snap's
 * current page, then either offers the shop, shows a level hint, or sends the challenge and
 * closes.
 */
using Assets.Scripts.Managers;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Social;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Foundation.Databinding;
using Assets.Scripts.User;



public class UIWindowArenaChallenge : UIWindow
{

    private ObservableList<Arena> _arenas = new ObservableList<Arena>();
    public ObservableList<Arena> Arenas
    {
        get
        {
            return _arenas;
        }
        set
        {
            _arenas = value;
            NotifyProperty("Arenas", value);
        }
    }

    private FriendItem _localPlayer;
    public FriendItem LocalPlayer
    {
        get
        {
            return _localPlayer;
        }
        set
        {
            _localPlayer = value;
            NotifyProperty("LocalPlayer", value);
        }
    }

    private FriendItem _opponentPlayer;
    public FriendItem OpponentPlayer
    {
        get
        {
            return _opponentPlayer;
        }
        set
        {
            _opponentPlayer = value;
            NotifyProperty("OpponentPlayer", value);
        }
    }

    [SerializeField]
    ScrollSnapRect _arenaScrollSnap;

    public void Initialize(FriendItem opponent)
    {
        LocalPlayer = FriendItem.FromUserProfile(UserProfileManager.instance.CurrentUser);
        OpponentPlayer = opponent;

        // Arenas are filtered by the local player's level; existing entries are kept and only
        // missing ones added, so reinitializing never duplicates an arena but also never removes
        // one.
        IEnumerable<Arena> availableArenas =
            (from arena in ArenaManager.instance.Arenas where arena.UnlockLevel <= LocalPlayer.Level select arena);

        foreach (var arena in availableArenas)
        {
            if (!Arenas.Contains(arena))
            {
                Arenas.Add(arena);
            }
        }
    }

    private void OnResponseAction(PlayFabGetPlayerInfoRequest.Response response)
    {
        // Arena levels are overridden with the opponent's level here and restored from the current
        // user's level in Close.
        foreach (var arena in Arenas)
        {
            arena.OverrideLevel(response.Level);
        }
        OpponentPlayer.Level = response.Level;
        OpponentPlayer.SoftCurrency = response.SC;
    }

    public void OnPlayClick(string arenaId = null)
    {
        SoundManager.instance.PlaySound(SoundId.Button_Tap);
        // The page index is used as the list index, so page order must match the Arenas order; the
        // page is also stored as the starting page so the snap reopens on the same arena.
        Arena arena = Arenas[_arenaScrollSnap.GetPage()];
        _arenaScrollSnap.startingPage = _arenaScrollSnap.GetPage();
        if (UserProfileManager.instance.CurrentUser.Inventory.SoftCurrency < arena.EntryFee)
        {
            UIWindowNotEnoughFunds window = UIWindowManager.instance.GetWindow<UIWindowNotEnoughFunds>(UIWindowId.NotEnoughFunds);
            // The callback opens the shop on soft currency packs.
            window.Initialize(false, delegate
            {
                UIWindowShop shop = UIWindowManager.instance.GetWindow<UIWindowShop>(UIWindowId.Shop);
                shop.Initialize(ItemClass.SCPack);
                shop.Open();
            });
            window.Open();
        }
        else
        {
            if (LocalPlayer.Level < arena.UnlockLevel)
            {
                // The level hint is created only while no earlier float text is stored.
                if (_lastFloatText == null)
                {
                    _lastFloatText = UIFloatText.Instantiate(UIScreenManager.instance.GetTopScreenRect());
                    _lastFloatText.Show(Foundation.LocalizationService.Instance.Get("Play.LevelUpPlease"), new Color(0.5f, 0.17578125f, 0.203125f, 0.5f), 200);
                }
            }
            else
            {
				// If the friends client does not send the challenge, a PlayFab request is sent
				// instead.
				if (!NetworkManager.instance.FriendsClient.ChallangeFriend(OpponentPlayer.PlayFabId, arena.Id))
                {
					PlayFabChallengeRequest request = new PlayFabChallengeRequest(OpponentPlayer.PlayFabId, UserProfile.Current.FullFBName, arena.Id, FacebookPlatform.Instance.fbLocalUser.id);
					request.Call();
                }
                BattleBreakGoliath.Instance.ChallengeEvent(BattleBreakGoliath.ChallengeAction.sent);
                // The opponent is marked as not challengeable and a timeout is started before the
                // window closes.
                OpponentPlayer.CanChallenge = false;

				FacebookFriendsManager.instance.FireChallengeTimeout(OpponentPlayer);
                Close();
            }
        }
    }

    UIFloatText _lastFloatText = null;
    public override void Close()
    {
        UserProfile currentUser = UserProfileManager.instance.CurrentUser;
        int level = currentUser.Data.Level;
        foreach (var arena in Arenas)
        {
            arena.OverrideLevel(level);
        }
        base.Close();
    }

    private static Action ame;

}
