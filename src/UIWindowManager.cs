using System;
using System.Collections.Generic;
using Assets.Scripts.UI.Windows;
using ZenleRix;
using UnityEngine;

public class UIWindowManager : Singleton<UIWindowManager>
{
    private Dictionary<UIWindowId, UIWindow> _windows = new Dictionary<UIWindowId, UIWindow>();

    private Stack<UIWindowId> _windowStack = new Stack<UIWindowId>();
    public event Action<int> onActiveWindowCountChanged;

    private static float LastTimeExitConfirmationShowed = 0;

    /// <summary>
    /// Only stackable windows report to the stack; the rest open and close on their own. Duplicate
    /// ids make Add throw.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        var windows = GetComponentsInChildren<UIWindow>(true);
        foreach (var window in windows)
        {
            _windows.Add(window.Id, window);
            if(!window.IsStackable)
                continue;
            window.onShownEvent += OnWindowShown;
            window.onHiddenEvent += OnWindowHidden;
        }
    }

    /// <summary>
    /// All windows start hidden, whatever their state in the scene.
    /// </summary>
    protected void Start()
    {
        foreach (var window in _windows)
        {
            window.Value.gameObject.SetActive(false);
        }
    }

    public UIWindow GetWindow(UIWindowId id)
    {
        return _windows[id];
    }

	public T GetWindow<T>(UIWindowId id) where T: UIWindow
	{
		return _windows[id] as T;
	}

    public void OpenWindow(UIWindowId id)
    {
        GetWindow(id).Open();
    }

    /// <summary>
    /// The back button path lets the top window choose its own response instead of closing.
    /// </summary>
    public bool CloseTop(bool isBackClosing = false)
    {
        if(_windowStack.Count == 0)
            return false;

        if (isBackClosing)
        {
            GetWindow(_windowStack.Peek()).OnBackButtonPress();
        }
        else
        {
            GetWindow(_windowStack.Peek()).Close();
        }
        return true;
    }

    public void OpenTop()
    {
        GetWindow(_windowStack.Peek()).Open();
    }

    /// <summary>
    /// Pops each window before closing it, so the loop ends even when a close waits for its slide,
    /// and no hidden event opens the window beneath.
    /// </summary>
    public void CloseAll()
    {
        while (_windowStack.Count > 0)
        {
            GetWindow(_windowStack.Pop()).Close();
        }
    }

    public void CloseAllInstant()
    {
        _windowStack.Clear();

        foreach (var window in _windows.Values)
        {
            if (window.gameObject.activeInHierarchy)
            {
                window.CloseInstantly();
            }
        } 
    }

    /// <summary>
    /// Opening a different window closes the current top first, so there is one visible stacked
    /// window at a time. The top is popped before it closes, so its hidden event does not open the
    /// window beneath; one still sliding out goes back to stay under the new window.
    /// </summary>
    private void OnWindowShown(UIWindow window)
    {
        if (_windowStack.Count > 0 && _windowStack.Peek() != window.Id)
        {
            var top = GetWindow(_windowStack.Pop());
            top.Close();
            if (top.gameObject.activeSelf)
                _windowStack.Push(top.Id);
        }

        if (!_windowStack.Contains(window.Id))
            _windowStack.Push(window.Id);

        if (onActiveWindowCountChanged != null)
        {
            onActiveWindowCountChanged(_windowStack.Count);
        }
    }
     
    /// <summary>
    /// Only hiding the top window pops it, and the window under it is opened again.
    /// </summary>
    private void OnWindowHidden(UIWindow window)
    {
        if (_windowStack.Count > 0 && window.Id == _windowStack.Peek())
        {
            _windowStack.Pop();
            if (_windowStack.Count > 0)
            {
				this.OpenTop();
            }
        }

        if (onActiveWindowCountChanged != null)
        {
            onActiveWindowCountChanged(_windowStack.Count);
        }
    }

	public void ShowExitConfirmation()
	{
		LastTimeExitConfirmationShowed = Time.time;
		var confirmationWindow = GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation);
		confirmationWindow.Initialize(UIWindowConfirmation.Options.Ok | UIWindowConfirmation.Options.Cancel,
			Foundation.LocalizationService.Instance.Get("Text.Long.AreYouSureQuitGame"), Foundation.LocalizationService.Instance.Get("Text.Quit"));
		confirmationWindow.SetButtonOk(Quit);
        confirmationWindow.SetOnBackButtonClick(ExitWithBackButton);
        confirmationWindow.Open();
	}

    /// <summary>
    /// Quits only if back is pressed again within 2 seconds of the prompt being shown.
    /// </summary>
    public static void ExitWithBackButton()
    {
        var pressed = UnityEngine.Time.time - LastTimeExitConfirmationShowed < 2f;
        if(pressed)
            Quit();
    }

    /// <summary>
    /// Gives every object its quit message, then destroys them all before killing the process.
    /// </summary>
    public static void Quit()
    {
        var gos = FindObjectsOfType<GameObject>();
        foreach (var go in gos)
            if (go != null) go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
        foreach (var go in gos)
        {
            if (go != null)
            {
                DestroyImmediate(go);
            }
        }
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
}
