/*
 * Exposes the current special offer to data binding and counts down its remaining time. It reads
 * the offer from SpecialOfferManager on Start and on each change event, then sets IsActive,
 * CurrentItem and the end time. A coroutine lowers Timer once per elapsed second until it reaches
 * zero, then marks the offer inactive. Every property setter raises NotifyProperty so bound views
 * refresh.
 */
using Assets.Scripts.Items;
using ZenleRix;
using Foundation.Databinding;
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SpecialOfferListener : ObservableBehaviour
{
    private bool _isActive;

    public bool IsActive
    {
        get { return _isActive; }
        set 
        { 
            _isActive = value;
            NotifyProperty("IsActive", value);
        }
    }

    private BundleItem _currentItem;

    public BundleItem CurrentItem
    {
        get { return _currentItem; }
        set 
        { 
            _currentItem = value;
            NotifyProperty("CurrentItem", value);
        }
    }

    private DateTime _specialOfferEndTime;

    public DateTime SpecialOfferEndTime
    {
        get { return _specialOfferEndTime; }
        set 
        { 
            _specialOfferEndTime = value;
            NotifyProperty("SpecialOfferEndTime", value);
        }
    }

    private TimeSpan _timer;

    public TimeSpan Timer
    {
        get { return _timer; }
        set 
        { 
            _timer = value;
            NotifyProperty("Timer", value);
            // TimerString has no setter, so its change is announced here each time Timer changes.
            NotifyProperty("TimerString", TimerString);
        }
    }

    public string TimerString
    {
        get { return Timer.ToShortString(); }
    }

    /// <summary>
    /// Keeps OnEnable and OnDisable from acting before Start has subscribed, since OnEnable runs
    /// before Start.
    /// </summary>
    private bool _isInitialized = false;

    private void Start()
    {
        OnSpecialOfferChanged(SpecialOfferManager.instance.CurrentItem );
        SpecialOfferManager.instance.onSpecialOfferChanged += OnSpecialOfferChanged;
        _isInitialized = true;
    }

    private void OnEnable()
    {
        if(!_isInitialized) return;

        // Coroutines stop and offers go unheard while disabled, so the listener subscribes again
        // and the countdown is restarted from the real end time on re-enable.
        SpecialOfferManager.instance.onSpecialOfferChanged += OnSpecialOfferChanged;
        OnSpecialOfferChanged(SpecialOfferManager.instance.CurrentItem);
    }

    private void OnDisable()
    {
        if (!_isInitialized) return;

        if (SpecialOfferManager.instance != null)
            SpecialOfferManager.instance.onSpecialOfferChanged -= OnSpecialOfferChanged;
        StopAllCoroutines();
    }

    private void OnSpecialOfferChanged(BundleItem item)
    {
        IsActive = item != null;
        CurrentItem = item;

        if (IsActive)
        {
            SpecialOfferEndTime = SpecialOfferManager.instance.SpecialOfferEndTime;
            // If the end time has already passed, the span is negative, so the countdown loop
            // exits at once and clears IsActive.
            Timer = SpecialOfferEndTime - TimeManager.instance.GetUTC();

            StartCoroutine(TimerCoroutine());
        }
        else
        {
            StopAllCoroutines();
        }
    }

    private IEnumerator TimerCoroutine()
    {
        // Frame times accumulate in time, and each time a full second builds up, Timer loses one
        // second and the remainder carries over. For example, 0.6 plus 0.5 gives 1.1, so Timer
        // drops one second and 0.1 remains.
        float time = 0.0f;
        while (Timer.TotalSeconds > 0.0f)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            if (time >= 1)
            {
                Timer = Timer.Subtract(new TimeSpan(0, 0, 0, (int)time));
                time -= 1;
            }
        }
        IsActive = false;
    }

    public void OnOfferClick()
    {
        UIWindowManager.instance.OpenWindow(UIWindowId.BundleItem);
    }
}
