/*
 * Plays one-shot sound clips through its own AudioSource as a single shared instance, and a newer
 * instance destroys the older one's object.
 */
using UnityEngine;

class SfxMgr : MonoBehaviour {
	private static SfxMgr inst;
	private AudioSource aud;

	/// <summary>
	/// When no instance exists, this creates a "SfxMgr" object. Its Awake runs inside AddComponent
	/// and sets inst and the AudioSource before the new component is returned.
	/// </summary>
	public static SfxMgr Inst { get { return inst != null ? inst : new GameObject( "SfxMgr" ).AddComponent<SfxMgr>(); } }

	public void Play( AudioClip clip, float volume = 1f ) {
		aud.PlayOneShot( clip, Mathf.Clamp01( volume ) );
	}

	private void Awake() {
		if ( inst != null && inst != this ) {
			Destroy( inst.gameObject );
		}
		inst = this;
		aud = this.gameObject.AddComponent<AudioSource>();
	}
}
