/*
 * A result message that closes itself three seconds after it opens. For the first half second the
 * close button does nothing. After that, a press stops the timer and closes the window at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIWindowGameResultMessage : UIWindow
{
    private bool _hasWon;
    private bool _isShown;

    public bool HasWon
    {
        get { return _hasWon; }
        set
        {
            _hasWon = value;
            NotifyProperty("HasWon", value);
        }
    }

    public void Initialize(bool hasWon)
    {
        HasWon = hasWon;
    }

    public override void Open()
    {
        base.Open();
        _isShown = false;
        StartCoroutine(ClosingCoroutine());
    }

    private IEnumerator ClosingCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        _isShown = true;
        yield return new WaitForSeconds(2.5f);
        Close();
    }

    public void OnCloseButtonClick()
    {
        if(!_isShown)
            return;
        
        // Stopping the coroutine keeps its timed Close from running a second time.
        StopAllCoroutines();
        Close();
    }
}
