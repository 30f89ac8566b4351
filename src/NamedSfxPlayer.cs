/*
 * Plays a named clip from the bank each time the object is enabled, optionally after a delay. When
 * ActivePlayerOnly is set, it plays only while GameDataMgr.Instance reports IsLocalTurn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ RequireComponent( typeof(AudioSource) ) ]
public class NamedSfxPlayer : MonoBehaviour {
   public string NamedSfxId;
   public bool ActivePlayerOnly;

   public float DelaySecs;

   private Coroutine cor;
   
   void OnEnable() {
      if( ActivePlayerOnly && GameDataMgr.Instance != null && !GameDataMgr.Instance.IsLocalTurn )
         return;

      // Re-enabling restarts the delay rather than queuing a second play.
      if( cor != null )
         StopCoroutine( cor );
      cor = StartCoroutine( playRoutine() );
   }

   private IEnumerator playRoutine() {
      if( DelaySecs > 0 )
         yield return new WaitForSeconds( DelaySecs );

      var aud = GetComponent<AudioSource>();
      // The lookup happens after the delay, so the bank must exist by then. An unknown id throws
      // KeyNotFoundException.
      aud.clip = NamedSfxBank.Inst.NamedClips[ NamedSfxId ];
      aud.Play();
   }
}
