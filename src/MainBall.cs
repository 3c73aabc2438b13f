using System.Linq;
using Assets.Scripts.Items;
using Core.InitData;
using ZenleRix;
using UnityEngine;

/// <summary>
/// The ball waiting at a player's shooting point. It wears the ball item chosen for the match,
/// and the shoot handler fires copies of it.
/// </summary>
public class MainBall : MonoBehaviour
{
    private const int FallbackBallCount = 5;

    public Ball ball;

    private PlayerController _player;

    /// <summary>
    /// The ball item of this side in the current match; null when the catalog is not loaded
    /// (offline practice).
    /// </summary>
    public BallItem BallItem { get; private set; }

    /// <summary>
    /// Balls per volley at the start of a match: the item's initial count, else the game
    /// config's default.
    /// </summary>
    public int InitialCount
    {
        get
        {
            var info = BallItem != null ? BallItem.BallInfo : null;
            if (info != null && info.InitialCount > 0)
                return info.InitialCount;

            var config = GameConfig;
            if (config != null && config.DefaultBallCount > 0)
                return config.DefaultBallCount;

            return FallbackBallCount;
        }
    }

    private PlayerController Player
    {
        get { return _player != null ? _player : (_player = GetComponentInParent<PlayerController>()); }
    }

    void Awake()
    {
        if (ball == null)
            ball = GetComponentInChildren<Ball>(true);
    }

    /// <summary>
    /// Picks this side's ball for the match and applies its size, life, spin, sprite and ball
    /// count.
    /// </summary>
    public void SetLocalBall()
    {
        BallItem = FindBallItem();
        ApplyBallItem();
    }

    private BallItem FindBallItem()
    {
        BallItem item = null;

        // The local side plays the ball selected in its profile, a networked opponent the ball
        // its player properties name; the bot plays the default ball.
        if (Player.IsLocal)
        {
            var profile = UserProfileManager.instance != null ? UserProfileManager.instance.CurrentUser : null;
            if (profile != null && profile.Settings != null)
                item = GetBallItem(profile.Settings.Ball);
        }
        else if (NetworkGame.isOnline && Player.PlayerProps != null)
        {
            item = GetBallItem(Player.PlayerProps.Ball);
        }

        return item ?? GetDefaultBallItem();
    }

    private static BallItem GetBallItem(string itemId)
    {
        var shop = ShopManager.instance;
        if (string.IsNullOrEmpty(itemId) || shop == null || shop.AllItemsDictionary == null)
            return null;

        BaseItem item;
        return shop.AllItemsDictionary.TryGetValue(itemId, out item) ? item as BallItem : null;
    }

    /// <summary>
    /// The first ball of the catalog, the one every player starts with.
    /// </summary>
    private static BallItem GetDefaultBallItem()
    {
        var shop = ShopManager.instance;
        if (shop == null || shop.AllItems == null)
            return null;

        var balls = shop.AllItems.OfType<BallItem>().ToList();
        return balls.FirstOrDefault(b => b.Owned) ?? balls.FirstOrDefault();
    }

    private void ApplyBallItem()
    {
        var info = BallItem != null ? BallItem.BallInfo : null;

        if (ball != null)
        {
            ball.player = Player;

            if (info != null)
            {
                if (info.Size > 0)
                    ball.Size = info.Size;
                if (info.BounceCount > 0)
                    ball.Life = info.BounceCount;
                ball.Spinning = info.Spinning;
                ball.Name = info.Key;
            }

            if (BallItem != null && BallItem.Icon != null)
                ball.BallSprite = BallItem.Icon;
        }

        Player.shootHandler.ammos = InitialCount;
    }

    private static GameConfig GameConfig
    {
        get
        {
            var manager = InitDataManager.instance;
            return manager != null && manager.initData != null ? manager.initData.GameConfig : null;
        }
    }
}
