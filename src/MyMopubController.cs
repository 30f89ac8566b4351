/*
 * Keeps an interstitial ad request cycle running. Start publishes the controller as the static
 * Instance, subscribes to the static interstitial events and makes the first request. A load marks
 * the ad ready and resets the failure count. An expiry clears readiness and requests again. A
 * failure, or an exception thrown by the request call, starts a coroutine that waits a growing
 * delay and then requests again.
 */
using System.Collections;
using UnityEngine;

public class MyMopubController : MonoBehaviour {
   public string InterstitialUnitId;
   public float RetrySecsAfterFailMax;
   public static MyMopubController Instance{ get; private set; }
   public bool IntAdReady{ get; private set; }

   private int failureCount;
   private Coroutine failRoutine;
   private Coroutine lastRoutine;
   
   void Start() {
      Instance = this;

      hookEvents();

      makeIntRequest();
   }
   private void hookEvents() {
      MoPubManager.onInterstitialLoadedEvent += onInterstitialLoaded;
      MoPubManager.onInterstitialFailedEvent += onInterstitialFailed;
      MoPubManager.onInterstitialExpiredEvent += onInterstitialExpired;
   }
   // The events are static, so a destroyed controller lets go of them.
   void OnDestroy() {
      MoPubManager.onInterstitialLoadedEvent -= onInterstitialLoaded;
      MoPubManager.onInterstitialFailedEvent -= onInterstitialFailed;
      MoPubManager.onInterstitialExpiredEvent -= onInterstitialExpired;
   }
   private void onInterstitialLoaded() {
      Debug.Log( "Ad loaded!" );
      IntAdReady = true;
      failureCount = 0;
   }
   private void onInterstitialFailed() {
      failRoutine = StartCoroutine( onFailedCoroutine() );
   }
   private void onInterstitialExpired() {
      Debug.Log( "Ad expired. Reloading..." );
      IntAdReady = false;
      makeIntRequest();
   }
   private IEnumerator onFailedCoroutine() {
      // Cancels the previous pending retry so that only one retry wait is ever outstanding.
      if( lastRoutine != null )
         StopCoroutine( lastRoutine );
      
      failureCount++;
      
      IntAdReady = false;
      
      var secs = 0.75f;
      // The cap is never below 10 seconds. With a cap of 10 the delay doubles from 0.75: 1.5, 3,
      // 6, then 10 from the fourth failure on.
      var max = Mathf.Max( 10, RetrySecsAfterFailMax );
      for( var i=0; i<failureCount && secs < max; i++ )
         secs = Mathf.Min( secs + secs, max );

      yield return null;

      // StartCoroutine returns only after the first yield, so failRoutine holds this coroutine
      // only after the frame skip.
      lastRoutine = failRoutine;
      
      yield return new WaitForSeconds( secs );
      
      makeIntRequest();
   }
   private void makeIntRequest() {
      try {
         MoPub.requestInterstitialAd( InterstitialUnitId, string.Empty );
      } catch( System.Exception ex ) {
         Debug.LogException( ex );
         Debug.Log( "Restarting..." );
         failRoutine = StartCoroutine( onFailedCoroutine() );
      }
   }
}
