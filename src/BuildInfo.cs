/*
 * Holds build metadata on a scene object that is reached through the Singleton base: version,
 * branch, stage, builder and release fields. Build tooling fills these fields through SetBuilder
 * and SetPlatformData, and the text properties and GetReleaseInfoString combine them for display
 * and logging. Static helpers turn short platform and stage names into ReleasePlatform and Stage
 * values, and turn a Stage back into text. FullVersion is cached on first read, so read it only
 * after version, branch and stage are set.
 */
using System;
using ZenleRix;
using UnityEngine;

#pragma warning disable 414

public class BuildInfo : Singleton<BuildInfo>
{
    public enum Builder
    {
        JENKINS,
        LOCAL
    }

    public Stage stage;
   
    public Builder builder = Builder.LOCAL;
    public string version = string.Empty;
    public string branch = string.Empty;
    public string ServerAPIVersion = "1.1.0";

    private string fullVersionCached;

    public ServerType ServerType;

    public string ReleaseVersion;

    public UnityDateTime ReleaseDate;

    public bool ReleaseProduction;

    [SerializeField] private ReleasePlatform preferredPlatform;

    public void SetBuilder(string builderString)
    {
        // The ignoreCase argument is false, so only the exact names JENKINS and LOCAL parse; any
        // other text makes Enum.Parse throw.
        builder = (Builder)Enum.Parse(typeof(Builder), builderString, false);
    }

    public string FullBuilder { get { return "Builder: " + builder; } }

    public string FullVersion
    {
        get
        {
            // The value is built once, so later changes to version, branch or stage do not show up
            // here; with version 1.2 on branch main at stage DEV it yields "1.2@main DEV".
            if (fullVersionCached == null)
            {
                string stageName = stage.ToString();
                fullVersionCached = FullRevision + " " + stageName;
            }

            return fullVersionCached;
        }
    }

    public string FullRevision { get { return version + "@" + branch; } }
    /// <summary>
    /// A preferredPlatform left at the enum's default value is reported as Android.
    /// </summary>
    public ReleasePlatform ReleasePlatform { get { return preferredPlatform == default(ReleasePlatform) ? ReleasePlatform.Android : preferredPlatform; } }
    public string ReleasePlatformString { get { return ReleasePlatform.ToString(); } }

    public static ReleasePlatform PlatformFromShortString(string p)
    {
        // Lowercasing makes the match case-insensitive. Several aliases map to one platform, and
        // any unlisted name gives Unknown.
        p = p.ToLower();
        switch (p)
        {
            case "ios": return ReleasePlatform.iOS;
            case "nazara": return ReleasePlatform.iOS_Nazara;
            case "nobollel_ios": return ReleasePlatform.iOS_Nobollel;
            case "nobollel_android": return ReleasePlatform.Android_Nobollel;
            case "android": return ReleasePlatform.Android;
            case "samsung": return ReleasePlatform.Android_SamsungApps;
            case "synapsy": return ReleasePlatform.Android_Synapsy;
            case "naranya":
            case "naranyamarket": return ReleasePlatform.Android_NaranyaMarket;
            case "claro":
            case "claroapps": return ReleasePlatform.Android_ClaroApps;
            case "tigo":
            case "tigoappmarket": return ReleasePlatform.Android_TigoAppMarket;
            case "alcatel": return ReleasePlatform.Android_Alcatel;
            case "amazon": return ReleasePlatform.Android_Amazon;
            case "onet": return ReleasePlatform.WebPlayer_ONET;
            case "sg":
            case "spil":
            case "spilgames": return ReleasePlatform.WebPlayer_SpilGames;
            case "nk":
            case "naszaklasa": return ReleasePlatform.WebPlayer_NK;
            case "fb":
            case "facebook": return ReleasePlatform.WebPlayer_FB;
            case "vk": return ReleasePlatform.WebPlayer_VK;
            case "draugiem": return ReleasePlatform.WebPlayer_Draugiem;
            case "ok": return ReleasePlatform.WebPlayer_OK;
            case "mobage": return ReleasePlatform.WebPlayer_Mobage;
            case "wsa":
            case "windowsstore": return ReleasePlatform.WindowsStore;
            case "g2a": return ReleasePlatform.Standalone_G2A;
            case "steam": return ReleasePlatform.Standalone_Steam;
            case "fb_gameroom":
            case "facebook_gameroom": return ReleasePlatform.Standalone_Facebook;
            default: return ReleasePlatform.Unknown;
        }
    }

    public static Stage StageFromShortString(string s)
    {
        // Any text other than production, prod or stable, in any letter case, falls back to DEV.
        s = s.ToLower();
        switch (s)
        {
            case "production":
            case "prod": return Stage.PRODUCTION;
            case "stable": return Stage.STABLE;
            default: return Stage.DEV;
        }
    }

    public static string StageToShortString(Stage s)
    {
        switch (s)
        {
            case Stage.DEV: return "DEV";
            case Stage.STABLE: return "STAB";
            case Stage.PRODUCTION: return "PROD";
            // A value outside the three named stages throws instead of returning text.
            default: throw new ArgumentOutOfRangeException("s", s, null);
        }
    }

    /// <summary>
    /// The version argument goes to ReleaseVersion, not to the version field that FullRevision
    /// reads. ReleaseDate is stamped with the current UTC time.
    /// </summary>
    public void SetPlatformData(string version, string _branch, ReleasePlatform platform, bool production)
    {
        ReleaseVersion = version;
        ReleaseDate = new UnityDateTime(DateTime.UtcNow);
        ReleaseProduction = production;
        preferredPlatform = platform;
        branch = _branch;
    }

    public void SetDebug(bool debug)
    {
    }

    public string GetReleaseInfoString()
    {
        return "© GalmetecGames 2013-" + ReleaseDate.DateTime.ToString("yyyy")
        		+ "\nPlatform: " + ReleasePlatformString
                + "\nRelease Version: " + ReleaseVersion
                + ", Server: " + ServerAPIVersion
                + "\nRelease Date: " + ReleaseDate.DateTime.ToString("u")
                + "\nRelease Type: " + (ReleaseProduction ? "Production" : "Development")
                + "\nRev: " + FullRevision
            ;
    }

    public void LogReleaseInfo()
    {
   		 Debug.Log(GetReleaseInfoString());
    }
}
