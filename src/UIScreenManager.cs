/*
 * Singleton that owns every UIScreen under it, keyed by screen id, and switches between them.
 * Awake collects the screens, inactive ones included, and leaves only Top active. GoTo hides the
 * active screens, shows the target and raises the change events, and Update forwards Escape to the
 * current screen's back handler.
 */
using System;
using System.Collections.Generic;
using Galmetec.CoreSystems.Foundation;
using UnityEngine;

//-------------------------------------------------------------------------------------------------
public class UIScreenManager : ZenleRix.Singleton<UIScreenManager> 
{
	//---------------------------------------------------------------------------------------------
	#region Properties
	public UIScreen CurrentScreen
	{
		get { return _currentScreen; }
	}
	#endregion
		
	//-------------------------------------------------------------------------------------------------
	#region Fields
	
	private UIScreen _currentScreen = null;
	private Dictionary<UIScreenId, UIScreen> _screens = new Dictionary<UIScreenId, UIScreen>();
	//---------------------------------------------------------------------------------------------
	#endregion
	
	public event Action<UIScreenId> onUIScreenChanged;
	
	public event OnUIScreenChange onUIScreenChange;
	public delegate void OnUIScreenChange(UIScreenId previous, UIScreenId current);
	//---------------------------------------------------------------------------------------------
	#region Unity Methods

	protected override void Awake()
	{
		base.Awake();
		// Passing true includes inactive children; two screens with the same Id make
		// Dictionary.Add throw.
		UIScreen[] screens = GetComponentsInChildren<UIScreen>(true);
		foreach (UIScreen screen in screens)
		{
			_screens.Add(screen.Id, screen);
			// Top stays active as an overlay across screen changes; GetTopScreenRect returns its
			// transform for floating UI.
			screen.gameObject.SetActive(screen.Id == UIScreenId.Top);
		}
	}
	
	protected void Update()
	{
		// Escape does nothing before the first GoTo sets a current screen.
		if (Input.GetKeyDown(KeyCode.Escape) && _currentScreen != null)
		{
			CurrentScreen.OnBackButtonPress();
		}
	}
	#endregion
	
	//---------------------------------------------------------------------------------------------
	#region Public & Protected Methods
	public void GoTo(UIScreenId id, bool hideCurrent = true, object args = null)
	{
		// Top is never a GoTo target, since it is never hidden or swapped.
		if (id == UIScreenId.Top)
		{
			Debug.LogError("[UIScreenManager] Can't go to Top Window!");
			return;
		}
		
		if (_currentScreen != null)
		{
			if(hideCurrent)
			{
				foreach (var screenPair in _screens)
				{
					// Hides every active screen except Top, not just the current one.
					if(screenPair.Value.gameObject.activeSelf && screenPair.Value.Id != UIScreenId.Top)
					{
						screenPair.Value.Hide();
					}
				}
			}
			
			if (onUIScreenChange != null)
			{
				// onUIScreenChange gets the previous and next ids before the switch, and only once
				// a screen is current; onUIScreenChanged fires after Show, including on the first
				// GoTo.
				onUIScreenChange(_currentScreen.Id, _screens[id].Id);
			}
		}
		
		_currentScreen = _screens[id];
		_currentScreen.Show(args);

		if (onUIScreenChanged != null)
		{
			onUIScreenChanged(_currentScreen.Id);
		}
	}

	public Transform GetTopScreenRect()
	{
		return _screens[UIScreenId.Top].transform;
	}

	public T GetScreen<T>(UIScreenId id) where T : UIScreen
	{
		// Returns null when the screen isn't a T; an id that isn't registered throws
		// KeyNotFoundException.
		return _screens[id] as T;
	}
	#endregion
}
