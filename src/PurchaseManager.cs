/*
 * Chooses one payment back end from the child components and sends real-money purchases to it.
 * PurchaseManager takes the first child PaymentPlatformBase whose IsAvailable is true and enables
 * its GameObject on Awake. Once the shop's store has downloaded, it gives that platform the
 * catalog items that can be bought with real money. Each purchase must pass checks for a platform,
 * payment capability and a pending transaction before it reaches the platform, which reports back
 * through the callbacks it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Items;
using ZenleRix;
using UnityEngine;

public class PaymentPlatformBase : MonoBehaviour
{
    /// <summary>
    /// Static, so every platform instance shares the item list from the latest Initialize call.
    /// </summary>
    protected static List<BaseItem> products;
    protected BaseItem currentProduct;
    protected Action onFail;
    protected Action onSuccess;
    protected bool canMakePayments;

    public virtual bool IsAvailable
    {
        get { return false; }
    }

    public virtual bool CanMakePayments
    {
        get { return canMakePayments; }
    }

    /// <summary>
    /// A purchase counts as pending while currentProduct holds an item, and PurchaseManager refuses
    /// another purchase during that time.
    /// </summary>
    public virtual bool InTransaction
    {
        get { return currentProduct != null; }
    }

    public virtual void Initialize(List<BaseItem> items)
    {
        products = items;
        Subscribe();
    }

    public virtual void Subscribe()
    {
    }

    public virtual void Unsubscribe()
    {
    }

    public virtual void PurchaseProduct(BaseItem item, Action onSuccess, Action onFail)
    {
        this.onSuccess = onSuccess;
        this.onFail = onFail;
    }

    protected virtual void CreatePurchaseOnServer(string receipt, string signature, string currency, int priceInPennies)
    {
    }

    public virtual void Restore(Action onRestoreFinished)
    {
    }

    public virtual string GetPriceForItem(string itemId)
    {
        return string.Empty;
    }
}

public class PurchaseManager : Singleton<PurchaseManager>
{
    private PaymentPlatformBase currentPlatform;

    public PaymentPlatformBase CurrentPlatform
    {
        get
        {
            // Inactive children are included so a disabled platform object can still be found. A
            // non-null result is cached, while a null result makes the search run again on every
            // access.
            return currentPlatform ?? (currentPlatform = GetComponentsInChildren<PaymentPlatformBase>(true).FirstOrDefault(p => p.IsAvailable));
        }
    }
    protected override void Awake()
    {
        base.Awake();

        if (CurrentPlatform != null)
        {
            CurrentPlatform.gameObject.SetActive(true);
        }
    }

    public void Start()
    {
        ShopManager.instance.OnStoreDownloaded += InitializePlatform;
    }

    private void InitializePlatform(ShopManager manager)
    {
        if (CurrentPlatform == null)
        {
            return;
        }
        Debug.Log("Current Platform initalizing... ");

        CurrentPlatform.Initialize(manager.AllItems.Where(item => item.CanBeBoughtWithRealMoney).ToList());
    }

    /// <summary>
    /// Returning false calls neither callback, so the caller must treat false as a failure itself.
    /// </summary>
    public bool PurchaseProduct(BaseItem item, Action onSuccess, Action onFail)
    {
        if (CurrentPlatform == null)
        {
            return false;
        }
        if (!CurrentPlatform.CanMakePayments)
        {
            Debug.LogError("Can't make payments on current platform!");
            return false;
        }
        if (CurrentPlatform.InTransaction)
        {
            Debug.LogWarning("Pending transaction in background. Can't make another purchase!");
            return false;
        }

        CurrentPlatform.PurchaseProduct(item, onSuccess, onFail);
        return true;
    }

    public void Restore(Action onRestoreFinished)
    {
        CurrentPlatform.Restore(onRestoreFinished);
    }

    protected override void OnDestroy()
    {
        if (CurrentPlatform != null)
        {
            CurrentPlatform.Unsubscribe();
        }
        base.OnDestroy();
    }
}
