/// <summary>
/// Names the three BgmStates values, numbered from zero in declaration order.
/// </summary>
public enum BgmStates
{
	Playing,
	OnlySobTest,
	Silenced
}
