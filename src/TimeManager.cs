/*
 * Measures the offset between the device clock and the PlayFab server clock once after login. It
 * then serves server-based UTC by applying that offset to the local clock.
 */
using System;
using ZenleRix;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class TimeManager : Singleton<TimeManager> {
	public event Action onTimeManagerInitialized;

	private TimeSpan _timeDif = new TimeSpan();
	private bool _initialized = false;
	
	void Start()
	{
		Singleton<LoginManager>.instance.OnLoginSuccess += InitializeTimeDif;
	}

	void InitializeTimeDif()
	{
		if(_initialized) return;
		// The flag is set before the request so that repeated login events send only one request.
		_initialized = true;
	
		PlayFabClientAPI.GetTime(new GetTimeRequest(), ResultCallback, ErrorCallback);
	}

	void ResultCallback(GetTimeResult result) {
		Debug.Log("[TimeManager] server time correctly initialized: " + result.Time);

		// If the device is 5 seconds ahead of the server, the offset is 5 seconds and GetUTC
		// subtracts it.
		_timeDif = (DateTime.UtcNow - result.Time);
		
		if(onTimeManagerInitialized != null) {
			onTimeManagerInitialized();
		}
	}
	
	void ErrorCallback(PlayFabError error) {
		Debug.LogError("[TimeManager] error retrieving server time.");
		_initialized = false;
		
		InitializeTimeDif();
	}

	public DateTime GetUTC()
	{
		if(!_initialized)
		{
			Debug.LogError("[TimeManager] Time not initialized!");
			return new DateTime(1970,1,1, 0,0,0, DateTimeKind.Utc);
		}
		return DateTime.UtcNow - _timeDif;
	}
}
