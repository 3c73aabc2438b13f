/*
 * Reads the Photon peer's server time in milliseconds and reports it in seconds, so 12500 ms
 * becomes 12.5.
 */
using ExitGames.Client.Photon.LoadBalancing;

namespace Assets.Scripts
{
    public class PhotonTimeProvider: ITimeProvider
    {
        private LoadBalancingPeer peer;

        public PhotonTimeProvider(BattleBreakGameClient client)
        {
            peer = client.loadBalancingPeer;
        }

        public float CurrentTime =>  0.001f * peer.ServerTimeInMilliSeconds;
    }
}
