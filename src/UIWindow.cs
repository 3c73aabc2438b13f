/*
 * Base window that shows and hides by toggling its GameObject and raising shown and hidden events,
 * with an optional tweened path. When IsTweened is set, Open and Close raise tweened show or hide
 * events and leave the animation to subscribers; for hide, a subscriber must later call
 * CloseInstantly for the window to deactivate.
 */
using System;
using UnityEngine;
using Foundation.Databinding;

public class UIWindow : ObservableBehaviour
{
    #region Serialized Fields
    [SerializeField]
    UIWindowId _id;
    #endregion

    #region Members
    private bool _isTweened;
    private bool _isTweening;
    #endregion
    
    #region Serialized Fields
    [SerializeField]
    private bool _isStackable = true;
    
    #endregion

    #region Properties
    public bool IsStackable
    {
		get
		{
            return _isStackable;
		}
	}
    public UIWindowId Id
    {
        get
        {
            return _id;
        }
    }

    public bool IsTweened
    {
        get
        {
            return _isTweened;
        }
        set
        {
            _isTweened = value;
        }
    }

    public bool IsTweening
    {
        get
        {
            return _isTweening;
        }
        set
        {
            _isTweening = value;
        }
    }
    #endregion

    #region Events
    public event System.Action<UIWindow> onTweenedShowEvent;
    public event System.Action<UIWindow> onTweenedHideEvent;

    public event System.Action<UIWindow> onShownEvent;
    public event System.Action<UIWindow> onHiddenEvent;

    public event System.Action<UIWindow> onInitializeEvent;
    #endregion

    #region Methods
    public virtual void Open()
    {
        // Only an inactive window tweens open; an active one just re-raises the shown event.
        if (!gameObject.activeSelf && IsTweened)
        {
            OpenTweened();
        }
        else
        {
            OpenInstantly();
        }
    }

    public virtual void Close()
    {
        // An inactive window just deactivates again and raises hidden.
        if (gameObject.activeSelf && IsTweened)
        {
            CloseTweened();
        }
        else
        {
            CloseInstantly();
        }
    }

    public virtual void OpenInstantly()
    {
        gameObject.SetActive(true);
        if (onShownEvent != null) { onShownEvent(this); }
    }

    public virtual void CloseInstantly()
    {
        gameObject.SetActive(false);
        if (onHiddenEvent != null) { onHiddenEvent(this); }
    }

    private void OpenTweened()
    {
        // Activation comes first, so show subscribers start their tween on an active object.
        OpenInstantly();

        if (onTweenedShowEvent != null) { onTweenedShowEvent(this); }
    }

    private void CloseTweened()
    {
        // With no subscriber nothing happens and the window stays active.
        if (onTweenedHideEvent != null) { onTweenedHideEvent(this); }
    }

    public virtual void OnBackButtonPress()
    {
        Close();
    }

    public virtual void OnShowTweenCompleted()
    {
    }
    #endregion
}
