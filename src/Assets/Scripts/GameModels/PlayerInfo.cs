/*
 * Bindable view of one player for the UI, in which each setter stores its field and then raises a
 * named change through NotifyProperty. Rematch also drives the speech bubble: Yes and No load
 * localized texts, any other value empties it, and ShowRematchButton is true only while the answer
 * is None. Setting Emotikon raises both its own change and one for SpeechBubbleInGameText.
 */
using Foundation;
using Foundation.Databinding;
using UnityEngine;

namespace Assets.Scripts.GameModels
{
    public class PlayerInfo : ObservableObject
    {
        private PlayerType _type;
        private string _name;
        private int _level;
        private int _score;
        private Sprite _avatar;
        private bool _isWinner;
        private bool _hasTurn;
        private BattleBreakGameClient.Rematch _rematch;
        private string _emotikon;
        private bool _showEmoticon;
        private string _speechBubbleText;

        public PlayerType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                NotifyProperty("Type", _type);
            }
        }

        public string Name
        {
            get{ return _name;}
            set
            {
                _name = value;
                NotifyProperty("Name", _name);
            }
        }

        public int Level
        {
            get { return _level; }
            set
            {
                _level = value;
                NotifyProperty("Level", _level);
            }
        }

        public int Score
        {
            get { return _score; }
            set
            {
                _score = value;
                NotifyProperty("Score", _score);
            }
        }

        public Sprite Avatar
        {
            get { return _avatar; }
            set
            {
                _avatar = value;
                NotifyProperty("Avatar", _avatar);
            }
        }

        public bool IsWinner
        {
            get { return _isWinner; }
            set
            {
                _isWinner = value;
                NotifyProperty("IsWinner", _isWinner);
            }
        }

        public bool HasTurn
        {
            get { return _hasTurn; }
            set
            {
                _hasTurn = value;
                NotifyProperty("HasTurn", value);
            }
        }

        /// <summary>
        /// AfterGameState sets the bot's No here after a delay, which shows the localized refusal
        /// bubble; GameManager's profile setup sets None, which clears the bubble and shows the
        /// rematch button again.
        /// </summary>
        public BattleBreakGameClient.Rematch Rematch
        {
            get { return _rematch; }
            set
            {
                _rematch = value;

                // Assigning SpeechBubbleText raises its own change before the ShowRematchButton
                // change below is raised.
                if (value == BattleBreakGameClient.Rematch.Yes)
                    SpeechBubbleText = LocalizationService.Instance.Get("Text.WantToPlayAgain");
                else if (value == BattleBreakGameClient.Rematch.No)
                    SpeechBubbleText = LocalizationService.Instance.Get("Text.CantPlay");
                else
                    SpeechBubbleText = string.Empty;
                
                // ShowRematchButton has no setter, so its change is raised here on every Rematch
                // assignment, even when the value is unchanged.
                NotifyProperty("ShowRematchButton", ShowRematchButton);
            }
        }

        public string SpeechBubbleText
        {
            get { return _speechBubbleText; }
            set
            {
                _speechBubbleText = value;
                NotifyProperty("SpeechBubbleText", _speechBubbleText);
            }
        }

        /// <summary>
        /// Once Yes or No is stored the button hides; setting None brings it back.
        /// </summary>
        public bool ShowRematchButton
        {
            get { return _rematch == BattleBreakGameClient.Rematch.None; }
        }

        public string Emotikon
        {
            get { return _emotikon; }
            set
            {
                _emotikon = value;
                NotifyProperty("Emotikon", _emotikon);
                // Views bound to SpeechBubbleInGameText are told to refresh whenever the emoticon
                // changes; the notification carries the emoticon string.
                NotifyProperty("SpeechBubbleInGameText", _emotikon);
            }
        }

        public string SpeechBubbleInGameText
        {
            get { return string.Empty; }
        }
        
        public bool ShowEmoticon
        {
            get { return _showEmoticon; }
            set
            {
                _showEmoticon = value;
                NotifyProperty("ShowEmotikon", _showEmoticon);
            }
        }
    }
}
