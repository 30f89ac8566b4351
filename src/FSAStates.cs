/// <summary>
/// Load states of an AmznIntFSAP; AmazonAdController shows its ad only when Ready.
/// </summary>
public enum FSAStates
{
	NeedsReload,
	Loading,
	Ready,
	LoadFailed,
	Showing
}
