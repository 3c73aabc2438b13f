/*
 * Adds a selection flag to shop items, and every change to it is reported through NotifyProperty.
 * Select marks this item and clears the flag on every other selectable shop item of the same
 * class. A zero price counts as owned, and the fb_avatar avatar swaps its icon and name on
 * construction and on language change, depending on the Facebook login setting.
 */
namespace Assets.Scripts.Items
{
    [System.Serializable]
    public class SelectableItem : BaseItem
    {
        protected bool _selected = false;

        public SelectableItem(PlayFab.ClientModels.CatalogItem catalogItem, ItemClass itemClass) : base(catalogItem,
            itemClass)
        {
            CheckIfFacebookName();
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                NotifyProperty("Selected", _selected);
            }
        }

        /// <summary>
        /// A zero price means owned unless the currency is NA; for example, Price 0 with Currency
        /// SC is owned, while Price 0 with NA still needs _owned.
        /// </summary>
        public override bool Owned => ((int) Price == 0 && "NA" != Currency) || _owned;

        public void Select()
        {
            // Returning early skips the sound and the scan when this item is already selected.
            if (this.Selected)
                return;
            
            SoundManager.instance.PlaySound(SoundId.Select_Shop);
            // Every shop item is scanned, and the ItemClass check inside the loop limits the
            // changes to this item's class.
            var filteredList = ShopManager.instance.AllItems.FindAll(item => item is SelectableItem)
                .ConvertAll(item => item as SelectableItem);
            foreach (SelectableItem item in filteredList)
            {

                if (item.ItemClass != this.ItemClass)
                    continue;
                if (item == this)
                {
                    Selected = true;
                    continue;
                }

                item.Selected = false;
            }
        }

        public void Deselect()
        {
            Selected = false;
        }

        public override void OnLanguageChanged(Foundation.LocalizationService service)
        {
            base.OnLanguageChanged(service);
            CheckIfFacebookName();
        }

        public void CheckIfFacebookName()
        {
            // Only the avatar item with id fb_avatar is affected; its icon and localized name
            // switch between the Facebook and guest versions.
            if (ItemClass == ItemClass.Avatar && ItemId == "fb_avatar")
            {
                Icon = ResourcesManager.LoadAvatar("fb_avatar", LoginManager.instance.UseFacebookToLogin);
                DisplayName = LoginManager.instance.UseFacebookToLogin
                    ? Foundation.LocalizationService.Instance.Get("Item.Avatar.fb_avatar.facebook.Name")
                    : Foundation.LocalizationService.Instance.Get("Item.Avatar.fb_avatar.guest.Name");
            }
        }
    }
}
