/*
 * Exposes a byte buffer to COM callers through IStream, read front to back with _position as the
 * cursor, while Stat copies out the stored STATSTG as it is.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SolvaRia.IMProvider;

[ComVisible(true)]
[ClassInterface(ClassInterfaceType.None)]
public class UcOfficeBitmap : IStream
{
    private STATSTG _statStG;
    private byte[] _byteArray;
    private int _position;

    internal UcOfficeBitmap(object image)
    {
    }

    public void Clone(out IStream ppstm)
    {
        throw new NotImplementedException();
    }

    public void Commit(int grfCommitFlags)
    {
        throw new NotImplementedException();
    }

    public void CopyTo(IStream pstm, long cb, nint pcbRead, nint pcbWritten)
    {
        throw new NotImplementedException();
    }

    public void LockRegion(long libOffset, long cb, int dwLockType)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Copies from the current read position and advances it; cb must fit the caller's buffer,
    /// and fewer bytes are returned when the stored bytes run out.
    /// </summary>
    public void Read(byte[] pv, int cb, nint pcbRead)
    {
        if (_byteArray == null)
        {
            throw new InvalidDataException();
        }

        if (cb > pv.Length)
        {
            throw new IndexOutOfRangeException();
        }

        // Example: with 100 stored bytes, _position 96 and cb 10, count is 4. Those 4 bytes land
        // at the start of pv, _position becomes 100, and the next Read copies 0 bytes.
        int count = Math.Min(cb, _byteArray.Length - _position);

        Buffer.BlockCopy(_byteArray, _position, pv, 0, count);
        _position += count;
        // The number of bytes copied is written as a 32-bit integer to the caller's pcbRead
        // address.
        Marshal.WriteInt32(pcbRead, count);
    }

    public void Revert()
    {
        throw new NotImplementedException();
    }

    public void Seek(long dlibMove, int dwOrigin, nint plibNewPosition)
    {
        throw new NotImplementedException();
    }

    public void SetSize(long libNewSize)
    {
        throw new NotImplementedException();
    }

    public void Stat(out STATSTG pstatstg, int grfStatFlag)
    {
        pstatstg = _statStG;
    }

    public void UnlockRegion(long libOffset, long cb, int dwLockType)
    {
        throw new NotImplementedException();
    }

    public void Write(byte[] pv, int cb, nint pcbWritten)
    {
        throw new NotImplementedException();
    }
}
