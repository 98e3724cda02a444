using System;

/// <summary>
/// Text to enum values.
/// </summary>
public static class ParseUtility
{
	/// <summary>
	/// Returns the member of enumType named value, or null when no member has that name.
	/// </summary>
	public static Enum ParseEnum(Type enumType, string value)
	{
		if (value == null || !Enum.IsDefined(enumType, value))
			return null;
		return (Enum)Enum.Parse(enumType, value);
	}
}
