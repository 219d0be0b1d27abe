/*
 * Defines two named choices of serialization format, XML or binary, as enum values.
 */
namespace Talberia.Serialization
{
	public enum SerializationType
	{
		Xml,

		Binary
	}
}
