// Stand-ins for Google Mobile Ads and Unity Ads: they print what they would do.
using UnityEngine;

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
    public void DestroyBanner() => Debug.Log("ads: banner destroyed");
    public void ShowInterstitial() => Debug.Log("ads: interstitial shown");
}

public class UnityAdsManager : MonoBehaviour { }
