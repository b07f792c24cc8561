/*
 * Polls Application.internetReachability every checkTime seconds, five by default, and logs each
 * change. It keeps the last seen value, so only transitions are logged, and the first check
 * compares against the value taken in Start.
 */
using System;
using System.Collections;
using UnityEngine;

namespace RenteNix
{
    public class NetworkWatcher : MonoBehaviour
    {
        private NetworkReachability lastNetworkReachability;

        public event Action OnInternetReachabilityChange;

        float checkTime = 5;

        void Start()
        {
            lastNetworkReachability = Application.internetReachability;
            StartCoroutine(CheckInternet());
        }

        IEnumerator CheckInternet()
        {
            while (true)
            {
                yield return new WaitForSeconds(checkTime);
                if (Application.internetReachability != lastNetworkReachability)
                {
                    lastNetworkReachability = Application.internetReachability;
                    Debug.Log("## CHANGE DETECTED: " + Application.internetReachability);
                }
            }
        }
    }
}
