public enum DatasetTypes
{
	Options,
	State,
	Input,
	Drinkard,
	Players,
	MsgList,
	// Message channels, one per player after the host; GameDataMgr reaches them as DatasetTypes.M1 + i.
	M1,
	M2,
	M3,
	M4,
	M5,
	M6,
	M7,
	M8,
	M9,
	M10,
	M11
}
