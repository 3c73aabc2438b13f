using UnityEngine;

/// <summary>
/// Loads the game's pictures from Resources: item icons, avatars and the bot's look.
/// </summary>
public static class ResourcesManager
{
    private const string ItemsPath = "Items/";
    private const string AvatarsPath = "Avatars/";
    private const string BotAvatarsPath = "Avatars/Bots/";
    private const string LargePictureSuffix = "_large";
    private const string FacebookAvatarId = "fb_avatar";
    private const int BotAvatarCount = 8;

    private static readonly string[] BotNames =
    {
        "Alex", "Maria", "Tomek", "Joana", "Kuba", "Lucas", "Ola", "Pedro", "Sofia", "Marek",
        "Ines", "Bruno", "Kasia", "Rafael", "Ana", "Piotr", "Beatriz", "Igor", "Lena", "Tiago"
    };

    /// <summary>
    /// Icon of a catalog item, "Items/{class}/{id}". With icon false the large picture
    /// "Items/{class}/{id}_large" is wanted (a bundle shows its ball big); the icon stands in when
    /// there is none.
    /// </summary>
    public static Sprite LoadItemIcon(ItemClass itemClass, string itemId, bool icon = true)
    {
        string path = ItemsPath + itemClass + "/" + itemId;
        if (!icon)
        {
            Sprite large = Resources.Load<Sprite>(path + LargePictureSuffix);
            if (large != null)
            {
                return large;
            }
        }
        return Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// Picture of an avatar item, "Avatars/{id}". The default avatar has a Facebook picture and a
    /// guest one: "Avatars/fb_avatar_facebook" or "Avatars/fb_avatar_guest".
    /// </summary>
    public static Sprite LoadAvatar(string avatarId, bool facebook = false)
    {
        if (avatarId == FacebookAvatarId)
        {
            return Resources.Load<Sprite>(AvatarsPath + avatarId + (facebook ? "_facebook" : "_guest"));
        }
        return Resources.Load<Sprite>(AvatarsPath + avatarId);
    }

    /// <summary>
    /// A random bot look: one of the bot avatars "Avatars/Bots/0".."7" and a name from the list.
    /// </summary>
    public static Sprite LoadBotAvatarAndName(out string name)
    {
        name = BotNames[Random.Range(0, BotNames.Length)];
        return Resources.Load<Sprite>(BotAvatarsPath + Random.Range(0, BotAvatarCount));
    }
}
