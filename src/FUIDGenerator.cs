/*
 * Builds a 16-byte identifier. Bytes 0-3 come from a Random seeded with the frame count, and bytes
 * 4-7 from a second Random seeded from hash codes. Bytes 8-15 hold the current UTC file time.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class FUIDGenerator {
	public static byte[] NewFUID() {
		var r = new byte[16];
		
		long t = System.DateTime.UtcNow.ToFileTimeUtc();
		
		var random = new System.Random( UnityEngine.Time.frameCount );
		var random2 = new System.Random( RuntimeHelpers.GetHashCode( random ) + RuntimeHelpers.GetHashCode( "Ohwowzah" ) );
		
		random.NextBytes( randomTemp );
		for ( int i = 0; i < 4; ++i ) {
			r[ i ] = randomTemp[ i ];
		}
		random2.NextBytes( randomTemp );
		for ( int i = 0; i < 4; ++i ) {
			r[ i + 4] = randomTemp[ i ];
		}

		for ( int i = 0; i < 8; ++i ) {
			// The time is stored big-endian: byte i of the value goes to index 15 - i, so the
			// lowest byte ends up last.
			r[ 15 - i ] = (byte) ( ( t >> ( i * 8 ) ) & 0xff );
		}

		return r;
	}

	/// <summary>
	/// This scratch buffer is shared by every call and refilled by each NextBytes.
	/// </summary>
	private static byte[] randomTemp = new byte[ 4 ];
}
