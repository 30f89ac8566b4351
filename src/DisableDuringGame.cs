/*
 * Each frame, the listed objects are active only while no GameDataMgr instance exists.
 */
using UnityEngine;

public class DisableDuringGame : MonoBehaviour 
{
	public GameObject[] GobsToDisable;

	void Update () 
	{
		bool intro = GameDataMgr.Instance == null;

        foreach (var gob in GobsToDisable)
        {
            gob.SetActive(intro);
        }
	}
}
