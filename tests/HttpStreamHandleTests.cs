/*
 * Tests the reader of a binary version list. The list is a 32-bit record count, then for each
 * record a 32-bit crc, a bool flag, a path with a 16-bit length prefix, a 64-bit size, an op type
 * and an op id. Fields are written with BitConverter in the machine's byte order. Reading a string
 * from an empty stream is also checked.
 */
using System;
using System.IO;
using System.Text;
using XHttp;
using Xunit;

public class HttpStreamHandleTests
{
    static void WriteString(BinaryWriter w, string s)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(s);
        // The path's UTF-8 byte length is written as a 16-bit prefix before the bytes.
        w.Write(BitConverter.GetBytes((short)bytes.Length));
        w.Write(bytes);
    }

    static void WriteRecord(BinaryWriter w, uint crc, bool devid, string path, long size, int opType, int opId)
    {
        w.Write(BitConverter.GetBytes(crc));
        w.Write(BitConverter.GetBytes(devid));
        WriteString(w, path);
        w.Write(BitConverter.GetBytes(size));
        w.Write(BitConverter.GetBytes(opType));
        w.Write(BitConverter.GetBytes(opId));
    }

    [Fact]
    public void ReadsWholeRecordsAndDropsOneCutShort()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter w = new BinaryWriter(stream);
        // The header promises 3 records, but the third stops after its path, so only the two
        // complete ones are expected back.
        w.Write(BitConverter.GetBytes(3));
        WriteRecord(w, 11, true, "a/b.lu", 120, 1, 7);
        // A size of 5000000000 is beyond the int range, which shows the size is read as 64 bits.
        WriteRecord(w, 22, false, "c.lu", 5000000000, 2, 8);
        w.Write(BitConverter.GetBytes(33u));
        w.Write(BitConverter.GetBytes(true));
        WriteString(w, "d.lu");
        w.Flush();
        stream.Position = 0;

        var list = new HttpStreamHandle(stream).ReadVersionList();

        Assert.Equal(2, list.Count);
        Assert.Equal((11u, true, "a/b.lu", 120L, 1, 7), (list[0].crc, list[0].devid, list[0].path, list[0].fileSize, list[0].opType, list[0].opId));
        Assert.Equal((22u, "c.lu", 5000000000L, 8), (list[1].crc, list[1].path, list[1].fileSize, list[1].opId));
    }

    [Fact]
    public void StringReadOnEmptyStreamGivesZero()
    {
        string value = "unchanged";
        // On an empty stream Read returns 0 and leaves the ref argument untouched.
        Assert.Equal(0, new HttpStreamHandle(new MemoryStream()).Read(ref value));
        Assert.Equal("unchanged", value);
    }
}
