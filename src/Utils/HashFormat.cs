/*
 * Defines two named choices of text encoding, Base64 or hexadecimal, as enum values.
 */
namespace Talberia.Utils
{
	public enum HashFormat
	{
		Base64,
		Hex
	}
}
