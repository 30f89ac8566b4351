/// <summary>
/// Ten state kinds, numbered 0 to 9 in declaration order.
/// </summary>
public enum StateTypes
{
	TurnState,
	RoundIndex,
	StateChangeTime,
	HostTime,
	PlayerUpdateTime,
	MsgUpdateTime,
	PlayerScores,
	PlayerDrinks,
	RoundScores,
	SkipKardPlayers
}
