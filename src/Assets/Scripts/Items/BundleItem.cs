/*
 * Models a purchasable bundle whose hard and soft currency amounts and icon are read from its
 * catalog entry when it is constructed. PriceString prefers the store platform's price for
 * real-money items and otherwise builds a price from the catalog value. OnSuccess credits the
 * first bundled item through ShopManager, then adds the cached currency amounts to the current
 * user's inventory. OnCancel shows a purchase-failed confirmation window with a single OK button.
 */
using System.Linq;
using Assets.Scripts.UI.Windows;

namespace Assets.Scripts.Items
{
    [System.Serializable]
    public class BundleItem : BaseItem
    {
        private int _scQuantity;
        private int _hcQuantity;

        public BundleItem(PlayFab.ClientModels.CatalogItem catalogItem, ItemClass itemClass) : base(catalogItem,
            itemClass)
        {
            // Only the keys HC and SC are read and any other currency code is ignored; a missing
            // key leaves that quantity at zero.
            foreach (var keyValuePair in _catalogItem.Bundle.BundledVirtualCurrencies)
            {
                if (keyValuePair.Key == "HC")
                {
                    HCQuantity = (int) keyValuePair.Value;
                }

                if (keyValuePair.Key == "SC")
                {
                    SCQuantity = (int) keyValuePair.Value;
                }
            }

            // The icon is loaded as a Ball item using the first bundled item id, whatever that
            // item's class is; with no bundled items the Icon is left as it was.
            string bundledName = catalogItem.Bundle.BundledItems.FirstOrDefault();
            if (bundledName != null)
            {
                this.Icon = ResourcesManager.LoadItemIcon(ItemClass.Ball, bundledName, false);
            }
        }

        public int SCQuantity
        {
            get { return _scQuantity; }
            private set
            {
                _scQuantity = value;
            }
        }
        
        /// <summary>
        /// A positive amount counts as bundled, so a zero amount hides that currency.
        /// </summary>
        public bool HasSCBundled => SCQuantity > 0;
        
        public int HCQuantity
        {
            get { return _hcQuantity; }
            private set
            {
                _hcQuantity = value;
            }
        }
        
        public bool HasHCBundled => HCQuantity > 0;
        
        public override string PriceString
        {
            get
            {
                // RM marks a real-money price, and Price is read as cents: when the platform
                // returns nothing, 499 becomes 4.99 and is shown as "4.99 $".
                if (Currency == "RM")
                {
                    var priceFromStore = PurchaseManager.instance.CurrentPlatform.GetPriceForItem(ItemId);
                    if (!priceFromStore.IsNullOrEmpty())
                        return priceFromStore;
                    return ((int) Price / 100f).ToString("0.00") + " $";
                }
                return base.PriceString;
            }
        }

        public override void OnSuccess(ShopManager.Transaction transaction)
        {
            base.OnSuccess(transaction);
            
            UserProfileInventory currentInventory = UserProfileManager.instance.CurrentUser.Inventory;

            PlayFab.ClientModels.ItemInstance newItemInstance = new PlayFab.ClientModels.ItemInstance();
            // Only the first bundled item is credited, matching the icon chosen in the
            // constructor; a bundle of currencies only credits no item.
            newItemInstance.ItemId = _catalogItem.Bundle.BundledItems.FirstOrDefault();

            if (newItemInstance.ItemId != null)
                ShopManager.AddItemInstances(new System.Collections.Generic.List<PlayFab.ClientModels.ItemInstance>
                    {newItemInstance}, true);
            
            // Currencies are credited from the quantities cached in the constructor rather than by
            // reading the catalog bundle again.
            currentInventory.HardCurrency += HCQuantity;
            currentInventory.SoftCurrency += SCQuantity;
        }

        public override void OnCancel()
        {
            base.OnCancel();
            // The shared confirmation window is reinitialized with a single OK option, the
            // localized error texts and an OK label before it is opened.
            var confirmation = UIWindowManager.instance.GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation);
            confirmation.Initialize(UIWindowConfirmation.Options.Ok,
                Foundation.LocalizationService.Instance.Get("Text.Long.PurchaseError"),
                Foundation.LocalizationService.Instance.Get("Text.PurchaseFailed")
            );
            confirmation.SetButtonOk(null, Foundation.LocalizationService.Instance.Get("Text.OK"));
            confirmation.Open();
        }
    }
}
