using UnityEngine;

/// <summary>
/// A character look of the carousel shop, placed as a child of CharacterSkinManager.
/// </summary>
public class CharacterSkin : MonoBehaviour
{
    public string Name = "A Character";
    public Sprite Image;
    public bool IsLocked = true;
    public int Price = 100;
    public bool IsUnlockedByDefault;
}
