/*
 * Bindable match summary for the UI, built anew on each read of GameManager.GameInfo. Setting
 * Prize or TimeForTurn raises a change carrying the new value, while the two PlayerInfo fields are
 * plain references with no notification of their own.
 */
using Foundation.Databinding;

namespace Assets.Scripts.GameModels
{
    public class GameInfo : ObservableObject
    {
        public PlayerInfo LocalPlayer;
        public PlayerInfo OpponentPlayer;
        private int _prize;
        public int Prize
        {
            get { return _prize; }
            set
            {
                _prize = value;
                NotifyProperty("Prize", _prize);
            }
        }

        private float _timeForTurn;

        public float TimeForTurn
        {
            get { return _timeForTurn; }
            set
            {
                _timeForTurn = value;
                NotifyProperty("TimeForTurn", _timeForTurn);
            }
        }
    }
}
