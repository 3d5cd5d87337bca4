// Stand-in for the maio SDK (Maio.Maio): always has an ad, plays it at once and reports it finished or skipped as StubSkip says.
using System;
using AutoyaFramework;
using UnityEngine;

namespace Maio
{
    public static class Maio
    {
        public enum FailReason { Unknown }

        // Set by the host's "ad finish|skip": true reports the next ads as skipped.
        public static bool StubSkip;

        private static bool initialized;

        static Maio()
        {
            StubPlayer.OnReset += () =>
            {
                StubSkip = initialized = false;
                OnInitialized = null; OnStartAd = null; OnClosedAd = null; OnFinishedAd = null;
            };
        }

        public static event Action OnInitialized;
        public static event Action<string> OnStartAd;
        public static event Action<string> OnClosedAd;
        public static event Action<string, int, bool, string> OnFinishedAd;
        // 広告はいつでもあり、押されず、失敗しない: この三つは起きない
        public static event Action<string, bool> OnChangedCanShow { add { } remove { } }
        public static event Action<string> OnClickedAd { add { } remove { } }
        public static event Action<string, FailReason> OnFailed { add { } remove { } }

        public static void Start(string mediaId)
        {
            NextFrame.Run(() =>
            {
                initialized = true;
                OnInitialized?.Invoke();
            });
        }

        public static bool CanShow(string zoneId) => initialized;

        // The ad plays in no time: start, close, then the result (play time 0 s, no reward parameter).
        public static void Show(string zoneId)
        {
            NextFrame.Run(() =>
            {
                OnStartAd?.Invoke(zoneId);
                OnClosedAd?.Invoke(zoneId);
                OnFinishedAd?.Invoke(zoneId, 0, StubSkip, "");
            });
        }
    }
}
