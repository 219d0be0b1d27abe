/*
 * Computes MD5, SHA256 or caller-supplied HashAlgorithm digests over byte arrays, streams or
 * files, and turns the digest bytes into lowercase hex or Base64 text. One-shot methods hash
 * everything in a single ComputeHash call. The incremental methods feed a caller-owned algorithm
 * instance chunk by chunk through TransformBlock, and the matching Result method must run
 * afterwards to finish the digest. Stream overloads differ in whether they rewind to position 0
 * and whether they restore the caller's position. The conversion helpers at the end move digests
 * between hex, Base64 and raw bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Talberia.Utils
{
	/// <summary>
	/// Holds no fields, so all state lives in the streams and algorithm instances passed in. The
	/// MD5 and SHA256 helpers create a new instance on each call.
	/// </summary>
	public class HashUtil
	{
		/// <summary>
		/// Calcula o hash MD5 de um array de bytes.
		/// </summary>
		/// <param name="bytes">Array de bytes a ser utilizado no calculo do hash MD5.</param>
		/// <param name="format">Formato do hash calculado</param>
		/// <returns>String que representa o hash MD5 calculado.</returns>
		public static string CalculateMD5 (byte[] bytes, HashFormat format)
		{
			// An empty array passes this check and still produces a full 16-byte digest.
			if (bytes == null)
				throw new ArgumentNullException ("bytes");

			var hash = ComputeMD5Hash (bytes);
			var returnValue = string.Empty;

			// Any format other than Hex takes the Base64 branch. A 16-byte MD5 digest becomes 32
			// hex characters, or 24 Base64 characters ending in "==".
			if (format == HashFormat.Hex) {
				returnValue = ConvertHashBytesToString (hash, HashFormat.Hex);
			} else {
				returnValue = Convert.ToBase64String (hash);
			}

			return returnValue;
		}

		public static string CalculateMD5Base64 (byte[] bytes)
		{
			return CalculateMD5 (bytes, HashFormat.Base64);
		}

		public static string CalculateMD5 (byte[] bytes)
		{
			return CalculateMD5 (bytes, HashFormat.Hex);
		}

		public static string CalculateMD5 (Stream stream, HashFormat format)
		{
			if (stream == null)
				throw new ArgumentNullException ("stream");

			// The stream is rewound so the digest covers the whole stream wherever the caller left
			// it, and the saved position is then put back. This needs a seekable stream, because
			// setting Position on a non-seekable stream throws NotSupportedException.
			long position = stream.Position;
			stream.Position = 0;
			var hash = MD5.Create ().ComputeHash (stream);
			stream.Position = position;

			var returnValue = string.Empty;

			if (format == HashFormat.Hex) {
				returnValue = ConvertHashBytesToString (hash, HashFormat.Hex);
			} else {
				returnValue = Convert.ToBase64String (hash);
			}

			return returnValue;
		}

		public static string CalculateMD5Base64 (Stream stream)
		{
			return CalculateMD5 (stream, HashFormat.Base64);
		}

		public static string CalculateMD5 (Stream stream)
		{
			return CalculateMD5 (stream, HashFormat.Hex);
		}

		public static string CalculateMD5FromFile (string file, HashFormat format)
		{
			// An empty path fails with the same ArgumentNullException as null, and a missing file
			// is rejected before any open is attempted.
			if (string.IsNullOrEmpty (file))
				throw new ArgumentNullException ("file");

			if (!File.Exists (file))
				throw new ArgumentException ("O arquivo informado não existe");

			string returnValue = string.Empty;

			// The file is opened read-only with FileShare.Read, so other readers can open it at
			// the same time. The buffer is 8192 bytes and access is synchronous.
			using (Stream stream = new FileStream (file, FileMode.Open, FileAccess.Read, FileShare.Read, 8192, false)) {
				try {
					// A fresh MD5 instance carries the running state. ComputeMD5FromStream pushes
					// every block into it, and only then can ComputeMD5FromStreamResult finalize
					// it and hand back the digest.
					var md5 = MD5.Create ();
					ComputeMD5FromStream (md5, stream);
					var hash = ComputeMD5FromStreamResult (md5);

					if (format == HashFormat.Hex) {
						returnValue = ConvertHashBytesToString (hash, HashFormat.Hex);
					} else {
						returnValue = Convert.ToBase64String (hash);
					}
				} finally {
					stream.Close ();
					stream.Dispose ();
				}
			}

			return returnValue;
		}

		public static string CalculateMD5FromFile (string file)
		{
			return CalculateMD5FromFile (file, HashFormat.Hex);
		}

		public static string CalculateMD5Base64FromFile (string file)
		{
			return CalculateMD5FromFile (file, HashFormat.Base64);
		}

		public static string CalculateMD5FromStream (Stream streamFrom, HashFormat format)
		{
			if (streamFrom == null)
				throw new ArgumentNullException ("streamFrom");

			string returnValue = string.Empty;

			var md5 = MD5.Create ();
			// The rewind makes the digest cover the whole stream. ComputeMD5FromStream rewinds as
			// well and leaves the stream at position 0 afterwards.
			streamFrom.Position = 0;
			ComputeMD5FromStream (md5, streamFrom);
			var hash = ComputeMD5FromStreamResult (md5);

			if (format == HashFormat.Hex) {
				returnValue = ConvertHashBytesToString (hash, HashFormat.Hex);
			} else {
				returnValue = Convert.ToBase64String (hash);
			}

			return returnValue;
		}

		public static string CalculateMD5FromStream (Stream streamFrom)
		{
			return CalculateMD5FromStream (streamFrom, HashFormat.Hex);
		}

		public static string CalculateMD5Base64FromStream (Stream streamFrom)
		{
			return CalculateMD5FromStream (streamFrom, HashFormat.Base64);
		}

		public static byte[] ComputeMD5Hash (byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException ("data");

			return MD5.Create ().ComputeHash (data);
		}

		public static byte[] ComputeMD5Hash (Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException ("stream");

			// Uses the same save, rewind and restore sequence as CalculateMD5(Stream, HashFormat),
			// but returns the raw 16 bytes.
			long position = stream.Position;
			stream.Position = 0;
			var hash = MD5.Create ().ComputeHash (stream);
			stream.Position = position;

			return hash;
		}

		public static void ComputeMD5FromStream (MD5 md5, Stream stream)
		{
			if (md5 == null)
				throw new ArgumentNullException ("md5");

			if (stream == null)
				throw new ArgumentNullException ("stream");

			// Because this rewind happens before originalPosition is captured, originalPosition is
			// always 0, and the stream ends at position 0.
			stream.Position = 0;

			var buffer = new byte[1024 * 16];
			long originalPosition = stream.Position;
			stream.Position = 0;

			// Each chunk goes to TransformBlock with a null output buffer, which only updates the
			// MD5 state. The digest is not available until ComputeMD5FromStreamResult runs
			// TransformFinalBlock.
			var bs = new BufferedStream (stream);

			int read;

			while ((read = bs.Read (buffer, 0, buffer.Length)) > 0) {
				md5.TransformBlock (buffer, 0, read, null, 0);
			}

			stream.Position = originalPosition;
		}

		public static void ComputeMD5FromStream (MD5 md5, Stream stream, long bytesToRead)
		{
			if (md5 == null)
				throw new ArgumentNullException ("md5");

			if (stream == null)
				throw new ArgumentNullException ("stream");

			var buffer = new byte[1024 * 16];

			long totalBytesRead = 0L;
			int read;

			// A bytesToRead of zero or less means no limit, so each read asks for the full 16384
			// bytes. With bytesToRead = 20000 the first read asks for 16384 bytes.
			int blockSize = buffer.Length;
			if (bytesToRead > 0)
				blockSize = (int)Math.Min (buffer.Length, (bytesToRead - totalBytesRead));

			// Reading starts at the stream's current position; this overload does not rewind.
			// Callers must position the stream and then call ComputeMD5FromStreamResult to finish
			// the hash. The stream is read directly, so it is left just past the bytes hashed.
			while ((read = stream.Read (buffer, 0, blockSize)) > 0) {

				md5.TransformBlock (buffer, 0, read, null, 0);

				totalBytesRead += read;

				if (bytesToRead > 0) {
					// Continuing the example: after 16384 bytes the next request is min(16384,
					// 3616) = 3616. After that read the total is 20000, blockSize becomes 0 and
					// the loop stops. A short read simply shrinks the next request less.
					blockSize = (int)Math.Min (buffer.Length, (bytesToRead - totalBytesRead));
					if (blockSize == 0)
						break;
				}
			}
		}

		public static byte[] ComputeMD5FromStreamResult (MD5 md5)
		{
			if (md5 == null)
				throw new ArgumentNullException ("md5");

			var buffer = new byte[1024 * 16];

			// A count of zero finalizes the digest without adding data, so the buffer's contents
			// never matter. Reading md5.Hash is only valid after this call.
			md5.TransformFinalBlock (buffer, 0, 0);

			return md5.Hash;
		}

		/// <summary>
		/// Calcula o hash SHA256 de um array de bytes.
		/// </summary>
		/// <param name="bytes">Array de bytes a ser utilizado no calculo do hash SHA256.</param>
		/// <param name="format">Formato do hash calculado.</param>
		/// <returns>String que representa o hash SHA256 calculado.</returns>
		public static string CalculateSHA256 (byte[] bytes, HashFormat format)
		{
			if (bytes == null)
				throw new ArgumentNullException ("bytes");

			// SHA256 gives 32 bytes, which become 64 hex characters or 44 Base64 characters.
			var hash = ComputeSHA256Hash (bytes);
			var returnValue = string.Empty;

			if (format == HashFormat.Hex) {
				returnValue = ConvertHashBytesToString (hash, HashFormat.Hex);
			} else {
				returnValue = Convert.ToBase64String (hash);
			}

			return returnValue;
		}

		public static byte[] ComputeSHA256Hash (byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException ("data");

			return SHA256.Create ().ComputeHash (data);
		}

		public static byte[] ComputeSHA256Hash (Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException ("stream");

			// Hashes from the current position to the end. Unlike ComputeMD5Hash(Stream), this
			// overload neither rewinds nor restores the position.
			return SHA256.Create ().ComputeHash (stream);
		}

		public static string CalculateHash (HashAlgorithm hash, byte[] bytes, HashFormat format)
		{
			if (bytes == null)
				throw new ArgumentNullException ("bytes");

			var hashCompute = ComputeHash (hash, bytes);
			var returnValue = string.Empty;

			if (format == HashFormat.Hex) {
				returnValue = ConvertHashBytesToString (hashCompute, HashFormat.Hex);
			} else {
				returnValue = Convert.ToBase64String (hashCompute);
			}

			return returnValue;
		}

		public static string CalculateHash (HashAlgorithm hash, Stream stream, HashFormat format)
		{
			if (stream == null)
				throw new ArgumentNullException ("stream");

			// ComputeHash is not preceded by a rewind, so the digest covers only the bytes from
			// the current position to the end. Restoring the position afterwards lets the caller
			// resume reading where it was.
			long position = stream.Position;

			var hashCompute = ComputeHash (hash, stream);

			stream.Position = position;

			var returnValue = string.Empty;

			if (format == HashFormat.Hex) {
				returnValue = ConvertHashBytesToString (hashCompute, HashFormat.Hex);
			} else {
				returnValue = Convert.ToBase64String (hashCompute);
			}

			return returnValue;
		}

		public static byte[] ComputeHash (HashAlgorithm hash, Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException ("stream");

			return hash.ComputeHash (stream);
		}

		public static byte[] ComputeHash (HashAlgorithm hash, byte[] bytes)
		{
			if (bytes == null)
				throw new ArgumentNullException ("bytes");

			return hash.ComputeHash (bytes);
		}

		public static void ComputeHashFromStream (HashAlgorithm hash, Stream stream)
		{
			if (hash == null)
				throw new ArgumentNullException ("hash");

			if (stream == null)
				throw new ArgumentNullException ("stream");

			var buffer = new byte[1024 * 16];

			// Reading starts at the current position and runs to the end, with no rewind and no
			// position restore. The algorithm instance keeps the accumulated state for
			// ComputeHashFromStreamResult.
			var bs = new BufferedStream (stream);

			int read;

			while ((read = bs.Read (buffer, 0, buffer.Length)) > 0) {
				hash.TransformBlock (buffer, 0, read, null, 0);
			}
		}

		public static void ComputeHashFromStream (HashAlgorithm hash, Stream stream, long bytesToRead)
		{
			if (hash == null)
				throw new ArgumentNullException ("hash");

			if (stream == null)
				throw new ArgumentNullException ("stream");

			var buffer = new byte[1024 * 16];

			long totalBytesRead = 0L;
			int read;

			int blockSize = buffer.Length;
			if (bytesToRead > 0)
				blockSize = (int)Math.Min (buffer.Length, (bytesToRead - totalBytesRead));

			// Same limit rule as the MD5 overload: bytesToRead of zero or less reads to the end,
			// and reading starts from the current position with no read-ahead past the limit.
			while ((read = stream.Read (buffer, 0, blockSize)) > 0) {
				// The block-size trace is the same as in the MD5 overload. With bytesToRead =
				// 20000 the requests are 16384 bytes and then 3616 bytes.
				hash.TransformBlock (buffer, 0, read, null, 0);

				totalBytesRead += read;

				if (bytesToRead > 0) {
					blockSize = (int)Math.Min (buffer.Length, (bytesToRead - totalBytesRead));
					if (blockSize == 0)
						break;
				}
			}
		}

		public static byte[] ComputeHashFromStreamResult (HashAlgorithm hash)
		{
			if (hash == null)
				throw new ArgumentNullException ("hash");

			var buffer = new byte[1024 * 16];

			// Call this once, after all ComputeHashFromStream calls on the same instance. Zero
			// bytes are added here, so the digest reflects only the blocks already transformed.
			hash.TransformFinalBlock (buffer, 0, 0);

			return hash.Hash;
		}

		public static string CalculateHashFromFile (HashAlgorithm hash, string file, HashFormat format)
		{
			if (string.IsNullOrEmpty (file))
				throw new ArgumentNullException ("file");

			if (!File.Exists (file))
				throw new ArgumentException ("O arquivo informado não existe");

			string returnValue = string.Empty;

			using (Stream stream = new FileStream (file, FileMode.Open, FileAccess.Read, FileShare.Read, 8192, false)) {
				try {
					// The caller's algorithm instance is fed and then finalized, in that order.
					// The file stream is new and starts at position 0, so the whole file is
					// hashed.
					ComputeHashFromStream (hash, stream);
					var hashCompute = ComputeHashFromStreamResult (hash);

					if (format == HashFormat.Hex) {
						returnValue = ConvertHashBytesToString (hashCompute, HashFormat.Hex);
					} else {
						returnValue = Convert.ToBase64String (hashCompute);
					}
				} finally {
					stream.Close ();
					stream.Dispose ();
				}
			}

			return returnValue;
		}

		public static string ConvertHashBytesToString (byte[] hashBytes, HashFormat format = HashFormat.Hex)
		{
			if (hashBytes == null)
				throw new ArgumentNullException ("hashBytes");

			string returnValue = string.Empty;

			if (format == HashFormat.Hex) {
				// BitConverter renders bytes as "0A-FF". Removing the dashes and lowercasing gives
				// "0aff", two characters per byte.
				returnValue = BitConverter.ToString (hashBytes).Replace ("-", string.Empty).ToLowerInvariant ();
			} else {
				returnValue = Convert.ToBase64String (hashBytes);
			}

			return returnValue;
		}

		public static byte[] ConvertHexStringToHashBytes (string hexString)
		{
			// Only even indices are kept, and each one parses the two characters starting there as
			// base 16. For example, "0aff" yields indices 0 and 2, giving bytes 0x0A and 0xFF.
			// Upper or lower case are both accepted. An odd-length string makes the last Substring
			// run past the end and throw, and a null string throws before the range is built.
			return Enumerable.Range (0, hexString.Length)
			   .Where (x => x % 2 == 0)
			   .Select (x => Convert.ToByte (hexString.Substring (x, 2), 16))
			   .ToArray ();
		}

		public static byte[] ConvertToHashBytes (string base64String)
		{
			// Text that is not valid Base64 makes Convert.FromBase64String throw FormatException.
			return Convert.FromBase64String (base64String);
		}

		public static string ConvertToBase64String (string hexString)
		{
			// Converts hex to bytes and then to Base64. For example, "0aff" becomes bytes 0x0A and
			// 0xFF, which become "Cv8=".
			return Convert.ToBase64String (HashUtil.ConvertHexStringToHashBytes (hexString));
		}

		public static string ConvertToHexString (string base64String)
		{
			// Performs the reverse conversion: "Cv8=" becomes bytes 0x0A and 0xFF, which become
			// "0aff". The hex output is always lowercase, whatever case the original hex had.
			return HashUtil.ConvertHashBytesToString (HashUtil.ConvertToHashBytes (base64String), HashFormat.Hex);
		}
	}
}
