/*
 * Copies the host option choices from its MultipleChoiceControllers into static properties every
 * frame, and HostJoinConnect reads them when it builds the host's connect request. Because the
 * properties are static, the last values outlive this menu. A missing controller, no selection or
 * a value that does not parse as an int leaves the previous value in place.
 */
using System;
using UnityEngine;

[AddComponentMenu("Rensanix/Window/HostSetupMenu")]
public class HostSetupMenu : MonoBehaviour
{
	public MultipleChoiceController	RoundsMCC;
	public MultipleChoiceController	TimeoutMCC;
	public MultipleChoiceController	STestMCC;
	public MultipleChoiceController	DrinkMultMCC;
	public GameObject				CloneOnGoBack;

	/// <summary>
	/// Gets the game round count, how many rounds user selected.
	/// </summary>
	public static int RoundCount {get; private set;}

	/// <summary>
	/// Stays 0 until a timeout is chosen, and HostJoinConnect then sends 54 in its place.
	/// </summary>
	public static int 		TimeoutSecs { get; private set; }
	public static int 		DrinkMultiple { get; private set; }

	public static bool 		STestWalkLine  { get; private set; }
	public static bool 		STestTouchNose  { get; private set; }
	public static bool 		STestFollowLights  { get; private set; }

	/// <summary>
	/// The chosen sobriety tests as bit flags: walk line 1, touch nose 2, follow lights 4.
	/// </summary>
	public static byte		STestBits { get { return (byte)((STestWalkLine ? 0x1 : 0) | (STestTouchNose ? 0x2 : 0) | (STestFollowLights ? 0x4 : 0)); } }



	void Update()
	{
		if (TimeoutMCC != null)
		{
			int ix = TimeoutMCC.SelectedIndex;
			int intVal;
			if (ix >= 0 && int.TryParse(TimeoutMCC.Values[ix], out intVal))
				TimeoutSecs = intVal;
		}
		if (RoundsMCC != null)
		{
			int ix = RoundsMCC.SelectedIndex;
			int intVal;
			if (ix >= 0 && int.TryParse(RoundsMCC.Values[ix], out intVal))
				RoundCount = intVal;
		}
		if (STestMCC != null)
		{
			// Cleared each frame so a test deselected since the last frame drops out. The flags
			// are then rebuilt from the selected values, which are matched by the substrings
			// "nose", "light" and "walk" in that order, so touch nose plus follow lights gives
			// STestBits 2 | 4 = 6.
			STestFollowLights = STestTouchNose = STestWalkLine = false;
			string[] vals = STestMCC.Values;
			for (int i=0; i<vals.Length; i++)
			{
				string val = vals[i];
				if (!STestMCC.IsSelected[i] || 
					val.ToLowerInvariant().Length < 1)
					continue;
				
				// hacky string comparisons between prefixes, whatever
				if (val.Contains("nose"))
					STestTouchNose = true;
				else if (val.Contains("light"))
					STestFollowLights = true;
				else if (val.Contains("walk"))
					STestWalkLine = true;
				else Debug.LogError("No match found for STest val=" + val);
			}
		}

		if (DrinkMultMCC != null)
		{
			int ix = DrinkMultMCC.SelectedIndex;
			int intVal;
			if (ix >= 0 && int.TryParse(DrinkMultMCC.Values[ix], out intVal))
				DrinkMultiple = intVal;
		}
	

		
		if (Input.GetKey(KeyCode.Escape))
		{
			// return to previous menu
			Destroy(this.gameObject);
			Instantiate(CloneOnGoBack);
		}
	}
}
