/*
 * Holds the API address that HostJoinConnect uses in place of its own when it is non-empty. It
 * starts as a default, then on Start and on each edit becomes UrlFormat filled with the input
 * text, which is also stored under "host_url".
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerSettingsInput : MonoBehaviour
{
	internal static string ApiUrl { get; private set;}
	public string UrlFormat;

	static InputField inp;

	static ServerSettingsInput()
	{
		ApiUrl = "http://game-server.example/d.php";
		Debug.Log("set default url=" + ApiUrl);
	}

	// Use this for initialization
	void Start()
	{
		string storedUrl = PlayerPrefs.GetString("host_url", "game-server.example");
		inp = GetComponent<InputField>();
		inp.text = storedUrl;

		onInputChanged();
	}

	public void onInputChanged()
	{
		if (inp == null)
			return;

		string storeText = inp.text;
		PlayerPrefs.SetString("host_url", storeText);
 
		ApiUrl = string.Format(UrlFormat, storeText);
		Debug.Log ("Set new url=" + ApiUrl);
	}
}
