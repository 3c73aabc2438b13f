/// <summary>
/// Null-safe string checks usable as extension calls, and rich-text helpers.
/// </summary>
public static class StringExtensions
{
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }

    public static bool IsNullOrWhiteSpace(this string value)
    {
        return string.IsNullOrWhiteSpace(value);
    }

    /// <summary>
    /// Wraps the text in bold rich-text tags, e.g. "Ann" gives "&lt;b&gt;Ann&lt;/b&gt;".
    /// </summary>
    public static string Bold(this string value)
    {
        return "<b>" + value + "</b>";
    }
}
