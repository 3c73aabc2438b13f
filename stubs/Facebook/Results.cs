// Stand-in for the Facebook Unity SDK's result types (sign-in service client): IResult, ILoginResult, IGraphResult, IAppRequestResult.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    /// <summary>What the SDK hands to the callbacks: the answer as a dictionary and as raw JSON, or an error.</summary>
    public class FacebookResult : IResult
    {
        public FacebookResult(Dictionary<string, object> result, string error, bool cancelled)
        {
            Error = error;
            Cancelled = cancelled;
            ResultDictionary = result;
            RawResult = result != null ? JsonConvert.SerializeObject(result) : (error != null ? JsonConvert.SerializeObject(new { error = error }) : "{\"cancelled\":true}");
        }

        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
    }

    public class FacebookLoginResult : FacebookResult, ILoginResult
    {
        public FacebookLoginResult(AccessToken token, Dictionary<string, object> result, string error, bool cancelled)
            : base(result, error, cancelled)
        {
            AccessToken = token;
        }

        public AccessToken AccessToken { get; private set; }
    }

    public class FacebookGraphResult : FacebookResult, IGraphResult
    {
        public FacebookGraphResult(Dictionary<string, object> result, string error) : base(result, error, false)
        {
        }
    }

    public class FacebookAppRequestResult : FacebookResult, IAppRequestResult
    {
        public FacebookAppRequestResult(string requestId, List<string> to, string error, bool cancelled)
            : base(requestId == null ? null : new Dictionary<string, object> { { "request", requestId }, { "to", new List<object>(to) } }, error, cancelled)
        {
            RequestID = requestId;
            To = to;
        }

        public string RequestID { get; private set; }
        public IEnumerable<string> To { get; private set; }
    }
}
