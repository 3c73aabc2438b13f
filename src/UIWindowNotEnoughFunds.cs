/*
 * A not-enough-funds prompt whose callback runs only if the go-to-shop button was pressed.
 * Initialize clears the clicked flag each time it is called. The callback fires in CloseInstantly
 * after the base close and is then dropped, so it runs at most once per Initialize.
 */
using System;
using UnityEngine;

public class UIWindowNotEnoughFunds : UIWindow
{
    private bool _isHC;
    private Action _callback;
    private bool _clicked;
    
    /// <summary>
    /// True means hard currency.
    /// </summary>
    public bool IsHC
    {
        get { return _isHC; }
        set
        {
            _isHC = value;
            NotifyProperty("IsHC", value);
        }
    }

    public void Initialize(bool isHC, Action callback)
    {
        IsHC = isHC;
        _clicked = false;
        _callback = callback;
    }

    public void OnGoToShopClick()
    {
        _clicked = true;
        Close();
    }

    public override void CloseInstantly()
    {
        base.CloseInstantly();
        if (_callback != null && _clicked)
            _callback();
        _callback = null;
    }
}
