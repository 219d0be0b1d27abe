using System.Collections.Generic;

namespace Talberia
{
  /// <summary>
  /// Lista de pares chave/valor que mantém a ordem de inserção e permite acesso por índice.
  /// </summary>
  public class CustomDictionary<TKey, TValue> : List<KeyValuePair<TKey, TValue>>
  {
    public void Add(TKey key, TValue value)
    {
      Add(new KeyValuePair<TKey, TValue>(key, value));
    }
  }
}
