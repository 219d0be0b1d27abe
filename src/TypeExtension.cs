using System;
using System.Collections.Generic;

namespace Talberia
{
  public static class TypeExtension
  {
    /// <summary>
    /// Element type of an array or of a type implementing IList&lt;T&gt;; null when there is none.
    /// </summary>
    public static Type GetArrayElementType(this Type type)
    {
      if (type.IsArray)
      {
        return type.GetElementType();
      }

      var listType = (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>)) ? type : type.GetInterface(typeof(IList<>).Name);

      return (listType == null) ? null : listType.GetGenericArguments()[0];
    }

    /// <summary>
    /// True for types copied as values: primitives, enums, string, decimal, DateTime,
    /// DateTimeOffset, TimeSpan and Guid. With checkNullable, Nullable&lt;T&gt; counts as its T.
    /// </summary>
    public static bool IsPrimitiveType(this Type type, bool checkNullable)
    {
      if (checkNullable)
      {
        type = Nullable.GetUnderlyingType(type) ?? type;
      }

      return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
        type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
    }
  }
}
