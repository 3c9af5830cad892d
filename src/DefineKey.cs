/// <summary>
/// Holds one string constant for other code to reference by name.
/// </summary>
public class DefineKey
{
	public const string FileName_SET_NICKNAME_COUNT = "REQjHLZgKE";
}
