namespace Foundation.Databinding
{
    /// <summary>
    /// How SpeechBubbleBinder shows its text: TextAfterBubble fades it in once the bubble has grown to
    /// fit it; TextWithBubble types it out letter by letter.
    /// </summary>
    public enum SpeechBubbleType
    {
        TextAfterBubble,
        TextWithBubble
    }
}
