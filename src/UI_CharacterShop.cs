/*
 * Skin version of the shop view. GetAllSkins builds the list of entries from a template, the
 * browsed skin follows scroll pages, the back action returns it to the manager's current skin, and
 * the play action makes it the current skin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_CharacterShop : UI_Shop
{
    public UI_ShopItem_Character currentSkin;

    public List<UI_ShopItem_Character> skinsList;

    public int FindCurSkinNum()
    {
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].skin.Name == CharacterSkinManager.instance.currentSkin.Name)
            {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// Uses the existing currentSkin entry both as the first list item and as the template. Every
    /// manager skin whose name differs from the template's is cloned under the same parent. The
    /// list order is therefore the template's skin first, then the manager's order.
    /// </summary>
    public void GetAllSkins()
    {
        skinsList = new List<UI_ShopItem_Character>();
        skinsList.Add(currentSkin);
        foreach (var item in CharacterSkinManager.instance.skinsList)
        {
            if (item.Name != currentSkin.skin.Name)
            {
                UI_ShopItem_Character itemCharacter = Instantiate(currentSkin.gameObject).GetComponent<UI_ShopItem_Character>();
                // Assigning transform.parent keeps the clone's world position and makes it the
                // last child.
                itemCharacter.transform.parent = currentSkin.gameObject.transform.parent;
                itemCharacter.skin = item;
                skinsList.Add(itemCharacter);
            }
        }
    }
    public override void UpdateShop()
    {
        int i = FindCurSkinNum();
        scroll.SetPage(i);
        // This index points into skinsList, so it relies on skinsList already being filled.
        currentSkin = skinsList[i];
        UpdateSkinInfo();
    }

    public void UpdateSkinInfo()
    {
        IsLocked = currentSkin.skin.IsLocked;
        Name = currentSkin.skin.Name;
        sprite = currentSkin.skin.Image;
        Price = currentSkin.skin.Price;
    }
    /// <summary>
    /// pageIndex must be a valid skinsList index, so pages must line up with it.
    /// </summary>
    public override void OnNumChangeEvent(int pageIndex)
    {
        Num = pageIndex;
        currentSkin = skinsList[pageIndex];
        UpdateSkinInfo();
    }
    public void OnBackClick()
    {
        currentSkin = skinsList[FindCurSkinNum()];
        UpdateSkinInfo();
    }
    public void OnPlayClick()
    {
        CharacterSkinManager.instance.currentSkin = currentSkin.skin;
    }
}
