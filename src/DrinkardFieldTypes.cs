/// <summary>
/// Two Drinkard field kinds, numbered 0 and 1 in declaration order.
/// </summary>
public enum DrinkardFieldTypes
{
	Name,
	Text
}
