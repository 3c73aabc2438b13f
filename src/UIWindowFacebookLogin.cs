/*
 * A prompt window that shows a reward amount and a winning-streak flag, both set through
 * Initialize together with a callback. The main button runs that callback, if one was given, and
 * then closes the window. The exit button only closes it, so the callback is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
 
public class UIWindowFacebookLogin : UIWindow
{
	private bool _isWinningStreak;
	private int _reward;
    
    private Action _callback;

    public bool IsWinningStreak
    {
        get { return _isWinningStreak; }
        set
        {
            _isWinningStreak = value;
            NotifyProperty("IsWinningStreak", value);
        }
    }

    public int Reward
    {
        get { return _reward; }
        set
        {
            _reward = value;
            NotifyProperty("Reward", value);
        }
    }

    public void Initialize(bool isWinningStreak, int reward, Action callback)
    {
        _callback = callback;
        Reward = reward;
        IsWinningStreak = isWinningStreak;
    }

    public void OnButtonClick()
    {
        if(_callback != null)
            _callback();
        
        Close();
    }

    public void OnExitButtonClick()
    {
        Close();
    }
}
