/*
 * Serializable snapshot of a match: both players, the current wave, plus the fields currentPlayer
 * and lastTurnStarted. Equals compares only the two players and CurrentWave.
 */
namespace Assets.Scripts.GameModels
{
    [System.Serializable]
    public class Game
    {
        public Player TopPlayer;
        public Player BottomPlayer;
        public int CurrentWave;
        public PlayerType currentPlayer;
        public float lastTurnStarted;

        public Game() { }

        public override bool Equals( object obj )
        {
            var o = obj as Game;
            if ( o == null )
                return false;

            return TopPlayer.Equals( o.TopPlayer )
                && BottomPlayer.Equals( o.BottomPlayer )
                && CurrentWave == o.CurrentWave;
        }

    }
}
