// Stand-in for the Appodeal ads SDK for Unity (AppodealAds.Unity.Api/Common): no network; ads are
// "loaded" once initialized and "play" at once, reporting through the listeners the game set.
namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded();
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface ISkippableVideoAdListener
    {
        void onSkippableVideoLoaded();
        void onSkippableVideoFailedToLoad();
        void onSkippableVideoShown();
        void onSkippableVideoFinished();
        void onSkippableVideoClosed();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int SKIPPABLE_VIDEO = 2;
        public const int REWARDED_VIDEO = 128;

        static int loaded;
        static IInterstitialAdListener interstitial;
        static ISkippableVideoAdListener skippable;
        static IRewardedVideoAdListener rewarded;

        // Host/test side: how many ads were shown since the last Reset.
        public static int ShowCount { get; private set; }

        // Host/test side: forgets loaded types, listeners and the show count.
        public static void Reset()
        {
            loaded = ShowCount = 0;
            (interstitial, skippable, rewarded) = (null, null, null);
        }

        public static void disableLocationPermissionCheck() { }

        public static void confirm(int adTypes) { }

        public static void initialize(string appKey, int adTypes)
        {
            loaded |= adTypes;
            TellLoaded(adTypes);
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            interstitial = listener;
            TellLoaded(INTERSTITIAL);
        }

        public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener)
        {
            skippable = listener;
            TellLoaded(SKIPPABLE_VIDEO);
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewarded = listener;
            TellLoaded(REWARDED_VIDEO);
        }

        static void TellLoaded(int adTypes)
        {
            adTypes &= loaded;
            if ((adTypes & INTERSTITIAL) != 0) interstitial?.onInterstitialLoaded();
            if ((adTypes & SKIPPABLE_VIDEO) != 0) skippable?.onSkippableVideoLoaded();
            if ((adTypes & REWARDED_VIDEO) != 0) rewarded?.onRewardedVideoLoaded();
        }

        public static bool isLoaded(int adTypes) => (loaded & adTypes) != 0;

        // Plays a zero-length ad at once; the next one is cached straight away.
        public static bool show(int adTypes)
        {
            adTypes &= loaded;
            if (adTypes == 0)
                return false;
            ShowCount++;
            if ((adTypes & INTERSTITIAL) != 0)
            {
                interstitial?.onInterstitialShown();
                interstitial?.onInterstitialClosed();
            }
            else if ((adTypes & SKIPPABLE_VIDEO) != 0)
            {
                skippable?.onSkippableVideoShown();
                skippable?.onSkippableVideoFinished();
                skippable?.onSkippableVideoClosed();
            }
            else
            {
                rewarded?.onRewardedVideoShown();
                // The reward is always amount 1 named "reward" here, while the Appodeal SDK
                // reports the amount and currency set for the rewarded placement.
                rewarded?.onRewardedVideoFinished(1, "reward");
                rewarded?.onRewardedVideoClosed();
            }
            return true;
        }
    }
}
