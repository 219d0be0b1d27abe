using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Talberia
{
  public static class ObjectExtension
  {
    /// <summary>
    /// Returns an independent deep copy made by binary serialization, so the object's type must
    /// be serializable.
    /// </summary>
    public static T Clone<T>(this object source)
    {
      using (var stream = new MemoryStream())
      {
        var formatter = new BinaryFormatter();
        formatter.Serialize(stream, source);
        stream.Position = 0;
        return (T)formatter.Deserialize(stream);
      }
    }
  }
}
