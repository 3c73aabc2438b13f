/// <summary>
/// Store or portal a build is released on. Unknown (zero) counts as unset.
/// </summary>
public enum ReleasePlatform
{
    Unknown = 0,
    Android,
    Android_Alcatel,
    Android_Amazon,
    Android_ClaroApps,
    Android_NaranyaMarket,
    Android_Nobollel,
    Android_SamsungApps,
    Android_Synapsy,
    Android_TigoAppMarket,
    iOS,
    iOS_Nazara,
    iOS_Nobollel,
    Standalone_Facebook,
    Standalone_G2A,
    Standalone_Steam,
    WebPlayer_Draugiem,
    WebPlayer_FB,
    WebPlayer_Mobage,
    WebPlayer_NK,
    WebPlayer_OK,
    WebPlayer_ONET,
    WebPlayer_SpilGames,
    WebPlayer_VK,
    WindowsStore
}
