/*
 * Checks HashUtil against fixed digests of the ASCII bytes abc: hex and Base64 output, byte
 * arrays, streams, files, incremental hashing with a byte limit, conversion between the two text
 * formats, and the exceptions raised for a missing or empty file path.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Talberia.Utils;
using Xunit;

namespace Talberia.Tests
{
  public class HashUtilTests
  {
    /// <summary>
    /// Expected digests of abc in each output format, shared by all the tests below.
    /// </summary>
    private const string Md5Hex = "900150983cd24fb0d6963f7d28e17f72";
    private const string Md5Base64 = "kAFQmDzST7DWlj99KOF/cg==";
    private const string Sha256Hex = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";
    private static readonly byte[] Abc = Encoding.ASCII.GetBytes("abc");

    [Fact]
    public void HashesBytesAsHexAndBase64()
    {
      Assert.Equal(Md5Hex, HashUtil.CalculateMD5(Abc));
      Assert.Equal(Md5Base64, HashUtil.CalculateMD5Base64(Abc));
      Assert.Equal(Sha256Hex, HashUtil.CalculateSHA256(Abc, HashFormat.Hex));
      // CalculateHash accepts any HashAlgorithm instance, here SHA-256 with Base64 output.
      Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", HashUtil.CalculateHash(SHA256.Create(), Abc, HashFormat.Base64));
    }

    [Fact]
    public void StreamsAndFilesGiveTheDigestOfTheirBytes()
    {
      var stream = new MemoryStream(Abc);
      stream.Position = 2;
      // Although the stream is at position 2, the digest still covers all three bytes, and
      // Position is expected back at 2 afterwards.
      Assert.Equal(Md5Hex, HashUtil.CalculateMD5(stream));
      Assert.Equal(2, stream.Position);
      Assert.Equal(Md5Hex, HashUtil.CalculateMD5FromStream(stream));

      // The temporary file is deleted in finally, so a failing assertion leaves no file behind.
      var file = Path.GetTempFileName();
      try
      {
        File.WriteAllBytes(file, Abc);
        Assert.Equal(Md5Base64, HashUtil.CalculateMD5Base64FromFile(file));
        Assert.Equal(Sha256Hex, HashUtil.CalculateHashFromFile(SHA256.Create(), file, HashFormat.Hex));
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void BytesToReadLimitsTheIncrementalHash()
    {
      var md5 = MD5.Create();
      var stream = new MemoryStream(Encoding.ASCII.GetBytes("abcdef"));
      // Only 3 of the 6 bytes are hashed, so the result equals the digest of abc and the stream
      // stops at position 3.
      HashUtil.ComputeMD5FromStream(md5, stream, 3);
      // The incremental calls only feed data, and the ...Result call finishes the hash and returns
      // its bytes.
      Assert.Equal(Md5Hex, HashUtil.ConvertHashBytesToString(HashUtil.ComputeMD5FromStreamResult(md5)));
      Assert.Equal(3, stream.Position);

      var sha = SHA256.Create();
      stream = new MemoryStream(Encoding.ASCII.GetBytes("abcdef"));
      HashUtil.ComputeHashFromStream(sha, stream, 3);
      Assert.Equal(Sha256Hex, HashUtil.ConvertHashBytesToString(HashUtil.ComputeHashFromStreamResult(sha)));
      Assert.Equal(3, stream.Position);
    }

    [Fact]
    public void ConvertsBetweenHexAndBase64()
    {
      Assert.Equal(Md5Base64, HashUtil.ConvertToBase64String(Md5Hex));
      Assert.Equal(Md5Hex, HashUtil.ConvertToHexString(Md5Base64));
      // Each pair of hex characters becomes one byte, so 0aff gives 0x0A and 0xFF.
      Assert.Equal(new byte[] { 0x0A, 0xFF }, HashUtil.ConvertHexStringToHashBytes("0aff"));
    }

    [Fact]
    public void MissingFileRaises()
    {
      Assert.Throws<ArgumentException>(() => HashUtil.CalculateMD5FromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
      // A path to a missing file raises ArgumentException, while an empty path raises
      // ArgumentNullException.
      Assert.Throws<ArgumentNullException>(() => HashUtil.CalculateHashFromFile(SHA256.Create(), string.Empty, HashFormat.Hex));
    }
  }
}
