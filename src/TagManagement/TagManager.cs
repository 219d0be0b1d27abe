/*
 * Replaces brace-delimited tags in a StringBuilder with property values read by reflection from
 * the objects in a ClassInfoCollection. Convert finds the tags, splits each into group, property
 * and optional parameter, and picks a ClassInfo by group. GetValue then formats the value of the
 * matching property, and GetProperties lists a type's own non-delegate properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Talberia.TagManagement
{
  public class TagManager
  {
    public static void Convert(StringBuilder text, ClassInfoCollection classeInfoCollection)
    {
      string modelo = text.ToString();
      // The regex matches something like {Cliente.Data@dd/MM/yyyy}: letters, then letters, digits,
      // spaces and / : . @ # - _ $.
      string padraoDaTag = @"{[a-zA-Z]*[0-9a-zA-Z /:.@#\-_$]*}";

      MatchCollection matches = Regex.Matches(modelo, padraoDaTag);
      if (matches.Count == 0)
      {
        return;
      }

      foreach (Match match in matches)
      {
        // {Cliente.Data@dd/MM/yyyy} gives Cliente.Data and dd/MM/yyyy. A tag with two '@' gives
        // three sections, so the parameter stays empty.
        string[] sectionsInParameters = match.Value.Replace("{", "").Replace("}", "").Split('@');
        string[] grupoEPropriedade = sectionsInParameters[0].Split('.');

        // Tags such as {Cliente} or {a.b.c} do not split into exactly two parts and throw.
        if (grupoEPropriedade.Length != 2)
        {
          throw new TagManagerFormatException(string.Format("A tag {0} não está formatada corretamente.", match.Value));
        }

        string grupoDaPropriedade = grupoEPropriedade[0];
        string propriedade = grupoEPropriedade[1];
        string parametroAdicional = string.Empty;
        if (sectionsInParameters.Length == 2)
        {
          parametroAdicional = sectionsInParameters[1];
        }

        string valor = string.Empty;
        bool encontrounoGrupo = false;
        foreach (ClassInfo classInfo in classeInfoCollection)
        {
          if (grupoDaPropriedade == classInfo.GroupName)
          {
            valor = GetValue(classInfo, propriedade, parametroAdicional);
            encontrounoGrupo = true;
            break;
          }
        }

        if (!encontrounoGrupo)
        {
          throw new TagManagerException(string.Format("O sistema não está programado para obter informações do grupo '{0}'.", grupoDaPropriedade));
        }

        // Replace swaps every occurrence of this tag text, so a repeated tag is filled on its
        // first match.
        text.Replace(match.Value, valor);
      }
    }

    private static string GetValue(ClassInfo classInfo, string tag, string parametroAdicional)
    {
      string mensagem = string.Empty;

      // A null instance yields an empty string without checking that the property exists.
      if (classInfo.Instance == null)
      {
        return mensagem;
      }

      foreach (PropertyInfo info in classInfo.Properties)
      {
        // Inherited properties are skipped and end in the exception below.
        if ((info.DeclaringType == classInfo.InstanceType) && (info.Name == tag))
        {
          object value = info.GetValue(classInfo.Instance, null);

          // A null value fills the tag with an empty string, as an object without an instance
          // does.
          if (value == null)
          {
            return mensagem;
          }

          // DateTime, for example, has ToString(string), so a date is formatted with the text
          // after '@'. Without that text an empty format is passed.
          var toStringMethod = info.PropertyType.GetMethod("ToString", new[] { typeof(string) });

          if (toStringMethod != null)
          {
            try
            {
              mensagem = (string)toStringMethod.Invoke(value, new[] { parametroAdicional });
            }
            catch
            {
              // If formatting throws, for instance on a bad format, the plain ToString result is
              // used.
              mensagem = value.ToString();
              return mensagem;
            }
          }
          else
          {
            mensagem = value.ToString();
          }

          return mensagem;
        }
      }

      throw new TagManagerException(string.Format("Não foi encontrada a propriedade '{0}' no grupo '{1}'.", tag, classInfo.GroupName));
    }

    public static List<PropertyInfo> GetProperties(Type classInfo)
    {
      List<PropertyInfo> propriedades = new List<PropertyInfo>();
      foreach (var item in classInfo.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
      {
        // Keeps only properties declared on this type, including non-public ones, and drops those
        // of delegate type.
        if ((item.DeclaringType == classInfo) && (!item.PropertyType.IsSubclassOf(typeof(MulticastDelegate))))
        {
          propriedades.Add(item);
        }
      }
      return propriedades;
    }
  }

  public class TagManagerException : Exception
  {
    public TagManagerException(string message) : base(message) { }
  }

  public class TagManagerFormatException : Exception
  {
    public TagManagerFormatException(string message) : base(message) { }
  }
}
