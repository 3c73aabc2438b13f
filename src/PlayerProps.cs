using System;
using Assets.Scripts.User;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// What a player shows the opponent: set as the realtime player's properties before connecting, so
/// it travels with every join; the matchmaking master pairs by Level and the opponent card is
/// filled from the rest.
/// </summary>
[Serializable]
public class PlayerProps
{
    // Short keys: they are sent with every join and every property event.
    private const string KeyPlayfabId = "id";
    private const string KeyName = "name";
    private const string KeyLevel = "lvl";
    private const string KeyAvatar = "avatar";
    private const string KeyBall = "ball";

    public string PlayfabId;
    public string Name;
    public int Level = 1;
    public string Avatar;
    public string Ball;

    public PlayerProps()
    {
    }

    public PlayerProps(UserProfile profile)
    {
        PlayfabId = profile.PlayFabId;
        Name = profile.DisplayName;
        if (profile.Data != null)
            Level = profile.Data.Level;
        if (profile.Settings != null)
        {
            Avatar = profile.Settings.Avatar;
            Ball = profile.Settings.Ball;
        }
    }

    public Hashtable ToHashTable()
    {
        var table = new Hashtable
        {
            { KeyPlayfabId, PlayfabId ?? string.Empty },
            { KeyName, Name ?? string.Empty },
            { KeyLevel, Level }
        };
        if (Avatar != null) table.Add(KeyAvatar, Avatar);
        if (Ball != null) table.Add(KeyBall, Ball);
        return table;
    }

    /// <summary>
    /// Missing keys keep their defaults (level 1), so a peer that sends only some of them still
    /// reads as a player.
    /// </summary>
    public static PlayerProps FromHashtable(Hashtable table)
    {
        var props = new PlayerProps();
        if (table == null)
            return props;

        props.PlayfabId = table[KeyPlayfabId] as string;
        props.Name = table[KeyName] as string;
        props.Avatar = table[KeyAvatar] as string;
        props.Ball = table[KeyBall] as string;
        var level = table[KeyLevel];
        if (level is int || level is byte || level is short || level is long)
            props.Level = Convert.ToInt32(level);
        return props;
    }

    public override string ToString()
    {
        return string.Format("{0} ({1}, level {2})", Name, PlayfabId, Level);
    }
}
