/// <summary>
/// Five property kinds, numbered from zero in declaration order.
/// </summary>
public enum PropTypes
{
	RoundCount,
	TimeOut,
	SobTests,
	DrinkMult,
	KardPerms
}
