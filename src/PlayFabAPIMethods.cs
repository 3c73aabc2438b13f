/// <summary>
/// The backend calls PlayFabLoginCalls makes, named in its OnPlayFabError reports.
/// </summary>
public enum PlayFabAPIMethods
{
    Generic,
    LoginWithCustomID,
    LoginWithAndroidDeviceID,
    LoginWithIOSDeviceID,
    LoginWithFacebook,
    LinkFacebookAccount,
    LinkCustomID
}
