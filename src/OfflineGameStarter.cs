using UnityEngine;

// The Play menu's offline setup: its start makes the game for the chosen number of players on
// this phone, with the host setup's choices and no game server.
class OfflineGameStarter : MonoBehaviour
{
	public GameController InstWhenStarted;
	public MultipleChoiceController PlayersMCC;
	public ButtonController StartButton;

	void Start()
	{
		StartButton.CallbackOnTrigger += onStart;
	}

	void onStart(OneShotAction osa)
	{
		int players = int.Parse(PlayersMCC.Values[PlayersMCC.SelectedIndex]);
		GameController gc = Utilities.InstantiateObject(InstWhenStarted);
		gc.ReinitGDM(players, HostSetupMenu.RoundCount, HostSetupMenu.STestBits, HostSetupMenu.DrinkMultiple);
		Destroy(gameObject);
	}
}
