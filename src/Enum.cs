/*
 * Builds lookup tables once per enum type, on first use, from the EnumKeyValue attributes on the
 * enum's fields: key to member, member to key and text pair, and an ordered list of pairs for
 * display. GetEnum, GetKey, GetValue and GetListValue each build the tables for a type when they
 * are missing and then read them. GetListValue can relabel the one entry that has no text. Members
 * without the attribute get their position as key and their name as text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Talberia
{
  /// <summary>
  /// Key-to-text pairs for one enum type, in the order Enum.GetValues lists its members.
  /// </summary>
  public class EnumCollection : CustomDictionary<string, string>
  {
  }

  /// <summary>
  /// Manipulador de Enum's que contém atributos EnumKeyValue Possibilitando a exibição em ComboBox e 
  /// a busca pela chave através da string retornada pela enum EnumKeyValue(xx).Value
  /// </summary>
  public static class EnumKeyValue
  {
    // Concurrent dictionaries, as the lookups read them outside the lock that CreateInstance
    // writes under.
    private static IDictionary<Type, Dictionary<string, Enum>> _enumKeys = new ConcurrentDictionary<Type, Dictionary<string, Enum>>();
    private static IDictionary<Type, Dictionary<Enum, KeyValuePair<string, string>>> _enumKeyValues = new ConcurrentDictionary<Type, Dictionary<Enum, KeyValuePair<string, string>>>();
    private static IDictionary<Type, EnumCollection> _typeKeyValues = new ConcurrentDictionary<Type, EnumCollection>();

    private static void CreateInstance(Type enumType)
    {
      Dictionary<string, Enum> enumKeys = new Dictionary<string, Enum>();
      Dictionary<Enum, KeyValuePair<string, string>> enumKeyValues = new Dictionary<Enum, KeyValuePair<string, string>>();
      EnumCollection typeKeyValues = new EnumCollection();

      // Enum.GetValues orders members by value, so a member without the attribute gets its
      // position in that order as key. For an enum with A = 5 and B = 7, the keys are "0" and "1".
      Array values = Enum.GetValues(enumType);

      foreach (Enum value in values)
      {
        EnumKeyValueAttribute[] enumAttributes = (EnumKeyValueAttribute[])enumType.GetField(value.ToString()).GetCustomAttributes(typeof(EnumKeyValueAttribute), false);

        string key = string.Empty;
        string valor = string.Empty;

        // Caso o EnumKeyValue não seja declarado então usar o índice e o nome do enum como padrão.
        if (enumAttributes.Length == 0)
        {
          // Este valor será a chave.
          key = Array.IndexOf(values, value).ToString();

          // Este será o texto.
          valor = value.ToString();
        }
        else
        {
          // A null Key or Value in the attribute is stored as an empty string.
          key = enumAttributes[0].Key ?? string.Empty;
          valor = enumAttributes[0].Value ?? string.Empty;
        }

        KeyValuePair<string, string> kvp = new KeyValuePair<string, string>(key, valor);

        try
        {
          // Criar dicionário de busca com a chave.
          enumKeys.Add(kvp.Key, value);
        }
        catch (ArgumentException)
        {
          // Two members with the same key would make GetEnum ambiguous, so the whole type is
          // rejected.
          throw new Exception(string.Format("O Enum '{0}' possui chave duplicada '{1}' declarada no atributo EnumKeyValue.", enumType.Name, key));
        }

        enumKeyValues.Add(value, kvp);

        typeKeyValues.Add(kvp);
      }

      var emptyValueCount = typeKeyValues.Where(s => string.IsNullOrEmpty(s.Value)).Count();

      // At most one entry may have empty text; GetListValue treats that entry as the placeholder
      // it can relabel.
      if (emptyValueCount > 1)
      {
        throw new Exception(string.Format("O Enum '{0}' possui {1} atributos EnumKeyValue com o parâmetro Value não definido. Só é permitido 1 EnumKeyValue com valor default.", enumType.Name, emptyValueCount));
      }

      // Each table is added only if absent. When two threads build the same type at once, the
      // first stored tables stay and the later copies are dropped.
      lock (_enumKeyValues)
      {
        if (!_enumKeys.ContainsKey(enumType))
        {
          _enumKeys.Add(enumType, enumKeys);
        }

        if (!_enumKeyValues.ContainsKey(enumType))
        {
          _enumKeyValues.Add(enumType, enumKeyValues);
        }

        if (!_typeKeyValues.ContainsKey(enumType))
        {
          _typeKeyValues.Add(enumType, typeKeyValues);
        }
      }
    }

    public static T GetEnum<T>(string key) where T : Enum
    {
      return (T)EnumKeyValue.GetEnum(typeof(T), key);
    }

    public static Object GetEnum(Type enumType, string key)
    {
      // A null key is rejected before the table lookup.
      if (key == null)
      {
        throw new Exception(string.Format("O argumento key informado no método EnumUtil.GetEnum<{0}> não pode ser nulo.", enumType.Name));
      }

      if (!_enumKeys.ContainsKey(enumType))
      {
        CreateInstance(enumType);
      }

      // Keys are compared exactly, case included.
      if (!EnumKeyValue._enumKeys[enumType].ContainsKey(key))
      {
        throw new Exception(string.Format("A chave '{0}' não foi localizada no enum '{1}'.", key, enumType.Name));
      }

      return EnumKeyValue._enumKeys[enumType][key];
    }

    public static string GetValue(Enum enumValue)
    {
      Type enumType = enumValue.GetType();

      if (!_enumKeyValues.ContainsKey(enumType))
      {
        CreateInstance(enumType);
      }

      // A value that is not a declared member, such as a cast integer, has no entry, and the
      // indexer throws KeyNotFoundException.
      return _enumKeyValues[enumType][enumValue].Value;
    }

    public static string GetKey(Enum enumValue)
    {
      Type enumType = enumValue.GetType();

      if (!_enumKeyValues.ContainsKey(enumType))
      {
        CreateInstance(enumType);
      }

      return _enumKeyValues[enumType][enumValue].Key;
    }

    public static EnumCollection GetListValue<T>(string initialValue = null) where T : Enum
    {
      return GetListValue(typeof(T), initialValue);
    }

    public static EnumCollection GetListValue(Type enumType, string initialValue = null)
    {
      if (!_typeKeyValues.ContainsKey(enumType))
      {
        CreateInstance(enumType);
      }

      EnumCollection typeKeyValues = _typeKeyValues[enumType];
      // A new collection is returned on each call, so callers can change it without touching the
      // cached one.
      EnumCollection ret = new EnumCollection();


      // The flag starts true when no initial text is given, so entries with empty text are
      // dropped; otherwise the first such entry is kept with initialValue as its text. Pairs
      // ("0","") and ("1","Active") with initialValue "Choose" give ("0","Choose") and
      // ("1","Active"); with no initialValue, only ("1","Active") is returned.
      var emptyValueFlag = string.IsNullOrEmpty(initialValue);
      for (int i = 0; i < typeKeyValues.Count; i++)
      {
        if (!emptyValueFlag && string.IsNullOrEmpty(typeKeyValues[i].Value))
        {
          ret.Add(new KeyValuePair<string, string>(typeKeyValues[i].Key, initialValue));
          emptyValueFlag = true;
          continue;
        }

        if (!string.IsNullOrEmpty(typeKeyValues[i].Value))
        {
          ret.Add(typeKeyValues[i]);
        }
      }

      return ret;
    }
  }
}
