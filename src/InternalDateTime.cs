using System;
namespace Talberia
{
  /// <summary>
  /// Clock that follows a server's UTC time by adding elapsed local ticks to the last received
  /// server time.
  /// </summary>
  public static class InternalDateTime
  {
    private static long _internalTickTime = 0;
    private static readonly object _updateLocker = new object();

    public static DateTime UtcServerDateTime { get; private set; } = DateTime.MinValue;

    public static bool IsRemote
    {
      get
      {
        // DateTime.MinValue marks that no server time has been received.
        return !UtcServerDateTime.Equals(DateTime.MinValue);
      }
    }

    /// <summary>
    /// Atualizar informações de data e hora 
    /// </summary>
    /// <param name="utcServerDateTime">data utc enviada pela origem</param>
    public static void Update(DateTime utcServerDateTime)
    {
      lock (_updateLocker)
      {
        _internalTickTime = GetTickCount();
        UtcServerDateTime = utcServerDateTime;
      }
    }

    /// <summary>
    /// Obter a quantidade de tempo sem ajustes.
    /// </summary>
    /// <returns></returns>
    private static long GetDeltaTickTime()
    {
      return GetDeltaTickCount(_internalTickTime);
    }

    public static long GetDeltaTickCount(long tickRef)
    {
      long delta = GetTickCount() - tickRef;

      if (delta < 0)
      {
        // Environment.TickCount wraps to negative after about 24.9 days; adding 2^32-1 maps it
        // back onto an unsigned range so the delta stays positive across the wrap.
        delta = uint.MaxValue + delta;
      }

      return delta;
    }

    public static long GetTickCount()
    {
      long value = Environment.TickCount;

      if (value < 0)
      {
        value = uint.MaxValue + value;
      }

      return value;
    }

    /// <summary>
    /// Obter hora local com suporte a unidade de tempo de servidor remoto atrelado a hora local.
    /// </summary>
    public static System.DateTime Now
    {
      get
      {
        return UtcNow.ToLocalTime();
      }
    }

    /// <summary>
    /// Obter hora local com suporte a unidade de tempo de servidor remoto atrelado a hora local.
    /// </summary>
    public static System.DateTime Today
    {
      get
      {
        return UtcNow.ToLocalTime().Date;
      }
    }

    /// <summary>
    /// Obter hora atual com suporte a unidade de tempo de servidor remoto atrelado a hora local.
    /// </summary>
    public static System.DateTime UtcNow
    {
      get
      {
        // A tick count of exactly 0 at Update is taken as never updated and falls back to the
        // local clock.
        if (_internalTickTime == 0)
        {
          return System.DateTime.UtcNow;
        }
        else
        {
          // Read under Update's lock, so the tick base and the server time come from one update.
          lock (_updateLocker)
          {
            long deltaTick = GetDeltaTickTime();
            // Drift is bounded only by how often Update is called; the elapsed time comes from the
            // local tick counter.
            return UtcServerDateTime.AddMilliseconds(deltaTick);
          }
        }
      }
    }
  }
}
