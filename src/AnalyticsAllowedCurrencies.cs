using System.Collections.Generic;

/// <summary>
/// The currency codes the analytics service accepts for transactions.
/// </summary>
public static class AnalyticsAllowedCurrencies
{
    private static readonly HashSet<string> Allowed = new HashSet<string>
    {
        "USD", "AED", "ARS", "AUD", "BGN", "BOB", "BRL", "CAD", "CHF", "CLP", "CNY", "COP", "CZK",
        "DKK", "EGP", "EUR", "GBP", "HKD", "HRK", "HUF", "IDR", "ILS", "INR", "JPY", "KRW", "MAD",
        "MXN", "MYR", "NOK", "NZD", "PEN", "PHP", "PKR", "PLN", "RON", "RSD", "RUB", "SAR", "SEK",
        "SGD", "THB", "TRY", "TWD", "UAH", "VND", "ZAR"
    };

    /// <summary>
    /// Codes must already be normalized (upper case); null is not allowed.
    /// </summary>
    public static bool IsAllowedCurrency(string isoCode)
    {
        return isoCode != null && Allowed.Contains(isoCode);
    }
}
