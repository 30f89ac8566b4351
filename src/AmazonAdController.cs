using UnityEngine;

// Shows the Amazon interstitial of the AmznIntFSAP on the same object, when it is loaded.
public class AmazonAdController : MonoBehaviour
{
	public static AmazonAdController Inst { get; private set; }

	void Awake()
	{
		Inst = this;
	}

	public void ShowInterstitial()
	{
		AmznIntFSAP fsap = GetComponent<AmznIntFSAP>();
		if (fsap == null) {
			Debug.LogWarning("No AmznIntFSAP next to AmazonAdController on gob=" + gameObject.name);
		} else if (fsap.State == FSAStates.Ready) {
			fsap.Show();
		} else {
			Debug.Log("Amazon interstitial not shown. State=" + fsap.State);
		}
	}
}
