using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene-wide registry of the character looks found among its children; the last one awakened
/// becomes the static instance.
/// </summary>
public class CharacterSkinManager : MonoBehaviour
{
    public static CharacterSkinManager instance;

    public CharacterSkin currentSkin;

    public List<CharacterSkin> skinsList;

    /// <summary>
    /// The looks are collected here rather than in Start, so shops can read them from their own
    /// Start. Without a preset look the first one unlocked by default is current.
    /// </summary>
    private void Awake()
    {
        instance = this;
        skinsList = new List<CharacterSkin>(GetComponentsInChildren<CharacterSkin>(true));

        if (currentSkin == null)
        {
            currentSkin = skinsList.FirstOrDefault(skin => skin.IsUnlockedByDefault) ?? skinsList.FirstOrDefault();
        }
    }
}
