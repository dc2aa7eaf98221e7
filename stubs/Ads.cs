// Stand-in for Unity Ads and the Google ads plug-in: an ad is ready unless a test says otherwise.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements {
	public static class Advertisement {
		public static bool ready = true;

		public static bool isReady(){
			return ready;
		}

		public static void Show(string zoneId){
			Console.WriteLine("ad shown: " + zoneId);
		}
	}
}

public class AndroidGoogleAdsExample : MonoBehaviour {
	public void ShowInterstitialAd(){
		Console.WriteLine("ad shown: interstitial");
	}
}
