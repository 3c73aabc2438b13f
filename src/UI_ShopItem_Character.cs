/*
 * Shows a character skin's image in its shop entry, dimmed to half brightness while locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ShopItem_Character : UI_ShopItem
{
    public CharacterSkin skin;
    public override void UpdateItem()
    {
        image.sprite = skin.Image;
        float brightness = skin.IsLocked ? 0.5f : 1;
        image.color = new Color(brightness, brightness, brightness);
    }
}
