// The low three bits hold the count of 'g' letters in a kard's flags (RensanixDB.convertFlags).
[System.Flags]
public enum DrinkardFlags
{
	None = 0,
	Persistent = 8,
	Permanent = 16,
	TimedDrink = 32,
	DangerWarning = 64
}
