using System;
using System.IO;

namespace Core.Resource
{
    /// <summary>
    /// Reads fields from a stream in platform byte order. Each Read returns the bytes it read, 0 at
    /// the end of the stream; a value is set only when all of its bytes were read.
    /// </summary>
    public class StreamHandle
    {
        protected Stream m_stream;

        public StreamHandle(Stream stream)
        {
            m_stream = stream;
        }

        public int Read(byte[] buffer)
        {
            int total = 0;
            int n;
            while (total < buffer.Length && (n = m_stream.Read(buffer, total, buffer.Length - total)) > 0)
                total += n;
            return total;
        }

        /// <summary>A 4-byte length, then that many bytes of UTF-8.</summary>
        public virtual int Read(ref string value)
        {
            int len = 0;
            int ret = Read(ref len);
            if (ret <= 0)
                return 0;
            byte[] data = new byte[len];
            ret += Read(data);
            value = System.Text.Encoding.UTF8.GetString(data);
            return ret;
        }

        public int Read(ref int value)
        {
            return ReadValue(ref value, 4, BitConverter.ToInt32);
        }

        public int Read(ref uint value)
        {
            return ReadValue(ref value, 4, BitConverter.ToUInt32);
        }

        public int Read(ref long value)
        {
            return ReadValue(ref value, 8, BitConverter.ToInt64);
        }

        public int Read(ref bool value)
        {
            return ReadValue(ref value, 1, BitConverter.ToBoolean);
        }

        private int ReadValue<T>(ref T value, int size, Func<byte[], int, T> convert)
        {
            byte[] buffer = new byte[size];
            int ret = Read(buffer);
            if (ret == size)
                value = convert(buffer, 0);
            return ret;
        }
    }
}
