using System;
using Foundation.Databinding;

namespace Assets.Scripts.new_UI.Menu
{
    /// <summary>
    /// One entry of the in-game emote panel: the emote's id, its localized text, and what a click on
    /// it does.
    /// </summary>
    public class EmoticonButton : ObservableObject
    {
        private string _text;

        /// <summary>
        /// Localization key of the emote, also the message sent to the opponent.
        /// </summary>
        public string Id { get; set; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyProperty("Text", value);
            }
        }

        /// <summary>
        /// Called with Id when the entry is clicked.
        /// </summary>
        public Action<string> Callback { get; set; }

        public void OnClick()
        {
            if (Callback != null)
            {
                Callback(Id);
            }
        }
    }
}
