// Plain stand-in for the AdMob ad service (rewarded videos): no network serves a video here, so
// none is loaded unless a test's own call sets isVideoLoaded. ShowVideoBanner raises
// OnRewardedVideoShown (the video was watched to its end) when one is loaded, else
// OnRewardedVideoNotShown.
using UnityEngine;

public class AdMob : MonoBehaviour
{
    public delegate void RewardedVideoEvent();

    public static event RewardedVideoEvent OnRewardedVideoShown;
    public static event RewardedVideoEvent OnRewardedVideoNotShown;

    public static AdMob Instance;

    public bool useRewardBasedVideo = true;
    public bool isVideoLoaded;

    void Awake()
    {
        Instance = this;
    }

    public void ShowVideoBanner()
    {
        RewardedVideoEvent raised = isVideoLoaded ? OnRewardedVideoShown : OnRewardedVideoNotShown;
        if (raised != null)
            raised();
    }
}
