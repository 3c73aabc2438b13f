/*
 * Owns the lobby and friends Photon client and pumps it every frame. When the current user
 * initialises, it connects at once if a Photon token is already stored. Otherwise it unsubscribes,
 * asks PlayFab for a token and connects once that arrives. Destruction leaves any room and
 * disconnects.
 */
using System.Collections.Generic;
using Assets.Scripts.User;
using ExitGames.Client.Photon.LoadBalancing;
using ZenleRix;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Multiplayer
{
    public class NetworkManager : Singleton<NetworkManager>
    {
        private BattleBreakLobbyFriendsClient _friendsClient;
        public BattleBreakLobbyFriendsClient FriendsClient
        {
            get { return _friendsClient; }
        }

        public string CurrentGameRegion { get; set; }

        public Dictionary<string, int> Regions = new Dictionary<string, int>();
        
        private void Start()
        {
            _friendsClient = new BattleBreakLobbyFriendsClient(this);
            UserProfileManager.instance.OnCurrentUserInitialize += GetAuthenticationToken;
        }

        /// <summary>
        /// With a token present the handler stays subscribed, so every later user initialisation
        /// reconnects. Without one it unsubscribes before the request, so the token fetch happens
        /// once.
        /// </summary>
        private void GetAuthenticationToken(UserProfile current)
        {
            if (current.token != null)
            {
                Connect();
                return;
            }
            UserProfileManager.instance.OnCurrentUserInitialize -= GetAuthenticationToken;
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
            // Failure is only logged; there is no retry and the client stays unconnected.
            Debug.LogError("get token failed " + error);
        }

        private void OnPhotonAuthenticationSuccess(GetPhotonAuthenticationTokenResult result)
        {
            // Stored on the profile so later initialisations take the direct Connect path.
            UserProfile.Current.token = result;
            Connect();
        }

        private void Connect()
        {
            _friendsClient.Init(UserProfile.Current);

            // With no region chosen yet it goes through the name server; once one is set it
            // connects to that region's master.
            if (CurrentGameRegion == null)
            {
                _friendsClient.ConnectToNameServer();
            }
            else
            {
                _friendsClient.ConnectToRegionMaster(CurrentGameRegion);
            }
        }

        void Update()
        {
            // The Photon client does no network work by itself and needs this call each frame.
            _friendsClient.Update();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DisconnectFromPhoton();
        }

        private void DisconnectFromPhoton()
        {
           // The room is left before disconnecting.
           _friendsClient.OpLeaveRoom();
           _friendsClient.Disconnect();
        }

        /// <summary>
        /// Shows an OK-only confirmation window whose two texts come from the localization service.
        /// </summary>
        public void ShowCantConnectToPhoton()
        {
            UIWindowConfirmation confirmation = UIWindowManager.instance.GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation);
            confirmation.Initialize(UIWindowConfirmation.Options.Ok, Foundation.LocalizationService.Instance.Get("Text.Photon.CantConnect"), Foundation.LocalizationService.Instance.Get("Text.CantConnect"));
            confirmation.Open();
        }
    }
}
