/*
 * Builds a lookup from id to audio clip from the inspector array. A newly awakened bank replaces
 * the previous static instance and destroys that instance's game object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NamedSfxBank : MonoBehaviour {
   [Serializable]
   public struct NamedSfx {
      public string Id;
      public AudioClip Clip;
   }

   public NamedSfx[] Sfx;
   public readonly Dictionary<string,AudioClip> NamedClips = new Dictionary<string,AudioClip>();

   public static NamedSfxBank Inst{ get; private set; }

   void Awake() {
      if( Inst != null && Inst != this ) {
         Destroy( Inst.gameObject );
      }
      Inst = this;

      for( var i=0; i<Sfx.Length; i++ ) {
         var x = Sfx[ i ];
         // With a duplicate id, the later entry wins. A null Id throws.
         NamedClips[ x.Id ] = x.Clip;
      }
   }
}
