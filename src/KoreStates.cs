// The turn circuit runs RoundDisplay..TestScore in this order (NextTurnState adds 1).
public enum KoreStates
{
	RoundDisplay,
	PreDrinkard,
	Drinkard,
	Drinks,
	PreSobTest,
	SobTest,
	TestScore,
	EvaluatingOutcomes,
	PreGameWon,
	FinalResults
}
