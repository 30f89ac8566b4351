/*
 * Base for minigame parts that STestController links and syncs.
 */
using UnityEngine;

abstract class STestBehaviour : MonoBehaviour
{
	internal STestController STController;
	internal abstract void SyncWrite ();
	internal abstract void SyncRead ();
}
