using UnityEngine;

public class ADScript : MonoBehaviour
{
    public int adEvery = 3;
    public int count;
    public bool adsRemoved;

    //Counts level loads and restarts; every adEvery-th shows an interstitial ad (the ad network is not here: it is logged)
    public void CountInt()
    {
        count++;
        // With adEvery 3, the 3rd, 6th and 9th calls show one. An adEvery of 0 would throw.
        if (count % adEvery == 0 && !adsRemoved)
        {
            Debug.Log("Interstitial ad shown");
        }
    }

    public void removeAds()
    {
        adsRemoved = true;
    }
}
