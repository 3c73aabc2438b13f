using ZenleRix;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ZenleRix.Sounds;
using TMPro;

public class UITutorial : Foundation.Databinding.ObservableBehaviour
{
	private bool _isVisible = true;
	private bool _isShowing = true;
	private int _shownInstantFrame;
	public bool IsVisible
	{
		get { return _isVisible; }
		set { _isVisible = value; NotifyProperty("IsVisible", value); }
	}
	
	public void Update()
	{
		// While a hint is pending or shown, any tap dismisses it and cancels the delayed show; the
		// tap that showed it at once is not one of them.
		if (Input.GetMouseButtonDown(0) && _isShowing && Time.frameCount != _shownInstantFrame)
		{
			Hide();
		}
	}
	
	public void ShowDelayed()
	{
		// Skipped while a show is already pending, so the delay does not restart.
		if (_isShowing) { return; }
		Hide();
		
		gameObject.SetActive(true);
        StartCoroutine(DelayedShow());
	}
	
	public void ShowInstant()
	{
		if (IsVisible)
		{
			return;
		}
		
		StopAllCoroutines();
		Hide();
		gameObject.SetActive(true);
		IsVisible = true;
		_isShowing = true;
		_shownInstantFrame = Time.frameCount;
	}
	
	private IEnumerator DelayedShow()
	{
		_isShowing = true;
		// In the first-time tutorial, the first wave waits 0.5 s and later waves 2.5 s; otherwise
		// the hint waits 5 s.
		if (GameManager.instance.IsFTUEActive)
		{
			if (GameManager.instance.GameLogic.CurrentWave == 1)
			{
				yield return new WaitForSeconds(.5f);
			}
			else
			{
				yield return new WaitForSeconds(2.5f);	
			}
		}
		else
		{
			yield return new WaitForSeconds(5f);
		}
		IsVisible = true;
	}
	
	public void Hide()
	{
		StopAllCoroutines();
		IsVisible = false;
		_isShowing = false;
	}
}
