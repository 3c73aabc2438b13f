/// <summary>
/// Item classes of the backend catalog; names must equal the catalog's ItemClass strings.
/// </summary>
public enum ItemClass
{
    Avatar,
    Ball,
    Emote,
    Bundle,
    /// <summary>
    /// Soft currency (coins) pack.
    /// </summary>
    SCPack,
    /// <summary>
    /// Hard currency (gems) pack.
    /// </summary>
    HOPack
}
