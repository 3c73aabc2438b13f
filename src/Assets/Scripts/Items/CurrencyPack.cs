/*
 * Represents a currency pack that is always available and credits one virtual currency from its
 * catalog bundle on purchase. Pricing works as it does for bundles: the platform store's price for
 * real-money items, otherwise a cents-based fallback, or the base price for other currencies.
 * ContentString pairs the quantity with a sprite tag chosen by item class, and OnCancel shows the
 * OK-only purchase-failed dialog.
 */
using Assets.Scripts.UI.Windows;

namespace Assets.Scripts.Items
{
    [System.Serializable]
    public class CurrencyPack : BaseItem
    {
        public CurrencyPack(PlayFab.ClientModels.CatalogItem catalogItem, ItemClass itemClass) : base(catalogItem, itemClass)
        {
            
        }

        /// <summary>
        /// Overrides the base check so a pack is always listed as available.
        /// </summary>
        public override bool IsAvailable => true;

        public override string PriceString
        {
            get
            {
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
        
        /// <summary>
        /// SCPack items get sprite 0 and every other class gets sprite 1; for example, an SCPack
        /// with a quantity of 500 gives "500 &lt;sprite index=0&gt;".
        /// </summary>
        public string ContentString => Quantity + " " + (ItemClass == ItemClass.SCPack ? "<sprite index=0>" : "<sprite index=1>");

        public override void OnSuccess(ShopManager.Transaction transaction)
        {
            base.OnSuccess(transaction);
            UserProfileInventory currentInventory = UserProfileManager.instance.CurrentUser.Inventory;

            // The loop stops at the first HC or SC entry it meets, so only one currency is
            // credited even when both are listed; which one is credited depends on the
            // dictionary's enumeration order.
            foreach (var keyValuePair in _catalogItem.Bundle.BundledVirtualCurrencies)
            {
                if (keyValuePair.Key == "HC")
                {
                    currentInventory.HardCurrency += (int) keyValuePair.Value;
                    break;
                }

                if (keyValuePair.Key == "SC")
                {
                    currentInventory.SoftCurrency += (int) keyValuePair.Value;
                    break;
                }
            }
        }

        public override void OnCancel()
        {
            base.OnCancel();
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
