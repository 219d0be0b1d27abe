/*
 * Checks that Bitmap.Copy returns a separate bitmap of the same size, re-encoded as JPEG, whose
 * two halves stay close to red and blue while the source keeps its exact pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Talberia.Tests
{
  public class BitmapExtensionTests
  {
    [Fact]
    public void CopyReencodesAsJpeg()
    {
      var source = new Bitmap(16, 16);
      for (var x = 0; x < 16; x++)
        for (var y = 0; y < 16; y++)
          source.SetPixel(x, y, x < 8 ? Color.Red : Color.Blue);

      var copy = source.Copy();

      Assert.NotSame(source, copy);
      Assert.Equal(source.Size, copy.Size);
      Assert.Equal(ImageFormat.Jpeg.Guid, copy.RawFormat.Guid);
      AssertClose(Color.Red, copy.GetPixel(2, 8));
      AssertClose(Color.Blue, copy.GetPixel(13, 8));
      Assert.Equal(Color.Red.ToArgb(), source.GetPixel(2, 8).ToArgb());
      Assert.Equal(Color.Blue.ToArgb(), source.GetPixel(13, 8).ToArgb());
    }

    private static void AssertClose(Color expected, Color actual)
    {
      // JPEG is lossy, so colours are compared by the summed absolute channel difference, and up
      // to 60 of a possible 765 passes.
      Assert.InRange(Math.Abs(expected.R - actual.R) + Math.Abs(expected.G - actual.G) + Math.Abs(expected.B - actual.B), 0, 60);
    }
  }
}
