/// <summary>
/// Maps currency code "SC" or "HC" to a TextMeshPro sprite tag for sprite index 0 or 1. Any other
/// code gives an empty string.
/// </summary>
public static class TMPSpriteStrings {
	public const string SOFT_CURRENCY = "<sprite index=0>";
	public const string HARD_CURRENCY = "<sprite index=1>";

    public static string GetCurrency(string currency)
    {
        if(currency == "SC")
        {
            return SOFT_CURRENCY;
        }
        else if(currency == "HC")
        {
            return HARD_CURRENCY;
        }

        return string.Empty;
    }
}
