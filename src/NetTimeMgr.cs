/*
 * Converts times to whole milliseconds since MyEpoch and estimates the server clock from
 * timestamps in responses.
 */
using System;
using UnityEngine;

public class NetTimeMgr : MonoBehaviour {
	private static readonly DateTime MyEpoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private int lagIx;
	/// <summary>
	/// long.MaxValue means no sample has been taken yet, and EstimatedServerTime then adds nothing.
	/// </summary>
	private long serverOffset = long.MaxValue;
    private int[] lagSamples = new int[10];

    public long LastServerTime;

	public static long ConvertNowUTC() {
		return ConvertTime(DateTime.UtcNow);
	}

	public static long ConvertTime(DateTime dt) {
		return ConvertTime (dt.ToUniversalTime() - MyEpoch);
	}

	public static long ConvertTime(TimeSpan tspan) {
		return (long)Math.Round (tspan.TotalMilliseconds);
	}

	public long EstimatedServerTime() {
		return ConvertTime (DateTime.UtcNow) + (serverOffset == long.MaxValue ? 0 : serverOffset);
	}

	public void UpdateServerTime(long requestTime, long returnedServerTime) {
		long latencyBasedOffset = returnedServerTime - requestTime;
		// Keeps the smallest difference between server time and request time seen so far, since
		// added latency only makes it larger. A server time of 5200 for a request at 5000 gives
		// 200, and a later sample of 150 replaces it.
		if (latencyBasedOffset < serverOffset) {
			serverOffset = latencyBasedOffset;
		}
		LastServerTime = returnedServerTime;
	}
}
