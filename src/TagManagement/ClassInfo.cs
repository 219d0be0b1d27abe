using System;
using System.Collections.Generic;
using System.Reflection;

namespace Talberia.TagManagement
{
  /// <summary>
  /// Um grupo de tags: o nome antes do ponto na tag e o objeto cujos valores preenchem as tags.
  /// </summary>
  public class ClassInfo
  {
    public ClassInfo(string groupName, Type instanceType, object instance)
    {
      this.GroupName = groupName;
      this.InstanceType = instanceType;
      this.Instance = instance;
      this.Properties = TagManager.GetProperties(instanceType);
    }

    public string GroupName { get; private set; }
    public Type InstanceType { get; private set; }
    public object Instance { get; private set; }
    public List<PropertyInfo> Properties { get; private set; }
  }

  public class ClassInfoCollection : List<ClassInfo>
  {
  }
}
