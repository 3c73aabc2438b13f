using System.Collections.Generic;
using System.Linq;
using ZenleRix;
using UnityEngine;

/// <summary>
/// Holds the board looks and applies the current arena's one to the board background.
/// </summary>
public class ArenaSkinManager : Singleton<ArenaSkinManager>
{
    [SerializeField]
    private List<ArenaSkin> _skins = new List<ArenaSkin>();
    [SerializeField]
    private SpriteRenderer _background;

    public ArenaSkin currentSkin { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // A board look is set before any arena is chosen, so a match can always read one.
        SetSkinById(ArenaSkinId.black);
    }

    /// <summary>
    /// A look missing from the list is made with default colours, so every id can be shown.
    /// </summary>
    public void SetSkinById(ArenaSkinId id)
    {
        ArenaSkin skin = _skins.FirstOrDefault(s => s.id == id);
        if (skin == null)
        {
            skin = new ArenaSkin { id = id };
            _skins.Add(skin);
        }

        currentSkin = skin;

        if (_background != null)
        {
            if (skin.background != null)
            {
                _background.sprite = skin.background;
            }
            _background.color = skin.backgroundTint;
        }
    }
}
