/// <summary>
/// Two input kinds, numbered 0 and 1 in declaration order.
/// </summary>
public enum InputTypes
{
	ConfirmTime,
	STestVector
}
