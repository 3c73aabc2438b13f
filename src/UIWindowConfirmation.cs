/*
 * General confirmation dialog with optional OK and Cancel buttons, texts and callbacks bound
 * through NotifyProperty. Initialize resets everything, and the SetButton methods then attach
 * callbacks and labels. Locking keeps the dialog on screen and makes Initialize, Close and
 * OpenInstantly ignore calls until CloseAndUnLock.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ZenleRix;

public class UIWindowConfirmation : UIWindow
{




    /// <summary>
    /// Bit flags: Ok | Cancel (3) shows both buttons; None is treated like Ok, so the dialog always
    /// has a way to close.
    /// </summary>
    [Flags]
    public enum Options
    {
        None = 0,
        Ok = 1 << 0,
        Cancel = 1 << 1,
    }

	private const string DEFAULT_TITLE = "Notice";
	private const string DEFAULT_MESSAGE = "Do you accept?";
	/// <summary>
	/// These two are localization keys, unlike the title and message defaults, which are shown as
	/// written.
	/// </summary>
	private const string DEFAULT_OK = "Text.OK";
	private const string DEFAULT_CANCEL = "Text.Cancel";



	private bool _okButtonVisible;
	public bool OKButtonVisible
	{
		get
		{
			return _okButtonVisible;
		}
		set
		{
			_okButtonVisible = value;
			NotifyProperty("OKButtonVisible", value);
		}
	}

	private bool _cancelButtonVisible;
	public bool CancelButtonVisible
	{
		get
		{
			return _cancelButtonVisible;
		}
		set
		{
			_cancelButtonVisible = value;
			NotifyProperty("CancelButtonVisible", value);
		}
	}

	private string _okButtonText;
	public string OKButtonText
	{
		get
		{
			return _okButtonText;
		}
		set
		{
			_okButtonText = value;
			NotifyProperty("OKButtonText", value);
		}
	}

	private string _cancelButtonText;
	public string CancelButtonText
	{
		get
		{
			return _cancelButtonText;
		}
		set
		{
			_cancelButtonText = value;
			NotifyProperty("CancelButtonText", value);
		}
    }

    private string _messageText;
    public string MessageText
    {
        get
        {
            return _messageText;
        }
        set
        {
            _messageText = value;
            NotifyProperty("MessageText", value);
        }
    }

    private string _titleText;
    public string TitleText
    {
        get
        {
            return _titleText;
        }
        set
        {
            _titleText = value;
            NotifyProperty("TitleText", value);
        }
    }

    public bool IsLocked
    {
        get;
        private set;
    }

	public event Action onOkClick;
	public event Action onCancelClick;
    public event Action onBackButtonClick;

	/// <summary>
	/// Ignored entirely while locked; otherwise it clears every callback left by the previous
	/// caller, so callbacks must be attached with the SetButton methods after this call.
	/// </summary>
	public void Initialize(Options options, string text = null, string title = null)
	{
		if (IsLocked)
		{
			Debug.LogWarning("UIWindowConfirmation is LOCKED");
			return;
		}

		onOkClick = null;
		onCancelClick = null;
        onBackButtonClick = null;

        OKButtonVisible = (options & Options.Ok) == Options.Ok || options == Options.None;
		CancelButtonVisible = (options & Options.Cancel) == Options.Cancel;

        MessageText = string.IsNullOrEmpty(text) ? DEFAULT_MESSAGE : text;
        TitleText = string.IsNullOrEmpty(title) ? DEFAULT_TITLE : title;

        OKButtonText = Foundation.LocalizationService.Instance.Get(DEFAULT_OK);
        CancelButtonText = Foundation.LocalizationService.Instance.Get(DEFAULT_CANCEL);
    }

    public void SetButtonOk(Action callback, string text = null)
	{
		onOkClick = callback;

        OKButtonText = string.IsNullOrEmpty(text) ? Foundation.LocalizationService.Instance.Get(DEFAULT_OK) : text;
    }

	public void SetButtonCancel(Action callback, string text = null)
	{
		onCancelClick = callback;

        CancelButtonText = string.IsNullOrEmpty(text) ? Foundation.LocalizationService.Instance.Get(DEFAULT_CANCEL) : text;
    }

    public void SetOnBackButtonClick(Action callback)
    {
        onBackButtonClick = callback;
    }

    /// <summary>
    /// Ignored while the window tweens; the back callback runs first and then the cancel path, so a
    /// cancel callback fires on back too.
    /// </summary>
    public override void OnBackButtonPress()
    {
        if (IsTweening)
            return;

        if (onBackButtonClick != null)
        {
            onBackButtonClick();
        }       

        OnCancelClick();
    }

	/// <summary>
	/// Close is requested before the callback runs; while locked the window stays open but the
	/// callback still fires.
	/// </summary>
	public void OnOkClick()
	{
		Close();

		if(onOkClick != null)
		{
			onOkClick();
		}
	}

	public void OnCancelClick()
	{
		Close();

		if(onCancelClick != null)
		{
			onCancelClick();
		}
	}

	public void OpenAndLock()
	{
		Open();

		IsLocked = true;
	}

	/// <summary>
	/// Unlocking must come first, because Close does nothing while IsLocked is set.
	/// </summary>
	public void CloseAndUnLock()
	{
		IsLocked = false;

		Close();
	}

	public override void Close ()
	{
		if(!IsLocked)
			base.Close ();
	}

	public override void OpenInstantly ()
	{
		if(!IsLocked)
			base.OpenInstantly ();
	}
}
