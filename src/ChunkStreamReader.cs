/*
 * Presents a window of another stream as a read-only stream. Reading starts where the inner stream
 * stood at construction and stops after BytesToRead bytes, or at the inner stream's end when
 * BytesToRead is 0. The reader keeps its own offset. When the inner stream can seek, the reader
 * moves it to start plus that offset before every read, so the window stays right even if other
 * code moves the inner stream between calls. Write, WriteByte, Seek, SetLength, Flush and the
 * Begin/End methods all throw.
 */
using System;
using System.IO;

namespace Talberia
{
  public class ChunkStreamReader : Stream
  {
    private Stream _innerStream;
    /// <summary>
    /// Inner position at construction; it is only recorded when the inner stream can seek, and
    /// stays 0 otherwise.
    /// </summary>
    private long _startInnerPosition;
    /// <summary>
    /// Offset within the window. It advances by the bytes actually read, and the Position setter
    /// replaces it.
    /// </summary>
    private long _position;

    public long BytesRead { get; protected set; }
    /// <summary>
    /// Upper bound on the window length; 0 or less means no bound.
    /// </summary>
    public long BytesToRead { get; protected set; }

    public ChunkStreamReader(Stream stream, long bytesToRead = 0)
    {
      _innerStream = stream;

      if (_innerStream.CanSeek)
      {
        _startInnerPosition = _innerStream.Position;
      }

      BytesToRead = bytesToRead;
    }

    public override long Position
    {
      get
      {
        if (!_innerStream.CanSeek)
        {
          throw new NotSupportedException("The stream does not support seeking.");
        }

        return _position;
      }
      set
      {
        if (!_innerStream.CanSeek)
        {
          throw new NotSupportedException("The stream does not support seeking.");
        }

        // A new offset restarts the BytesRead count; assigning the same value keeps it.
        if (!_position.Equals(value))
        {
          _position = value;
          BytesRead = 0;
        }
      }
    }

    public override long Length
    {
      get
      {
        if (!_innerStream.CanSeek)
        {
          throw new NotSupportedException("The stream does not support seeking.");
        }

        // Length is the smaller of BytesToRead and what the inner stream holds after the start.
        // For example, start 50, inner length 120 and BytesToRead 100 give 70.
        if (BytesToRead > 0)
        {
          var length = _innerStream.Length - _startInnerPosition;

          if (length < BytesToRead)
          {
            return length;
          }
          else
          {
            return BytesToRead;
          }
        }
        else
        {
          return _innerStream.Length - _startInnerPosition;
        }
      }
    }

    public override bool CanWrite { get { return false; } }
    public override bool CanTimeout { get { return false; } }
    public override bool CanSeek { get { return _innerStream.CanSeek; } }
    public override bool CanRead { get { return _innerStream.CanRead; } }

    public override int ReadTimeout
    {
      get { throw new InvalidOperationException(); }
      set { throw new InvalidOperationException(); }
    }

    public override int WriteTimeout
    {
      get { throw new InvalidOperationException(); }
      set { throw new InvalidOperationException(); }
    }

    public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
    {
      throw new NotSupportedException();
    }

    public override int EndRead(IAsyncResult asyncResult)
    {
      throw new NotSupportedException();
    }

    public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
    {
      throw new NotSupportedException();
    }

    public override void EndWrite(IAsyncResult asyncResult)
    {
      throw new NotSupportedException();
    }

    public override void Flush()
    {
      throw new InvalidOperationException();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      if (BytesToRead > 0)
      {
        // Clamps the request to what is left of the window. With BytesToRead 100 and offset 90, a
        // request for 4096 bytes reads at most 10.
        var remaining = (int)(BytesToRead - _position);
        if (remaining < count)
        {
          count = remaining;
        }
      }

      if (count == 0)
      {
        return 0;
      }

      if (_innerStream.CanSeek)
      {
        // Repositions the inner stream from this reader's own offset before each read.
        _innerStream.Position = _startInnerPosition + _position;
      }

      var actuallyRead = _innerStream.Read(buffer, offset, count);
      // Offset and counter advance by the bytes actually returned, which can be fewer than
      // requested.
      _position += actuallyRead;
      BytesRead += actuallyRead;

      return actuallyRead;
    }

    public override int ReadByte()
    {
      // A bounded window that has been read to its end reports end of stream without touching the
      // inner stream.
      if ((BytesToRead > 0) && ((BytesToRead - _position) <= 0))
      {
        return -1;
      }

      // The end test uses this stream's own offset, not where another user left the inner stream.
      if (_innerStream.CanSeek && ((_startInnerPosition + _position) >= _innerStream.Length))
      {
        return -1;
      }

      if (_innerStream.CanSeek)
      {
        _innerStream.Position = _startInnerPosition + _position;
      }

      var toReturn = new byte[1];

      if (Read(toReturn, 0, 1) == 0)
      {
        return -1;
      }

      return toReturn[0];
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new InvalidOperationException();
    }

    public override void SetLength(long value)
    {
      throw new InvalidOperationException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      throw new InvalidOperationException();
    }

    public override void WriteByte(byte value)
    {
      throw new NotSupportedException();
    }

    protected override void Dispose(bool disposing)
    {
      if (_innerStream != null)
      {
        // Only the reference is dropped; the inner stream is not disposed here.
        _innerStream = null;
      }

      base.Dispose(disposing);
    }
  }
}
