/*
 * Turns one ArenaData record into a bindable view model. The constructor copies every setting into
 * properties that raise change notifications. It also localizes the name and the unlock label,
 * loads an icon sprite, parses the weights string into randomizer weights, and derives a hash and
 * the brick-visibility flags from them. After construction, OnLanguageChanged re-localizes the
 * text and SetUser keeps IsLevelLocked in step with the player's level. OverrideLevel reads the
 * stored user, so SetUser has to be called before it.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Core.InitData;
using Foundation;
using SimpleJSON;
using UnityEngine;
using CodeStage.AntiCheat.Storage;
using Assets.Scripts.Board.Ball;
using System.Linq;
using Assets.Scripts.GameModels;
using Assets.Scripts.Utilities;
using Foundation.Databinding;
using Assets.Scripts.User;

public class Arena : ObservableObject
{
    /// <summary>
    /// Source record for the arena; only the constructor reads it.
    /// </summary>
    private Core.InitData.ArenaData _arenaData;

    /// <summary>
    /// Assigned only by SetUser; OverrideLevel dereferences it, so it must be set first.
    /// </summary>
    private UserProfile _user;

    private string _id;
    public string Id
    {
        get
        {
            return _id;
        }
        private set
        {
            _id = value;
            NotifyProperty("Id", value);
        }
    }

    private ArenaSkinId _skinId;
    public ArenaSkinId SkinId
    {
        get
        {
            return _skinId;
        }
        set
        {
            _skinId = value;
            NotifyProperty("SkinId", SkinId);
        }
    }

    private string _name;
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
            NotifyProperty("Name", value);
        }
    }

    private bool _isEnabled;
    public bool IsEnabled
    {
        get
        {
            return _isEnabled;
        }
        private set
        {
            _isEnabled = value;
            NotifyProperty("IsEnabled", value);
        }
    }

    /// <summary>
    /// Stored as ObscuredInt, which converts implicitly to and from int in the getter and setter.
    /// </summary>
    private ObscuredInt _entryFee;
    public int EntryFee
    {
        get
        {
            return _entryFee;
        }
        private set
        {
            _entryFee = value;
            NotifyProperty("EntryFee", value);
            // EntryFeeString is derived from EntryFee, so it is notified here as well; bindings to
            // the string would otherwise keep showing the old fee.
            NotifyProperty("EntryFeeString", EntryFeeString);
        }
    }

    private ObscuredInt _prize;
    public int Prize
    {
        get
        {
            return _prize;
        }
        private set
        {
            _prize = value;
            NotifyProperty("Prize", value);
            NotifyProperty("PrizeString", PrizeString);
        }
    }

    /// <summary>
    /// For example, a fee of 50 gives "50&lt;sprite index=0&gt;", the number followed by a
    /// rich-text sprite tag.
    /// </summary>
    public string EntryFeeString => EntryFee + "<sprite index=0>";
    public string PrizeString => Prize + "<sprite index=0>";

    private string _gameMode;
    public string GameMode
    {
        get
        {
            return _gameMode;
        }
        private set
        {
            _gameMode = value;
            NotifyProperty("GameMode", value);
        }
    }

    private ObscuredInt _unlockLevel;
    public int UnlockLevel
    {
        get
        {
            return _unlockLevel;
        }
        private set
        {
            _unlockLevel = value;
            NotifyProperty("UnlockLevel", value);
            NotifyProperty("UnlockLevelString", value);
        }
    }

    /// <summary>
    /// Stores its own text, built from the localized "Text.Level" label, a space and UnlockLevel;
    /// it is rebuilt in the constructor and in OnLanguageChanged.
    /// </summary>
    private string _unlockLevelString;
    public string UnlockLevelString
    {
        get
        {
            return _unlockLevelString;
        }
        set
        {
            _unlockLevelString = value;
            NotifyProperty("UnlockLevelString", value);
        }
    }

    private int _botDifficultyV2;
    public int BotDifficultyV2
    {
        get
        {
            return _botDifficultyV2;
        }
        private set
        {
            _botDifficultyV2 = value;
            NotifyProperty("BotDifficultyV2", value);
        }
    }

    private bool _isLevelLocked;
    public bool IsLevelLocked
    {
        get
        {
            return _isLevelLocked;
        }
        private set
        {
            _isLevelLocked = value;
            NotifyProperty("IsLevelLocked", value);
        }
    }

    private int _initialBlockHP;
    public int InitialBlockHP
    {
        get
        {
            return _initialBlockHP;
        }
        private set
        {
            _initialBlockHP = value;
            NotifyProperty("InitialBlockHP", value);
        }
    }

    private int _blockHPPerRound;
    public int BlockHPPerRound
    {
        get
        {
            return _blockHPPerRound;
        }
        private set
        {
            _blockHPPerRound = value;
            NotifyProperty("BlockHPPerRound", value);
        }
    }

    private int _blockCountMin;
    public int BlockCountMin
    {
        get
        {
            return _blockCountMin;
        }
        private set
        {
            _blockCountMin = value;
            NotifyProperty("BlockCountMin", value);
        }
    }

    private int _blockCountMax;
    public int BlockCountMax
    {
        get
        {
            return _blockCountMax;
        }
        private set
        {
            _blockCountMax = value;
            NotifyProperty("BlockCountMax", value);
        }
    }

    private float _minDoubleHPChance;
    public float MinDoubleHPChance
    {
        get
        {
            return _minDoubleHPChance;
        }
        private set
        {
            _minDoubleHPChance = value;
            NotifyProperty("MinDoubleHPChance", value);
        }
    }

    private float _maxDoubleHPChance;
    public float MaxDoubleHPChance
    {
        get
        {
            return _maxDoubleHPChance;
        }
        private set
        {
            _maxDoubleHPChance = value;
            NotifyProperty("MaxDoubleHPChance", value);
        }
    }

    private int _xpWin;
    public int XPWin
    {
        get
        {
            return _xpWin;
        }
        private set
        {
            _xpWin = value;
            NotifyProperty("XPWin", value);
        }
    }

    private int _xpLoose;
    public int XPLoose
    {
        get
        {
            return _xpLoose;
        }
        private set
        {
            _xpLoose = value;
            NotifyProperty("XPLoose", value);
        }
    }

    /// <summary>
    /// Filled by the constructor from the comma-separated WeightsData string; one entry per
    /// comma-separated item.
    /// </summary>
    private List<RandomizerWeightExtended> _randomizerWeights;
    public List<RandomizerWeightExtended> RandomizerWeights
    {
        get
        {
            return _randomizerWeights;
        }
        private set
        {
            _randomizerWeights = value;
            NotifyProperty("RandomizerWeights", value);
        }
    }

    private bool _isBrickVisible;
    public bool IsBrickVisible
    {
        get
        {
            return _isBrickVisible;
        }
        private set
        {
            _isBrickVisible = value;
            NotifyProperty("IsBrickVisible", value);
        }
    }

    private bool _isHalfBrickVisible;
    public bool IsHalfBrickVisible
    {
        get
        {
            return _isHalfBrickVisible;
        }
        private set
        {
            _isHalfBrickVisible = value;
            NotifyProperty("IsHalfBrickVisible", value);
        }
    }

    private bool _isDiamondBrickVisible;
    public bool IsDiamondBrickVisible
    {
        get
        {
            return _isDiamondBrickVisible;
        }
        private set
        {
            _isDiamondBrickVisible = value;
            NotifyProperty("IsDiamondBrickVisible", value);
        }
    }

    private Sprite _icon;
    public Sprite Icon
    {
        get
        {
            return _icon;
        }
        private set
        {
            _icon = value;
            NotifyProperty("Icon", value);
        }
    }

    /// <summary>
    /// Plain auto-property that raises no change notification, unlike the other settings.
    /// </summary>
    public float BotError { get; set; }
    /// <summary>
    /// Assigned once in the constructor from the weights string and the block-HP settings.
    /// </summary>
    public readonly string HashCode;

    public Arena(ArenaData arenaData)
    {
        _arenaData = arenaData;

        // Falls back to the black skin when BackId is empty or does not name a defined ArenaSkinId
        // member, so the Enum.Parse below only receives valid names.
        if (_arenaData.BackId.IsNullOrEmpty() || !Enum.IsDefined(typeof(ArenaSkinId), _arenaData.BackId))
        {
            SkinId = ArenaSkinId.black;
        }
        else
        {
            SkinId = (ArenaSkinId)Enum.Parse(typeof(ArenaSkinId), _arenaData.BackId);
        }

        Id = _arenaData.Key;
        // The localization key is built from the arena key, so an Id of "x" looks up
        // "Arena.x.Name".
        Name = LocalizationService.Instance.Get($"Arena.{Id}.Name");
        IsEnabled = _arenaData.IsEnabled;
        EntryFee = _arenaData.EntryFee;
        Prize = _arenaData.Prize;
        GameMode = _arenaData.GameMode;
        UnlockLevel = _arenaData.UnlockLevel;
        UnlockLevelString = LocalizationService.Instance.Get("Text.Level") + " " + UnlockLevel;
        InitialBlockHP = _arenaData.InitialBlockHP;
        BlockHPPerRound = _arenaData.BlockHPPerRound;
        BlockCountMin = _arenaData.BlockCountMin;
        BlockCountMax = _arenaData.BlockCountMax;
        MinDoubleHPChance = _arenaData.MinDoubleHPChance;
        MaxDoubleHPChance = _arenaData.MaxDoubleHPChance;
        XPWin = _arenaData.XPWin;
        XPLoose = _arenaData.XPLoose;
        BotDifficultyV2 = _arenaData.BotDifficultyV2;
        BotError = _arenaData.BotError;
        // Resources.Load returns null when no sprite exists at "Arenas/<Id>", and Icon is then
        // null.
        Icon = Resources.Load<Sprite>("Arenas/" + Id);

        RandomizerWeights = new List<RandomizerWeightExtended>();
        // WeightsData holds entries of the form "types:percent", where types are integer ids
        // separated by '|'. For example, "1|2:30,3:70" yields elements [1,2] with weight 0.3 and
        // [3] with weight 0.7. An entry without ':' throws on the index below, and a non-numeric
        // part throws from Parse.
        string[] items = _arenaData.WeightsData.Split(',');
        foreach (var item in items)
        {
            var typesAndPercent = item.Split(':');
            var typeIds = typesAndPercent[0].Split('|');

            var randomizerWeight = new RandomizerWeightExtended();
            // Percent is scaled to a fraction, so "25" becomes 0.25.
            randomizerWeight.Weight = double.Parse(typesAndPercent[1]) * 0.01;
            // Each id is parsed as an int and cast to ObjectType, so the ids must be the enum's
            // integer values.
            randomizerWeight.BoardElements = typeIds.Select(d => int.Parse(d)).Cast<ObjectType>().ToArray();

            RandomizerWeights.Add(randomizerWeight);
        }

        // The hash covers the raw weights string concatenated with the initial HP and both
        // double-HP chances. Two arenas with identical values for these get the same HashCode,
        // whatever their other settings are.
        HashCode = Utils.GetHashString(Utils.ComputeHash(_arenaData.WeightsData + InitialBlockHP + MinDoubleHPChance + MaxDoubleHPChance));

        // A brick type counts as visible only if some entry that contains it has a weight above
        // zero, so "5:0" does not make type 5 visible.
        IsBrickVisible = RandomizerWeights.Any(item => item.BoardElements.Contains(ObjectType.Brick) && item.Weight > 0);
        IsHalfBrickVisible = RandomizerWeights.Any(item => item.BoardElements.Contains(ObjectType.HalfBrick) && item.Weight > 0);
        IsDiamondBrickVisible = RandomizerWeights.Any(item => item.BoardElements.Contains(ObjectType.DiamondBrick) && item.Weight > 0);

        // Subscribes to a static event, so each constructed Arena is re-localized on every
        // language change.
        LocalizationService.OnLanguageChanged += OnLanguageChanged;
    }

    /// <summary>
    /// Refreshes only the two localized strings; the service argument is unused and text is read
    /// through LocalizationService.Instance.
    /// </summary>
    public virtual void OnLanguageChanged(LocalizationService service)
    {
        Name = LocalizationService.Instance.Get($"Arena.{Id}.Name");
        UnlockLevelString = LocalizationService.Instance.Get("Text.Level") + " " + UnlockLevel;
    }

    public void SetUser(UserProfile user)
    {
        _user = user;

        // Locked while the unlock level exceeds the user's level. For example, UnlockLevel 5 with
        // a user at level 4 is locked, and with a user at level 5 it is unlocked.
        IsLevelLocked = UnlockLevel > _user.Data.Level;
        // The handler is attached to the current user's data from UserProfileManager, not to the
        // user argument, and each call adds another handler.
        UserProfileManager.instance.CurrentUser.Data.onPlayerLevelChanged += level => { IsLevelLocked = UnlockLevel > level; };
    }

    /// <summary>
    /// Applies only when the given level does not exceed the user's real level. For example, a user
    /// at level 10 with an override of 3 gets its lock computed against 3, while an override of 12
    /// is ignored.
    /// </summary>
    public void OverrideLevel(int level)
    {
        if (_user.Data.Level >= level)
        {
            IsLevelLocked = UnlockLevel > level;
        }
    }

    /// <summary>
    /// Determines whether this instance is affordable.
    /// </summary>
    /// <param name="level">Tier level.</param>
    /// <param name="SC">User SC.</param>
    public bool IsAffordable(int level, int SC)
    {
        // Both checks are inclusive; a fee of 100 with 100 SC passes the fee check.
        return EntryFee <= SC && UnlockLevel <= level;
    }
}
