/*
 * Daily-gift window that shows a soft-currency amount and raises onClaimClick before closing when
 * the gift is claimed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWindowDailyGift : UIWindow 
{

    private int _softCurrency;
    public int SoftCurrency
    {
        get
        {
            return _softCurrency;
        }
        // The derived string is notified too, because it has no setter of its own to refresh its
        // binding.
        set
        {
            _softCurrency = value;
            NotifyProperty("SoftCurrency", value);
            NotifyProperty("SoftCurrencyString", SoftCurrencyString);
        }
    }

    public string SoftCurrencyString
    {
        get
        {
            // For example 50 becomes "50<sprite index=0>", with the currency icon drawn by
            // TextMeshPro's sprite tag.
            return SoftCurrency + "<sprite index=0>";
        }
    }

    public event Action onClaimClick;

    public void Initialize(int softCurrency)
    {
        SoftCurrency = softCurrency;
    }


    public void OnClaimClick()
    {
        if (onClaimClick != null)
        {
            onClaimClick();
        }

        Close();
    }

    public override void CloseInstantly()
    {
        base.CloseInstantly();
       
        // Clears claim subscribers, so handlers from this showing don't fire on the next claim.
        onClaimClick = null;
    }
}
