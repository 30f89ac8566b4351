/*
 * Each frame, writes one GameDataMgr dataset, picked by TypeToDisplay through getDict, into the
 * attached UI Text. The text holds the type name, the last server time and a run of "key: value, "
 * pairs, and it is cleared when there is no manager or no dataset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

class GdmOutput2 : MonoBehaviour
{
	static readonly StringBuilder SB = new StringBuilder ();
	static readonly string GeneralFormat = "{0} as of t={1}\n{2}";
	public DatasetTypes TypeToDisplay;

	static readonly Dictionary <string, object> staticPlayersTemp = new Dictionary <string, object>();

	Text outputText;
	void Start()
	{
		outputText = GetComponent<Text>();
		outputText.ToString();
	}

	// Update is called once per frame
	void Update ()
	{
		if(outputText == null)
			return;

		Dictionary <string, object> dict = null;
		if( GameDataMgr.Instance == null || (dict=getDict()) == null )
		{
			outputText.text = string.Empty;
			return;
		}

		{
			// SB is static and shared by every instance, so it is emptied before each build.
			SB.Length = 0;
			foreach( KeyValuePair<string, object> kv in dict )
			{
				SB.Append(kv.Key).Append(": ");

				// Values that are enumerables of reference types print as "< a, b >", and any
				// other value is appended as it is.
				if(!(kv.Value is IEnumerable<object>))
				{
					SB.Append(kv.Value).Append(", ");
					continue;
				}
				SB.Append("< ");
				bool first = true;
				foreach( object o in kv.Value as IEnumerable<object> )
				{
					if( !first )
						SB.Append (", ");
					SB.Append(o);
					first = false;
				}
				SB.Append(" >, ");
			}
		}

		// The time shows 0 when the controller or its NetTime is missing.
		long t = GameController.Instance == null || GameController.Instance.NetTime == null ? 0 : GameController.Instance.NetTime.LastServerTime;
		outputText.text = string.Format (GeneralFormat, TypeToDisplay, t, SB);
	}

	Dictionary <string, object> getDict()
	{
		GameDataMgr gdm = GameDataMgr.Instance;
		if (gdm != null) {
			switch (TypeToDisplay) {
			case DatasetTypes.Options:
				return gdm.Props;

			case DatasetTypes.State:
				return gdm.State;

			case DatasetTypes.Drinkard:
				return gdm.Drinkard;

			case DatasetTypes.Input:
				return gdm.Input;
			case DatasetTypes.Players:
				// Players is wrapped under an empty key so it prints through the same loop; the
				// wrapper is static, so all instances share it.
				staticPlayersTemp [string.Empty] = gdm.Players;
				return staticPlayersTemp;
			default:
				return gdm.GetDataset (TypeToDisplay);
			}
		}
		return null;
	}
}
