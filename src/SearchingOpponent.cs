/*
 * The game state shown during matchmaking. Entering it starts the network game, hooks disconnects
 * and token failures to a game reload, and asks PlayFab for the server-side soft currency. The
 * callback syncs the local balance. If the balance no longer covers the arena entry fee while the
 * search is still running, it cancels matchmaking and points the player to the soft-currency shop.
 * Exit removes the disconnect hooks.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Managers;
using Assets.Scripts.Multiplayer;
using Core.User;
using ExitGames.Client.Photon;
using Foundation;
using ZenleRix;
using PlayFab;
using PlayFab.ClientModels;

public class SearchingOpponent : GameState
{
    private static Action<PlayFabError> AsyncFailed;
    private static Action SuccessEvent;

    public SearchingOpponent() : base(GameStateType.SearchingOpponent)
    {
    }

    public override void Enter()
    {
        base.Enter();
        // The request is asynchronous, so its callback can arrive after this state has been left;
        // the state check in the callback covers that case.
        CheckUserCurrency();
        
        UIScreenManager.instance.GoTo(UIScreenId.SearchingOpponent);
        UIWindowManager.instance.CloseAllInstant();

        GameManager.instance.InitNetworkGame();
        NetworkGame.instance.client.OnDisconnect += OnDisconnect;
        NetworkGame.instance.onGetTokenFailed += OnDisconnect;
        OnlineGameLogic.OnlineGamesInSession = 0;

        if (NetworkManager.instance.FriendsClient.CantConnect)
        {
            NetworkManager.instance.ShowCantConnectToPhoton();
        }
    }

    public override void Exit()
    {
        base.Exit();

        NetworkGame.instance.client.OnDisconnect -= OnDisconnect;
        NetworkGame.instance.onGetTokenFailed -= OnDisconnect;
    }

    private void OnDisconnect(StatusCode statusCode)
    {
        //client.Disconnect fires this sometimes
        if (statusCode == StatusCode.Disconnect)
        {
            return;
        }

        // Any other status reloads the game.
        LoginManager.ReloadGame();

    }

    public void CheckUserCurrency()
    {
        GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest()
        { InfoRequestParameters = new GetPlayerCombinedInfoRequestParams() { GetUserVirtualCurrency = true } };
        PlayFabClientAPI.GetPlayerCombinedInfo(request, CheckUserCurrencyCallback, PlayFabCalls.OnPlayFabCallbackError);
    }

    private void CheckUserCurrencyCallback(GetPlayerCombinedInfoResult result)
    {
        // The server's SC balance is copied over the local one whenever the two differ.
        int currency = result.InfoResultPayload.UserVirtualCurrency["SC"];

        if (currency != UserProfileManager.instance.CurrentUser.Inventory.SoftCurrency)
        {
            UserProfileManager.instance.CurrentUser.Inventory.SoftCurrency = currency;
        }

        if (currency < ArenaManager.instance.CurrentArena.EntryFee && GameStateManager.Current.Type == GameStateType.SearchingOpponent)
        {
            GameManager.instance.CancelWaitForGame();

            UIFloatText floatText = UIFloatText.Instantiate(UIScreenManager.instance.GetTopScreenRect());
            floatText.Show(LocalizationService.Instance.Get("Text.InsufficientFunds"), new UnityEngine.Color(0.5f, 0.17578125f, 0.203125f, 0.5f)); ;

            var window = UIWindowManager.instance.GetWindow<UIWindowNotEnoughFunds>(UIWindowId.NotEnoughFunds);
            // false is the non-hard-currency case, as in BaseItem.Buy, and the window's action
            // opens the SC pack shop.
            window.Initialize(false, () =>
            {
                UIWindowShop shop = UIWindowManager.instance.GetWindow<UIWindowShop>(UIWindowId.Shop);
                shop.Initialize(ItemClass.SCPack);
                shop.Open();
            });

            window.Open();
        }
    }
}
