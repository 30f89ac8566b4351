/*
 * Resolves the API host. ApiHost starts at a built-in default. Start then fetches a web document
 * and takes the text between two copies of a marker. It saves that host in PlayerPrefs and formats
 * it into UrlFormat. If no host is extracted, the last saved host is used instead.
 */
using System.Collections;
using UnityEngine;

public class ServerSettings : MonoBehaviour {
	public string UrlFormat;

	internal static string ApiHost { get; private set; }
	private string newHost;

	static ServerSettings() {
		// Runs before any instance exists, so ApiHost can be read before the download finishes.
		ApiHost = "http://partycards.example/d.php";
		Debug.Log( "ServerSetting default url=" + ApiHost );
	}

	private IEnumerator Start() {
		var lastHost = PlayerPrefs.GetString( "host_url", "partycards.example" );
		// Start waits here until getOnlineHost returns, which happens only after a response
		// containing the marker arrives.
		yield return StartCoroutine( getOnlineHost() );
		if ( newHost == null ) {
			Debug.LogError( "Failed to download server settings. old host=" + lastHost );
			newHost = lastHost;
		}
		PlayerPrefs.SetString( "host_url", newHost );
		// The host fills the {0} placeholder in UrlFormat.
		ApiHost = string.Format( UrlFormat, newHost );
		Debug.Log( "Set new url=" + ApiHost );
	}

	private IEnumerator getOnlineHost() {
		var serverSettingsHost = "https://docs.google.com/document/d/DOCUMENT_ID/edit?usp=sharing";
		var hostSearchKey = "ZyXwVuT";
		float timeout = 5f, errDelay = 2f;
		while ( true ) {
			var req = new WWW( serverSettingsHost );
			float t = 0f;
			while ( t < timeout && !req.isDone ) {
				yield return null;
				t += Time.deltaTime;
			}
			int keyPos = -1;
			if ( !req.isDone) {
				Debug.LogWarning( "Couldn't connect to serverSettingsHost=" + serverSettingsHost + ", timeout=" + timeout );
				// Each timeout doubles the wait up to a cap of 60 seconds: 5, 10, 20, 40, 60.
				timeout = Mathf.Min( 60f, timeout * 2 );
			} else if ( !string.IsNullOrEmpty( req.error ) ) {
				Debug.Log( "Couldn't connect to serverSettingsHost=" + serverSettingsHost + ", delay=" + errDelay + ", err=" + req.error );
				yield return new WaitForSeconds( errDelay );
				// The delay after each error grows by 1.5 times up to 30 seconds: 2, 3, 4.5, 6.75
				// and so on.
				errDelay = Mathf.Min( 30, errDelay * 1.5f );
			} else if ( string.IsNullOrEmpty( req.text ) ) {
				// An empty response retries at once, with no added delay.
				Debug.LogWarning( "No data returned from serverSettingsHost=" + serverSettingsHost );
			} else if ( (keyPos = req.text.IndexOf( hostSearchKey )) < 0 ) {
				// A page without the marker also retries at once.
				Debug.LogError( "Didn't find serverSetting searchKey=" + hostSearchKey + ", text=" + req.text );
			} else {
				var result = req.text;
				keyPos += hostSearchKey.Length;
				// The host ends where the marker appears a second time: with marker K, the text
				// "aKhost.exKb" yields "host.ex".
				var wsPos = result.IndexOf( hostSearchKey, keyPos );
				// When there is no second marker, newHost stays null but the loop still ends, so
				// Start falls back to the saved host.
				if ( wsPos >= result.Length || wsPos < 0 ) {
					Debug.LogWarning( "Improperly parsed serverSetting. text=" + result + ", startPos=" + keyPos );
				} else {
					newHost = result.Substring( keyPos, wsPos - keyPos );
					Debug.Log( "Got serverSettings!!!!! host=" + newHost );
				}
				req.Dispose();
				break;
			}
			req.Dispose();
		}
	}
}
