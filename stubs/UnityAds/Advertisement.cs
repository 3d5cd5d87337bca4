// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialised; an ad finishes or is skipped at once as StubSkip says.
using System;
using AutoyaFramework;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // Set by the host's "ad finish|skip": true reports the next ads as skipped.
        public static bool StubSkip;

        private static bool initialized;

        static Advertisement()
        {
            StubPlayer.OnReset += () => StubSkip = initialized = false;
        }

        public static void Initialize(string gameId) { initialized = true; }

        public static bool IsReady() => initialized;

        public static void Show(ShowOptions options)
        {
            NextFrame.Run(() => options.resultCallback?.Invoke(StubSkip ? ShowResult.Skipped : ShowResult.Finished));
        }
    }
}
