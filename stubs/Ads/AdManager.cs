// Stand-in for the Mc.Ads rewarded-video wrapper (ads service client): a video is always loaded; WatchVideo shows it and reports it shown on a later frame.
using System;
using UnityEngine;

namespace Mc.Ads
{
    /// <summary>Where a rewarded video was shown; opaque to the game.</summary>
    public class RewardedVideoPlacement
    {
        public RewardedVideoPlacement(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class AdEvents
    {
        public event Action<RewardedVideoPlacement> onAdReady;
        public event Action<RewardedVideoPlacement> onShown;

        internal void RaiseAdReady(RewardedVideoPlacement placement)
        {
            if (onAdReady != null) onAdReady(placement);
        }

        internal void RaiseShown(RewardedVideoPlacement placement)
        {
            if (onShown != null) onShown(placement);
        }
    }

    /// <summary>
    /// Lives on its own object (made on first use if the scene has none). A video loads on the
    /// frame after start and after each video shown; WatchVideo answers false while none is loaded.
    /// </summary>
    public class AdManager : MonoBehaviour
    {
        private static AdManager sInstance;
        private readonly AdEvents events = new AdEvents();
        private readonly RewardedVideoPlacement placement = new RewardedVideoPlacement("rewarded_video");
        private bool loading;
        private bool loaded;
        private int shownCount;

        public static AdManager instance
        {
            get
            {
                if (sInstance == null)
                {
                    var go = new GameObject("AdManager");
                    DontDestroyOnLoad(go);
                    sInstance = go.AddComponent<AdManager>();
                }
                return sInstance;
            }
        }

        public AdEvents Events
        {
            get
            {
                LoadVideo();
                return events;
            }
        }

        private void Awake()
        {
            if (sInstance == null) sInstance = this;
            LoadVideo();
        }

        public bool WatchVideo()
        {
            if (!loaded)
            {
                Console.WriteLine("[Ads] WatchVideo: no video loaded");
                LoadVideo();
                return false;
            }
            loaded = false;
            shownCount++;
            Console.WriteLine("[Ads] showing rewarded video #" + shownCount + " (" + placement.Name + ")");
            EngineLoop.NextFrame(() =>
            {
                if (this == null) return;
                Console.WriteLine("[Ads] rewarded video #" + shownCount + " watched to the end");
                events.RaiseShown(placement);
                LoadVideo();
            });
            return true;
        }

        private void LoadVideo()
        {
            if (loaded || loading) return;
            loading = true;
            EngineLoop.NextFrame(() =>
            {
                if (this == null) return;
                loading = false;
                loaded = true;
                Console.WriteLine("[Ads] rewarded video ready (" + placement.Name + ")");
                events.RaiseAdReady(placement);
            });
        }
    }
}
