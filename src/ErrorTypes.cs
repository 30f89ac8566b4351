/// <summary>
/// Five error kinds; None is 0, the default of an unset field.
/// </summary>
public enum ErrorTypes
{
	None,
	NetworkError,
	NoResponse,
	FormatError,
	ServerError
}
