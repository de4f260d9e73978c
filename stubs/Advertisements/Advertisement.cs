// Stand-in for Unity Ads (the ad service): ready once initialized; ads and banners written to the log.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string gameId, bool testMode) => initialized = true;
        public static bool IsReady(string placementId) => initialized;
        public static void Show(string placementId) { if (initialized) Engine.Log("Ad shown: " + placementId); }

        // For tests: not initialized, no banner.
        public static void Reset() { initialized = false; Banner.isShowing = false; }

        public static class Banner
        {
            public static bool isShowing { get; internal set; }

            public static void Show(string placementId)
            {
                if (!initialized) return;
                isShowing = true;
                Engine.Log("Banner shown: " + placementId);
            }

            public static void Hide(bool destroy = false)
            {
                if (isShowing) Engine.Log("Banner hidden");
                isShowing = false;
            }
        }
    }
}
