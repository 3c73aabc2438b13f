using System;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// The free coins part of the free coins window: shows the reward and the time left until it can
/// be claimed, and enables the claim button when the time is up. A claim starts the full cooldown
/// again.
/// </summary>
public class FreeCurrencyTimerModule : ObservableBehaviour
{
    /// <summary>
    /// Called when the player claims the reward.
    /// </summary>
    public Action onClaimClick;

    private int _reward;
    private bool _isClaimable;
    private TimeSpan _timeLeft;
    private DateTime _claimableAt;
    private int _cooldownMinutes;
    private bool _isOn;

    public int Reward
    {
        get { return _reward; }
        set
        {
            _reward = value;
            NotifyProperty("Reward", value);
        }
    }

    public bool IsClaimable
    {
        get { return _isClaimable; }
        set
        {
            _isClaimable = value;
            NotifyProperty("IsClaimable", value);
        }
    }

    public TimeSpan TimeLeft
    {
        get { return _timeLeft; }
        set
        {
            _timeLeft = value;
            NotifyProperty("TimeLeft", value);
            NotifyProperty("TimeLeftString", TimeLeftString);
        }
    }

    /// <summary>
    /// E.g. "59m 30s"; empty once claimable.
    /// </summary>
    public string TimeLeftString
    {
        get { return TimeLeft.ToShortString(); }
    }

    /// <summary>
    /// Starts the countdown; a timeLeft of zero or less makes the reward claimable at once.
    /// </summary>
    public void TurnOn(int reward, TimeSpan timeLeft, int cooldownMinutes)
    {
        Reward = reward;
        _cooldownMinutes = cooldownMinutes;
        _claimableAt = DateTime.UtcNow + timeLeft;
        _isOn = true;
        Refresh();
    }

    public void TurnOff()
    {
        _isOn = false;
    }

    public void OnClaimClick()
    {
        if (!_isOn || !IsClaimable)
        {
            return;
        }

        // The next claim waits a full cooldown from now.
        _claimableAt = DateTime.UtcNow.AddMinutes(_cooldownMinutes);
        Refresh();

        if (onClaimClick != null)
        {
            onClaimClick();
        }
    }

    private void Update()
    {
        if (_isOn)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Notifies only when the shown whole seconds or the claimable state change.
    /// </summary>
    private void Refresh()
    {
        TimeSpan left = _claimableAt - DateTime.UtcNow;
        if (left < TimeSpan.Zero)
        {
            left = TimeSpan.Zero;
        }

        left = TimeSpan.FromSeconds(Math.Ceiling(left.TotalSeconds));
        if (left != TimeLeft)
        {
            TimeLeft = left;
        }

        bool claimable = left == TimeSpan.Zero;
        if (claimable != IsClaimable)
        {
            IsClaimable = claimable;
        }
    }
}
