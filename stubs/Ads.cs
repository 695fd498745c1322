// Stand-ins for Google Mobile Ads (its GoogleMobileAdsDemoScript) and Unity Ads (UnityAdsManager):
// no ad is shown; they print what they would do.
using UnityEngine;

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
    public void DestroyBanner() => Debug.Log("ads: banner destroyed");
    public void ShowInterstitial() => Debug.Log("ads: interstitial shown");
}

public class UnityAdsManager : MonoBehaviour { }
