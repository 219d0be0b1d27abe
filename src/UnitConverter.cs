/*
 * Formats a number with the largest unit it exceeds, taken from one of three tables of unit sizes:
 * bytes in steps of 1024, milliseconds up to days, and meters and kilometers. Each table is built
 * lazily under its own lock. Format then divides the value by the chosen unit's size and appends
 * the unit's name.
 */
using System;
using System.Linq;

namespace Talberia
{
  /// <summary>
  /// Redução para a unidade de referência.
  /// </summary>
  public static class UnitConverter
  {

    static Object _lockVolume = new Object();
    /// <summary>
    /// Keys are unit sizes in ascending order of addition, and Format depends on that order.
    /// </summary>
    static CustomDictionary<long, string> _unidadesVolume = null;

    static Object _lockTempo = new Object();
    static CustomDictionary<Int64, string> _unidadesTempo = null;

    static Object _lockMetros = new Object();
    static CustomDictionary<Int64, string> _unidadesMetros = null;
    
    public static string FormatBytes(double bytes)
    {
      return FormatBytes(bytes, "0.###");
    }

    public static string FormatBytes(double bytes, string format)
    {
      // The check runs inside the lock, so no caller reads the table before it is filled.
      lock (_lockVolume)
      {
        if (_unidadesVolume == null)
        {
          _unidadesVolume = new CustomDictionary<long, string>();
          _unidadesVolume.Add(0, "B");
          _unidadesVolume.Add(1024, "KB");
          _unidadesVolume.Add(1048576, "MB");
          _unidadesVolume.Add(1073741824, "GB");
          _unidadesVolume.Add(1099511627776, "TB");
          _unidadesVolume.Add(1125899906842624, "PB");
        }
      }

      return Format(_unidadesVolume, bytes, format);
    }

    public static string FormatMilliseconds(double milliseconds)
    {
      return FormatMilliseconds(milliseconds, "0.###");
    }

    public static string FormatMilliseconds(double milliseconds, string format)
    {
      lock (_lockTempo)
      {
        if (_unidadesTempo == null)
        {
          _unidadesTempo = new CustomDictionary<long, string>();
          _unidadesTempo.Add(0, "ms");
          _unidadesTempo.Add(1000, "s");
          _unidadesTempo.Add(60000, "m");
          _unidadesTempo.Add(3600000, "h");
          _unidadesTempo.Add(86400000, "d");
        }
      }

      return Format(_unidadesTempo, milliseconds, format);
    }
    
    public static string FormatMeters(double meters)
    {
      return FormatMeters(meters, "0.##");
    }

    public static string FormatMeters(double meters, string format)
    {
      lock (_lockMetros)
      {
        if (_unidadesMetros == null)
        {
          _unidadesMetros = new CustomDictionary<long, string>();
          _unidadesMetros.Add(0, "m");
          _unidadesMetros.Add(1000, "km");
        }
      }

      return Format(_unidadesMetros, meters, format);
    }
    
    public static string Format(CustomDictionary<long, string> unitList, double value, string format)
    {
      try
      {
        if ((unitList == null) || unitList.Count == 0)
        {
          return string.Empty;
        }

        var unit = unitList.First();
        // A value of zero matches the first unit and prints as, for example, "0 B" without the
        // format string.
        if (value.Equals(unit.Key))
        {
          return string.Format("{0} {1}", unit.Key, unit.Value);
        }

        foreach (var item in unitList)
        {
          // Units are chosen by magnitude with a strict comparison, so a value equal to a unit
          // size stays in the smaller unit. 1536 gives "1.5 KB", 1024 gives "1024 B", and -2048
          // gives "-2 KB".
          if (Math.Abs(value) > item.Key)
          {
            unit = item;
          }
          else
          {
            break;
          }
        }

        // The first unit's size is 0, so the value is divided by 1 instead.
        long divisor = (unit.Key == 0) ? 1 : unit.Key;
        double num = value / divisor;


        return string.Format("{0} {1}", num.ToString(format), unit.Value);
      }
      catch 
      {
        // Any failure while formatting yields an empty string rather than an exception.
        return string.Empty;
      }
    }
  }
}
