/*
 * Copies property values from one object to another by reflection. The property names come from
 * the browsable properties of a reference type. Each is read from the source and written to the
 * target property of the same name, or to a renamed one given by a PropertyMappingcollection, and
 * names in the ignore list are skipped. When both objects are lists, the list's own properties are
 * copied first, then each source element is copied into a newly created target element. Properties
 * whose type fails IsPrimitiveType(true) get new instances that are mapped recursively with the
 * same mapping and ignore list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
namespace Talberia
{
  public class DataMapper
  {
    /// <summary>
    /// Uses the source's runtime type as the reference type. Failures are thrown, and null strings
    /// become empty.
    /// </summary>
    public static void Map(object source, object target)
    {
      DataMapper.Map(source.GetType(), source, target, false, true, null);
    }

    public static void Map(object source, object target, params string[] ignoreList)
    {
      DataMapper.Map(source.GetType(), source, target, false, true, null, ignoreList);
    }

    public static void Map(object source, object target, PropertyMappingcollection mapping = null, params string[] ignoreList)
    {
      DataMapper.Map(source.GetType(), source, target, false, true, mapping, ignoreList);
    }

    /// <summary>
    /// Wraps the ignore names in a list for the overload that does the work.
    /// </summary>
    public static void Map(Type objectReferenceType, object source, object target, bool suppressExceptions, bool convertStringNullToEmpty = true, PropertyMappingcollection mapping = null, params string[] ignoreArgs)
    {
      List<string> ignoreList = new List<string>(ignoreArgs);
      DataMapper.Map(objectReferenceType, source, target, suppressExceptions, convertStringNullToEmpty, mapping, ignoreList);
    }

    public static void Map(Type objectReferenceType, object source, object target, bool suppressExceptions, bool convertStringNullToEmpty, PropertyMappingcollection mapping, List<string> ignoreList)
    {
      DataMapper.GetSourceProperties(objectReferenceType);

      var sourceIList = source as System.Collections.IList;
      var targetIList = target as System.Collections.IList;

      // Both objects must implement IList to take the element-by-element path; otherwise one
      // object-to-object copy is made.
      if ((sourceIList != null) && (targetIList != null))
      {
        // Capacity and SyncRoot are skipped only in the pass over the list's own properties;
        // element copies use the caller's ignore list.
        var lstToIgnore = ignoreList.Clone<List<String>>();
        lstToIgnore.Add("Capacity");
        lstToIgnore.Add("SyncRoot");

        DataMapper.MapElement(objectReferenceType, source, target, 
          suppressExceptions, convertStringNullToEmpty, lstToIgnore, mapping);

        // Property names for each element come from the reference type's element type, while new
        // instances come from the target's element type. If either type is missing, the copy stops
        // with an exception.
        var sourceType = objectReferenceType.GetArrayElementType();

        if (sourceType == null)
        {
          throw new Exception(string.Format("Não foi possivel identificar o elemento da IList informada na classe de referência '{0}'", objectReferenceType.FullName));
        }

        var targetType = target.GetType();
        var targetElementType = targetType.GetArrayElementType();

        if (targetElementType == null)
        {
          throw new Exception(string.Format("Não foi possivel identificar o elemento da IList informada na classe de destino '{0}'", targetType.FullName));
        }

        for (var i = 0; i < sourceIList.Count; i++)
        {
          var sourceValue = sourceIList[i];
          // Target elements are created with the parameterless constructor, so the element type
          // must have one.
          var newTargetValue = Activator.CreateInstance(targetElementType);

          // Fixed-size targets such as arrays are filled slot by slot, so they need at least as
          // many slots as the source has elements. Other lists are appended to, after any elements
          // they already held.
          if (targetIList.IsFixedSize)
          {
            targetIList[i] = newTargetValue;
          }
          else
          {
            targetIList.Add(newTargetValue);
          }

          DataMapper.MapElement(sourceType, sourceValue, newTargetValue, 
            suppressExceptions, convertStringNullToEmpty, ignoreList, mapping);
        }
      }
      else
      {
        DataMapper.MapElement(objectReferenceType, source, target, 
          suppressExceptions, convertStringNullToEmpty, ignoreList, mapping);
      }
    }

    protected static void MapElement(Type sourcePropertiesType, object source, object target, bool suppressExceptions, bool convertStringNullToEmpty, List<string> ignoreList, PropertyMappingcollection mapping = null)
    {
      // Names come from the reference type, but values are read from the source's runtime type, so
      // the reference type limits which properties are copied.
      var sourceProperties = DataMapper.GetSourceProperties(sourcePropertiesType);

      foreach (var mapProp in sourceProperties)
      {
        var propertyName = mapProp.Name;

        if (!ignoreList.Contains(propertyName))
        {
          try
          {
            var sourceProperty = propertyName;
            var targetProperty = propertyName;

            if (mapping != null)
            {
              // A mapping entry is looked up first by Source name, which redirects the write, then
              // by Target name, which redirects the read. With Source "Code" and Target "Id", the
              // name Code writes source.Code into target.Id, and the name Id also reads
              // source.Code into target.Id.
              var propMapping = mapping.FirstOrDefault(s => s.Source.Equals(propertyName));

              if (propMapping != null)
              {
                targetProperty = propMapping.Target;
              }
              else
              {
                propMapping = mapping.FirstOrDefault(s => s.Target.Equals(propertyName));

                if (propMapping != null)
                {
                  sourceProperty = propMapping.Source;
                }
              }
            }

            var translatedOriginProperty = source.GetType().GetProperty(sourceProperty);
            // Names missing on either object are skipped silently, even when exceptions are not
            // suppressed.
            if (translatedOriginProperty == null)
            {
              continue;
            }

            var translatedNewProperty = target.GetType().GetProperty(targetProperty);

            if (translatedNewProperty == null)
            {
              continue;
            }

            var setMethod = translatedNewProperty.GetSetMethod(true);

            if (!translatedNewProperty.PropertyType.IsPrimitiveType(true))
            {
              var sourceValue = translatedOriginProperty.GetValue(source, null);

              // A non-null complex value is not copied by reference. A new instance of the target
              // property's type is assigned and then mapped from the source value, and a null
              // source value leaves the target property as it was.
              if (sourceValue != null)
              {
                var newInstance = Activator.CreateInstance(translatedNewProperty.PropertyType);

                translatedNewProperty.SetValue(target, newInstance, null);
                
                DataMapper.Map(mapProp.PropertyType, sourceValue, newInstance, suppressExceptions, convertStringNullToEmpty, mapping, ignoreList);
              }
            }
            else
            {
              // Properties without any setter, private ones included, are left unchanged.
              if (setMethod != null)
              {
                var sourceValue = translatedOriginProperty.GetValue(source, null);

                // Only string-typed source properties are converted, and only when
                // convertStringNullToEmpty is set.
                if (((sourceValue == null) && translatedOriginProperty.PropertyType.Equals(typeof(string))) && convertStringNullToEmpty)
                {
                  sourceValue = string.Empty;
                }

                translatedNewProperty.SetValue(target, sourceValue, null);
              }

            }
          }
          catch (Exception ex)
          {
            // A failure on one property is rewrapped with the property name; when suppressed, the
            // loop goes on to the next property.
            if (!suppressExceptions)
            {
              throw new ArgumentException(string.Format("A cópia da propriedade '{0}' falhou. Detalhe: {1}", propertyName, ex.Message), ex);
            }
          }
        }
      }
    }
    
    private static PropertyInfo[] GetSourceProperties(Type sourceType)
    {
      var toReturn = new List<PropertyInfo>();

      foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(sourceType))
      {
        // Properties marked not browsable are left out of every copy.
        if (prop.IsBrowsable)
        {
          toReturn.Add(sourceType.GetProperty(prop.Name));
        }
      }

      return toReturn.ToArray();
    }
  }
}
