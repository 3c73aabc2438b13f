/// <summary>
/// Board looks an arena can use; names are the title data's ArenaConfig BackId strings.
/// </summary>
public enum ArenaSkinId
{
    black,
    blue,
    green,
    purple,
    red,
    gold
}
