/*
 * Slides a window's content panel in from, and back out to, a point just past one edge of the
 * window, optionally fading a background image alongside it, whenever the sibling UIWindow raises
 * its tweened show or hide event. Start records the panel's resting position and the background
 * alpha, precomputes the four off-edge points, marks the window as tweened and subscribes. Both
 * handlers use the window's IsTweening flag as a lock, set before tweening and cleared only in the
 * move tween's completion callback.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UIWindow))]
public class UITweenForWindow : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField]
    private RectTransform _tweenViewRect;
    [SerializeField]
    private Image _fadeBackground;
    [SerializeField]
    private UITweenForWindowInfo _openTweenInfo;
    [SerializeField]
    private UITweenForWindowInfo _closeTweenInfo;
    [SerializeField]
    private float _bonusOffset = 0.1f;
    #endregion

    #region Members
    private RectTransform _windowRect;
    /// <summary>
    /// Resting world position captured in Start; every show tween ends here and every hide tween
    /// starts here.
    /// </summary>
    private Vector3 _defaultPosition;
    private float _defaultAlpha;
    private Vector3 _leftMiddlePosition;
    private Vector3 _rightMiddlePosition;
    private Vector3 _topMiddlePosition;
    private Vector3 _bottomMiddlePosition;
    #endregion

    #region Unity Methods
    public void Start()
    {
        UIWindow window = GetComponent<UIWindow>();
        _windowRect = GetComponent<RectTransform>();

        // Init Values
        _defaultPosition = _tweenViewRect.transform.position;
        if(_fadeBackground != null)
        {
            _defaultAlpha = _fadeBackground.color.a;
        }

        Canvas parentCanvas = GetComponentInParent<Canvas>();
        // Each size is scaled by scaleFactor / referencePixelsPerUnit: an 800-wide window and
        // 600-wide panel at scale 1 and 100 pixels per unit give 8 and 6, so the left point is
        // window x − 4 − 3 − 0.1 = x − 7.1, which puts the panel's right edge 0.1 beyond the
        // window's left edge. These points are fixed from the layout at Start.
        float windowRectX = parentCanvas.scaleFactor * (_windowRect.rect.width / parentCanvas.referencePixelsPerUnit);
        float windowRectY = parentCanvas.scaleFactor * (_windowRect.rect.height / parentCanvas.referencePixelsPerUnit);
        float tweenRectX = parentCanvas.scaleFactor * (_tweenViewRect.rect.width / parentCanvas.referencePixelsPerUnit);
        float tweenRectY = parentCanvas.scaleFactor * (_tweenViewRect.rect.height / parentCanvas.referencePixelsPerUnit);

        _leftMiddlePosition = new Vector3(_windowRect.position.x - windowRectX / 2f - tweenRectX / 2f - _bonusOffset, _windowRect.position.y);
        _rightMiddlePosition = new Vector3(_windowRect.position.x + windowRectX / 2f + tweenRectX / 2f + _bonusOffset, _windowRect.position.y);
        _topMiddlePosition = new Vector3(_windowRect.position.x, _windowRect.position.y + windowRectY / 2f + tweenRectY / 2f + _bonusOffset);
        _bottomMiddlePosition = new Vector3(_windowRect.position.x, _windowRect.position.y - windowRectY / 2f - tweenRectY / 2f - _bonusOffset);

        // Enable Tween
        window.IsTweened = true;

        // Subscribe Tween Events
        window.onTweenedShowEvent += OnTweenedShowEvent;
        window.onTweenedHideEvent += OnTweenedHideEvent;

        // A window already visible at Start plays its open tween immediately.
        if (window.isActiveAndEnabled)
        {
            OnTweenedShowEvent(window);
        }
    }
    #endregion

    #region Tween Events
    private void OnTweenedShowEvent(UIWindow window)
    {
        // With no open tween type the panel is left in place and OnShowTweenCompleted is not
        // called.
        if (_openTweenInfo.TweenType == UITweenForWindowType.None)
        {
            return;
        }

        if(window.IsTweening)
        {
            return;
        }
                
        SoundManager.instance.PlaySound(SoundId.Pop_Up_In);  
        window.IsTweening = true;

        _tweenViewRect.position = GetTweenTypePosition(_openTweenInfo);

        if (_fadeBackground != null)
        {
            LeanTween.value(0, _defaultAlpha, _openTweenInfo.Time)
                .setOnUpdate(SetFadeBackgroundAlpha)
                .setEase(_openTweenInfo.Easing);
        }

        LeanTween.move(_tweenViewRect.gameObject, _defaultPosition, _openTweenInfo.Time)
                .setEase(_openTweenInfo.Easing)
                .setOnComplete(delegate() 
        {
            window.IsTweening = false;
            window.OnShowTweenCompleted();
        });
    }

    /// <summary>
    /// Color is a struct and the property returns a copy, so alpha is changed on the copy and
    /// written back.
    /// </summary>
    private void SetFadeBackgroundAlpha(float alpha)
    {
        Color color = _fadeBackground.color;
        color.a = alpha;
        _fadeBackground.color = color;
    }

    private void OnTweenedHideEvent(UIWindow window)
    {
        // This runs before the lock check, so a None close hides the window even while a tween
        // runs.
        if (_closeTweenInfo.TweenType == UITweenForWindowType.None)
        {
            window.CloseInstantly();
            return;
        }
        // Check tween is working. Return if tween is working.
        if (window.IsTweening)
        {
            // A hide requested while the open tween runs is dropped and the window stays open.
            return;
        }
        
        SoundManager.instance.PlaySound(SoundId.Pop_Up_Out);  
        
        window.IsTweening = true;

        Vector3 tweenToPosition = GetTweenTypePosition(_closeTweenInfo);

        if (_fadeBackground != null)
        {
            LeanTween.value(_defaultAlpha, 0, _closeTweenInfo.Time)
                .setOnUpdate(SetFadeBackgroundAlpha)
                .setEase(_closeTweenInfo.Easing);
        }

        // Resetting first makes every close start from the resting position.
        _tweenViewRect.position = _defaultPosition;

        LeanTween.move(_tweenViewRect.gameObject, tweenToPosition, _closeTweenInfo.Time)
            .setEase(_closeTweenInfo.Easing)
            .setOnComplete(delegate ()
        {
            // Clear the flag before closing so a hidden-event listener may reopen the window with
            // its tween.
            window.IsTweening = false;
            window.CloseInstantly();
        });
    }

    #endregion

    /// <summary>
    /// Any tween type not listed here yields the world origin.
    /// </summary>
    private Vector3 GetTweenTypePosition(UITweenForWindowInfo info)
    {
        switch (info.TweenType)
        {
            case UITweenForWindowType.SlideBottom:
                return _bottomMiddlePosition;
            case UITweenForWindowType.SlideLeft:
                return _leftMiddlePosition;
            case UITweenForWindowType.SlideRight:
                return _rightMiddlePosition;
            case UITweenForWindowType.SlideTop:
                return _topMiddlePosition;
        }

        return Vector3.zero;
    }
}
