/*
 * Removes ticks finer than 10^-precision seconds: precision 0 drops fractions of a second, and 3
 * keeps whole milliseconds.
 */
using System;
namespace Talberia
{
  public static class DateTimeExtension
  {
    public static DateTime TruncateMilliseconds(this DateTime dateTime, int precision = 0 )
    {
      return dateTime.AddTicks(-dateTime.Ticks % (TimeSpan.TicksPerSecond / (long)Math.Pow(10, precision)));
    }
  }
}
