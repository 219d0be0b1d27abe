/*
 * Adds a Copy extension that returns ImageUtil.ConvertToJpeg applied to the bitmap.
 */
using System.Drawing;
using Talberia.Utils;
namespace Talberia
{
  public static class BitmapExtension
  {
    public static Bitmap Copy(this Bitmap bitmap)
    {
      return ImageUtil.ConvertToJpeg(bitmap);
    }
  }
}
