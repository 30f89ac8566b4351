/*
 * Plays short random voice blips for male or female speakers, one at a time, with pitch randomized
 * in each range. A request made while a blip plays is dropped, or kept as one queued request when
 * SaveQueuedRequest is set, and plays after the current blip ends. Start removes null entries from
 * both clip arrays. Only the first instance survives; later ones destroy their own object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
class SpeechFxGenerator : MonoBehaviour {
	public static SpeechFxGenerator Instance { get; private set; }
	public AudioClip[] FemaleBlips;
	public AudioClip[] MaleBlips;
	public float PitchMaleMin = 1;
	public float PitchMaleMax = 1;
	public float PitchFemaleMin = 1;
	public float PitchFemaleMax = 1;
	public bool SaveQueuedRequest;

	private AudioSource audioSrc;
	private bool available = true;
	private bool queued;

	public void PlayBlip( bool isFemale ) {
		if ( !available ) {
			// Several requests during one blip collapse into a single queued play.
			queued = SaveQueuedRequest;
			return;
		}
		var clips = isFemale ? FemaleBlips : MaleBlips;
		// An empty clip array has nothing to play.
		if ( clips.Length < 1 ) {
			return;
		}
		var rand = getRandom( clips.Length );
		StartCoroutine( playSound( clips, rand ) );
	}

	private int getRandom( int count ) {
		return UnityEngine.Random.Range( 0, count );
	}

	private void Awake() {
		if ( Instance != null && Instance != this ) {
			Destroy( this.gameObject );
			return;
		}
		Instance = this;
	}

	private void Start() {
		(audioSrc = GetComponent<AudioSource>()).ToString();
		if ( FemaleBlips.Length < 1 ) {
			Debug.LogWarning( "No female voice clips." );
		}
		if ( MaleBlips.Length < 1 ) {
			Debug.LogWarning( "No male voice clips." );
		}
		List<AudioClip> keep = null;
		foreach ( var clip in FemaleBlips ) {
			if ( clip == null ) {
				// Capacity is one less than the length because at least one entry is null.
				keep = new List<AudioClip>( FemaleBlips.Length - 1 );
				foreach ( var clip2 in FemaleBlips ) {
					if ( clip2 != null ) {
						keep.Add( clip2 );
					}
				}
				break;
			}
		}
		if ( keep != null ) {
			FemaleBlips = keep.ToArray();
		}
		var clips = MaleBlips;
		if ( keep != null ) {
			// The female list is reused for male clips if its capacity is enough; otherwise a new
			// list is made only when a null is found.
			if ( keep.Capacity >= clips.Length - 1 ) {
				keep.Clear();
			} else {
				keep = null;
			}
		}
		foreach ( var clip in clips ) {
			if ( clip == null ) {
				if ( keep == null ) {
					keep = new List<AudioClip>( clips.Length - 1 );
				}
				foreach ( var clip2 in clips ) {
					if ( clip2 != null ) {
						keep.Add( clip2 );
					}
				}
				break;
			}
		}
		// If every male clip is null, the list stays empty and MaleBlips is left as it was.
		if ( keep != null && keep.Count > 0 ) {
			MaleBlips = keep.ToArray();
		}
	}

	private IEnumerator playSound( AudioClip[] clips, int index ) {
		if ( !available ) throw new UnityException( "Cannot play, available=false." );
		if ( index < 0 || index >= clips.Length ) throw new System.ArgumentOutOfRangeException( "index" );
		available = false;

		audioSrc.clip = clips[ index ];
		// Gender is judged by reference, so any array other than FemaleBlips counts as male.
		bool male = clips != FemaleBlips;
		// Taking the min and max lets swapped bounds work: min 1.2 and max 0.8 still give a pitch
		// between 0.8 and 1.2.
		float minPitch = Mathf.Min( male ? PitchMaleMin : PitchFemaleMin, male ? PitchMaleMax : PitchFemaleMax );
		float maxPitch = Mathf.Max( male ? PitchMaleMin : PitchFemaleMin, male ? PitchMaleMax : PitchFemaleMax );
		audioSrc.pitch = Mathf.Lerp( minPitch, maxPitch, UnityEngine.Random.value );
		audioSrc.Play();

		// Waits for about the clip length minus one 60 Hz frame, then polls each frame, which also
		// covers pitches below 1 that make playback run longer.
		yield return new WaitForSeconds( Mathf.Max( 0 , audioSrc.clip.length - (1f / 60) ) );

		while ( audioSrc.isPlaying ) {
			yield return null;
		}

		available = true;
		// The queued blip reuses the same array, so it keeps the previous speaker's gender.
		if ( queued ) {
			StartCoroutine( playSound( clips, getRandom( clips.Length ) ) );
		}
		queued = false;
	}
}
