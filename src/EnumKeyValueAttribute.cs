using System;
namespace Talberia
{
  /// <summary>
  /// Atributo usado para especificar Valores e Enums.
  /// </summary>
  public class EnumKeyValueAttribute : Attribute
  {
    /// <summary>
    /// Key is what GetEnum looks up and must be unique within the enum; Value is the display text,
    /// with at most one empty per enum.
    /// </summary>
    public EnumKeyValueAttribute(string Key, string Value)
    {
      this.Key = Key;
      this.Value = Value;
    }

    public string Key;
    public string Value;
  }
}
