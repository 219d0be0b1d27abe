/*
 * Specifies ChunkStreamReader, a bounded window over an inner stream that starts at its current
 * position and keeps its own offset. Also covers InternalDateTime, a clock that follows a server
 * time set by Update. Further tests cover tick-count deltas across a wrap, truncation of
 * fractional seconds, and NetworkUtil's check for local host names.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace Talberia.Tests
{
  public class ChunkStreamReaderTests
  {
    [Fact]
    public void ReadsABoundedChunkFromTheMiddle()
    {
      var inner = new MemoryStream(Enumerable.Range(0, 100).Select(i => (byte)i).ToArray());
      inner.Position = 20;
      var reader = new ChunkStreamReader(inner, 10);
      var buffer = new byte[64];

      // Length is the limit, not the inner stream's length.
      Assert.Equal(10, reader.Length);
      // Asking for 64 bytes returns only the 10 bytes inside the window, inner bytes 20 to 29.
      Assert.Equal(10, reader.Read(buffer, 0, buffer.Length));
      Assert.Equal(Enumerable.Range(20, 10).Select(i => (byte)i), buffer.Take(10));
      Assert.Equal(10, reader.BytesRead);
      Assert.Equal(-1, reader.ReadByte());

      // Position is relative to the window, so 0 returns to inner byte 20 and resets BytesRead.
      reader.Position = 0;
      Assert.Equal(0, reader.BytesRead);
      Assert.Equal(20, reader.ReadByte());
    }

    [Fact]
    public void NoLimitReadsToTheEnd()
    {
      var inner = new MemoryStream(new byte[100]);
      inner.Position = 90;
      var reader = new ChunkStreamReader(inner);

      // With no limit, the window runs to the end of the stream, so 100 - 90 = 10 bytes.
      Assert.Equal(10, reader.Length);
      Assert.Equal(10, reader.Read(new byte[64], 0, 64));
      Assert.Equal(0, reader.Read(new byte[64], 0, 64));
    }

    private class SemSeek : MemoryStream
    {
      public SemSeek(byte[] data) : base(data) { }
      public override bool CanSeek { get { return false; } }
    }

    [Fact]
    public void ReadByteStopsAtTheLimitOfANonSeekableStream()
    {
      // The limit still holds on a stream that cannot seek.
      var reader = new ChunkStreamReader(new SemSeek(new byte[] { 7, 8, 9 }), 2);

      Assert.Equal(7, reader.ReadByte());
      Assert.Equal(8, reader.ReadByte());
      Assert.Equal(-1, reader.ReadByte());
    }

    [Fact]
    public void ReadByteIgnoresWhereAnotherUserLeftTheInnerStream()
    {
      var inner = new MemoryStream(new byte[] { 1, 2, 3 });
      var reader = new ChunkStreamReader(inner);

      Assert.Equal(1, reader.ReadByte());
      // Moving the inner stream does not affect the reader, which continues with the next byte of
      // its own window.
      inner.Position = inner.Length;
      Assert.Equal(2, reader.ReadByte());
    }
  }

  public class ClockTests
  {
    [Fact]
    public void FollowsTheServerTime()
    {
      var server = new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc);
      InternalDateTime.Update(server);

      Assert.True(InternalDateTime.IsRemote);
      // After Update, UtcNow starts from the server time, with 5 s allowed for the test to run.
      Assert.InRange(InternalDateTime.UtcNow, server, server.AddSeconds(5));
      Assert.InRange(InternalDateTime.Now, server.ToLocalTime(), server.AddSeconds(5).ToLocalTime());
      Assert.Equal(server.ToLocalTime().Date, InternalDateTime.Today);
    }

    [Fact]
    public void DeltaTickCountStaysPositiveAcrossTheWrap()
    {
      // A start 1000 ticks in the future is taken as a wrapped 32-bit count, so the delta is
      // 4294967296 - 1001 = 4294966295, allowing 5000 more.
      var delta = InternalDateTime.GetDeltaTickCount(InternalDateTime.GetTickCount() + 1000);
      Assert.InRange(delta, 4294966295L, 4294966295L + 5000);
    }

    [Fact]
    public void TruncatesToTheGivenFractionalDigits()
    {
      // 1234567 ticks is 0.1234567 s. No argument drops all of it, and 3 digits keep 123 ms.
      var time = new DateTime(2020, 1, 1, 10, 20, 30).AddTicks(1234567);
      Assert.Equal(new DateTime(2020, 1, 1, 10, 20, 30), time.TruncateMilliseconds());
      Assert.Equal(new DateTime(2020, 1, 1, 10, 20, 30, 123), time.TruncateMilliseconds(3));
    }
  }

  public class NetworkUtilTests
  {
    [Fact]
    public void TellsLocalHostNames()
    {
      Assert.True(NetworkUtil.IsLocalIpAddress("localhost"));
      Assert.True(NetworkUtil.IsLocalIpAddress(Dns.GetHostName()));
      // A name that does not resolve is not local.
      Assert.False(NetworkUtil.IsLocalIpAddress("host-inexistente.invalid"));
    }
  }
}
