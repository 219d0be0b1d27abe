using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Talberia.Utils
{
	public class ImageUtil
	{
		/// <summary>
		/// Encodes the bitmap as JPEG and decodes it into a new Bitmap. The memory stream is left
		/// open because the returned Bitmap reads from it for its whole lifetime.
		/// </summary>
		public static Bitmap ConvertToJpeg (Bitmap bitmap)
		{
			var stream = new MemoryStream ();
			bitmap.Save (stream, ImageFormat.Jpeg);
			stream.Position = 0;
			return new Bitmap (stream);
		}
	}
}
