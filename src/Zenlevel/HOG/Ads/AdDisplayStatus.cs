/*
 * Outcomes of showing an ad, with None as zero and the rest counting up.
 */
namespace Zenlevel.HOG.Ads
{
    public enum AdDisplayStatus
    {
        None = 0,
        Closed, Rewarded, NoMoreAds, FailedToLoadNoFill
    }
}
