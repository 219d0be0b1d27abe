using System.Collections.Generic;

namespace Talberia
{
  /// <summary>
  /// Renames a property while mapping: the source property Source is copied to the target
  /// property Target.
  /// </summary>
  public class PropertyMapping
  {
    public PropertyMapping(string source, string target)
    {
      this.Source = source;
      this.Target = target;
    }

    public string Source { get; set; }
    public string Target { get; set; }
  }

  public class PropertyMappingcollection : List<PropertyMapping>
  {
  }
}
