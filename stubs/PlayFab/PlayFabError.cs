// Stand-in for the PlayFab client SDK's error type and error codes (backend service client).
using System.Collections.Generic;
using System.Text;

namespace PlayFab
{
    /// <summary>
    /// Numbered in order here; PlayFab's codes differ (InvalidParams is 1000): compare names, never
    /// numbers.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success = 0,
        Unknown,
        ConnectionError,
        ServiceUnavailable,
        InternalServerError,
        NotAuthenticated,
        InvalidParams,
        AccountNotFound,
        InvalidFacebookToken,
        LinkedAccountAlreadyClaimed,
        AccountAlreadyLinked,
        CatalogNotFound,
        StoreNotFound,
        ItemNotFound,
        WrongVirtualCurrency,
        WrongPrice,
        InsufficientFunds,
        InvalidReceipt,
        ReceiptAlreadyUsed,
        UsersAlreadyFriends,
        CloudScriptNotFound,
        InvalidDisplayName
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

        public string GenerateErrorReport()
        {
            var report = new StringBuilder(ErrorMessage ?? Error.ToString());
            if (ErrorDetails != null)
                foreach (var pair in ErrorDetails)
                    report.Append("\n").Append(pair.Key).Append(": ").Append(string.Join(", ", pair.Value));
            return report.ToString();
        }

        public override string ToString()
        {
            return Error + " (" + HttpCode + "): " + GenerateErrorReport();
        }
    }
}
