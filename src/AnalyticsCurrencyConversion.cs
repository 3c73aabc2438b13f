using System.Collections.Generic;

/// <summary>
/// Turns the currency a store reports into an ISO 4217 code for analytics.
/// </summary>
public static class AnalyticsCurrencyConversion
{
    private static readonly Dictionary<string, string> SymbolToCode = new Dictionary<string, string>
    {
        { "$", "USD" },
        { "US$", "USD" },
        { "€", "EUR" },
        { "£", "GBP" },
        { "¥", "JPY" },
        { "R$", "BRL" },
        { "ZŁ", "PLN" },
        { "₹", "INR" },
        { "₽", "RUB" }
    };

    /// <summary>
    /// Trims and upper-cases the code and replaces a known symbol by its code, e.g. " usd" gives
    /// "USD" and "€" gives "EUR". Anything else comes back trimmed and upper-cased; null stays null.
    /// </summary>
    public static string TryNormalize(string isoCode)
    {
        if (isoCode == null)
        {
            return null;
        }

        string code = isoCode.Trim().ToUpperInvariant();
        string converted;
        return SymbolToCode.TryGetValue(code, out converted) ? converted : code;
    }
}
